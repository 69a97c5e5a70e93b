// Stand-in for the Unity engine: Camera (real projection maths on Screen's size; renders nothing).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static Camera cachedMain;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        public float aspect => pixelHeight == 0 ? 1f : pixelWidth / (float)pixelHeight;

        // The first enabled camera in the live hierarchy whose GameObject is tagged MainCamera.
        public static Camera main
        {
            get
            {
                if (IsMain(cachedMain) && IsLive(cachedMain)) return cachedMain;
                cachedMain = null;
                foreach (GameObject root in EngineLoop.RootObjects)
                    foreach (Camera c in root.GetComponentsInChildren<Camera>())
                        if (IsMain(c)) return cachedMain = c;
                return null;
            }
        }

        static bool IsMain(Camera c) => c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera";

        static bool IsLive(Camera c)
        {
            GameObject root = c.transform.root.gameObject;
            foreach (GameObject g in EngineLoop.RootObjects) if (g == root) return true;
            return false;
        }

        internal static void ResetMain() => cachedMain = null;

        float HalfHeight => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // x, y in 0..1 across the camera's rect; z is the depth along the view direction.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float d = l.z, h = HalfHeight;
            return new Vector3(0.5f + 0.5f * l.x / (d * h * aspect), 0.5f + 0.5f * l.y / (d * h), l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float d = position.z, h = HalfHeight;
            Vector3 l = new Vector3((position.x * 2f - 1f) * d * h * aspect, (position.y * 2f - 1f) * d * h, position.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        Vector3 ScreenToViewport(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
        }

        // The ray starts on the near plane and runs away from the camera through the screen point.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 v = ScreenToViewport(pos);
            v.z = nearClipPlane;
            Vector3 origin = ViewportToWorldPoint(v);
            Vector3 dir = (origin - transform.position).normalized;
            return new Ray(origin, dir);
        }
    }
}
