// Plain stand-in for the ECM library: src only imports ECM.Common.
namespace ECM.Common
{
    internal static class NamespacePlaceholder { }
}
