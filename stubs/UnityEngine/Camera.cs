// Plain stand-ins for the Unity engine types Camera (an orthographic camera at its transform,
// looking along its forward, over a screen of Screen.width x Screen.height) and
// UnityEngine.EventSystems.EventSystem.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        /// <summary>Layers whose objects get mouse messages (Engine.SendMouse); all by default.</summary>
        public int eventMask = -1;

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera on an active live object, one tagged "MainCamera" first.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var g in Engine.objects)
                {
                    if (g.destroyed || !g.activeInHierarchy || !g.Live) continue;
                    foreach (var c in g.comps)
                        if (c is Camera cam && !cam.destroyed && cam.enabled)
                        {
                            if (g.tag == "MainCamera") return cam;
                            first ??= cam;
                        }
                }
                return first;
            }
        }

        /// <summary>x, y in 0..1 across the view; z the distance along the view direction.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = orthographicSize, w = h * aspect;
            return new Vector3(d.x / (2f * w) + 0.5f, d.y / (2f * h) + 0.5f, d.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize, w = h * aspect;
            return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2f * w, (v.y - 0.5f) * 2f * h, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));
        /// <summary>From the near plane, along the camera's forward.</summary>
        public Ray ScreenPointToRay(Vector3 pos) =>
            new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane)), transform.rotation * Vector3.forward);
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>current is the first enabled one. The stand-in has no UI raycasts: the pointer is
    /// never over a UI object.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        void OnEnable() { if (!current) current = this; }
        void OnDisable() { if (ReferenceEquals(current, this)) current = null; }
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}
