// Stand-in for the Unity engine's Camera (UnityEngine): its values, Camera.main, and the real
// screen/viewport/world conversions for orthographic and perspective cameras. Nothing rendered.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum TransparencySortMode { Default, Perspective, Orthographic, CustomAxis }

    public class Camera : Behaviour
    {
        [SerializeField] bool orthographicValue;
        [SerializeField] float orthographicSizeValue = 5f;
        [SerializeField] float fieldOfViewValue = 60f;
        [SerializeField] float nearClipPlaneValue = 0.3f;
        [SerializeField] float aspectValue = -1f;          // < 0: from the pixel size
        [SerializeField] Rect rectValue = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] TransparencySortMode transparencySortModeValue;

        public static Camera main
        {
            // Nothing here checks that the camera is enabled, whereas Unity's Camera.main returns
            // only an enabled camera tagged MainCamera.
            get { return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public bool orthographic { get { return orthographicValue; } set { orthographicValue = value; } }
        public float orthographicSize { get { return orthographicSizeValue; } set { orthographicSizeValue = value; } }
        public float nearClipPlane { get { return nearClipPlaneValue; } set { nearClipPlaneValue = value; } }
        public float aspect
        {
            get { return aspectValue >= 0f ? aspectValue : (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight); }
            set { aspectValue = value; }
        }
        public Rect pixelRect
        {
            get
            {
                int w = ScreenWidth, h = ScreenHeight;
                Rect r = rectValue;
                float x0 = Mathf.Clamp01(r.xMin), y0 = Mathf.Clamp01(r.yMin), x1 = Mathf.Clamp01(r.xMax), y1 = Mathf.Clamp01(r.yMax);
                return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
            }
            set
            {
                int w = ScreenWidth, h = ScreenHeight;
                rectValue = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }
        public int pixelWidth { get { return Mathf.RoundToInt(pixelRect.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(pixelRect.height); } }
        public TransparencySortMode transparencySortMode { get { return transparencySortModeValue; } set { transparencySortModeValue = value; } }

        // The screen size: the Screen stand-in's when it exists (another stand-in), else 1280x720.
        static System.Reflection.PropertyInfo screenWidth, screenHeight;
        static bool screenLooked;
        internal static int ScreenWidth { get { return ScreenValue(true); } }
        internal static int ScreenHeight { get { return ScreenValue(false); } }
        static int ScreenValue(bool width)
        {
            if (!screenLooked)
            {
                screenLooked = true;
                Type screen = typeof(Camera).Assembly.GetType("UnityEngine.Screen");
                screenWidth = screen?.GetProperty("width");
                screenHeight = screen?.GetProperty("height");
            }
            var p = width ? screenWidth : screenHeight;
            if (p != null) return Convert.ToInt32(p.GetValue(null));
            return width ? 1280 : 720;
        }

        // ---- conversions (the camera looks along its transform's +Z, y up) ----
        Vector3 CameraPosition { get { return transform.position; } }
        Quaternion CameraRotation { get { return transform.rotation; } }

        // Half extents of the view at distance z in front of the camera.
        void HalfExtents(float z, out float halfWidth, out float halfHeight)
        {
            halfHeight = orthographicValue ? orthographicSizeValue : z * Mathf.Tan(fieldOfViewValue * 0.5f * Mathf.Deg2Rad);
            halfWidth = halfHeight * aspect;
        }

        Vector3 ViewportToLocal(Vector3 v)
        {
            HalfExtents(v.z, out float hw, out float hh);
            return new Vector3((v.x * 2f - 1f) * hw, (v.y * 2f - 1f) * hh, v.z);
        }

        Vector3 LocalToViewport(Vector3 local)
        {
            HalfExtents(local.z, out float hw, out float hh);
            float vx = hw == 0f ? 0.5f : local.x / hw * 0.5f + 0.5f;
            float vy = hh == 0f ? 0.5f : local.y / hh * 0.5f + 0.5f;
            return new Vector3(vx, vy, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) { return CameraPosition + CameraRotation * ViewportToLocal(position); }
        public Vector3 WorldToViewportPoint(Vector3 position) { return LocalToViewport(Quaternion.Inverse(CameraRotation) * (position - CameraPosition)); }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlaneValue));
            Vector3 direction = orthographicValue ? CameraRotation * Vector3.forward : (origin - CameraPosition);
            return new Ray(origin, direction);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
