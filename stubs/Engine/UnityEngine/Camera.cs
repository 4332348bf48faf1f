// Stand-in for the Unity engine (UnityEngine): cameras with orthographic screen-to-world math, the screen size, and GL calls that draw nothing.
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal bool mIsMain;

        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
        public static Camera main
        {
            // When no camera is marked main this falls back to the first active camera, where
            // Unity returns null unless a camera is tagged MainCamera.
            get { var all = allCameras; return all.FirstOrDefault(c => c.mIsMain) ?? all.FirstOrDefault(); }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        float TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public int pixelWidth => (int)(rect.width * TargetWidth);
        public int pixelHeight => (int)(rect.height * TargetHeight);

        /// <summary>
        /// Renders nothing here, where Unity draws the camera's view into its target.
        /// </summary>
        public void Render() { }

        // z is the distance in front of the camera; a perspective camera is taken with a 60 degree field of view.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float w = pixelWidth, h = pixelHeight;
            float vx = (position.x - rect.x * TargetWidth) / w * 2 - 1, vy = (position.y - rect.y * TargetHeight) / h * 2 - 1;
            float halfHeight = orthographic ? orthographicSize : position.z * (float)System.Math.Tan(System.Math.PI / 6);
            Vector3 c = transform.position;
            // The camera's rotation is ignored: it is taken to look along +z, where Unity turns
            // the point by transform.rotation.
            return new Vector3(c.x + vx * halfHeight * w / h, c.y + vy * halfHeight, c.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic)
                return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), new Vector3(0, 0, 1));
            Vector3 c = transform.position, p = ScreenToWorldPoint(new Vector3(position.x, position.y, 1));
            Vector3 d = new Vector3(p.x - c.x, p.y - c.y, p.z - c.z);
            return new Ray(c, d * (1 / (float)System.Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z)));
        }
    }

    public static class Screen
    {
        public static int width => Player.ScreenWidth;
        public static int height => Player.ScreenHeight;
    }

    public static class GL
    {
        public const int QUADS = 7;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void LoadPixelMatrix() { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
    }
}
