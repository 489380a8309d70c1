// Plain stand-in for UnityEngine.Events (UnityEvent, UnityAction), UnityEngine.UIElements'
// MouseButton and the namespace UnityEngine.Audio (imported by src, no type used).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { if (call != null) calls.Add(call); }
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        /// <summary>Calls the listeners in the order added (a copy, so listeners may change the list).</summary>
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }
}

namespace UnityEngine.UIElements
{
    public enum MouseButton { LeftMouse = 0, RightMouse = 1, MiddleMouse = 2 }
}

namespace UnityEngine.Audio
{
    internal static class NamespacePlaceholder { }
}
