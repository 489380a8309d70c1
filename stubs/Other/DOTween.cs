// Plain stand-in for the DOTween tween library: src only imports the namespace DG.Tweening.
namespace DG.Tweening
{
    internal static class NamespacePlaceholder { }
}
