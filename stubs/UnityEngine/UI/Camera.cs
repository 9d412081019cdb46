// Stand-in for the game engine's Camera: projection arithmetic between screen, viewport and world
// (perspective or orthographic, from the camera's transform and Screen's size); Render draws nothing.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        [field: SerializeField] public float fieldOfView { get; set; } = 60f;
        [field: SerializeField] public bool orthographic { get; set; }
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;
        [field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
        [field: SerializeField] public float farClipPlane { get; set; } = 1000f;
        [field: SerializeField] public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        [field: SerializeField] public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        [field: SerializeField] public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        [field: SerializeField] public int cullingMask { get; set; } = -1;
        [field: SerializeField] public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera tagged "MainCamera", as in the engine.</summary>
        public static Camera main
        {
            get { return Array.Find(FindObjectsOfType<Camera>(), c => c.enabled && c.CompareTag("MainCamera")); }
        }

        public Rect pixelRect
        {
            get
            {
                float width = targetTexture != null ? targetTexture.width : Screen.width;
                float height = targetTexture != null ? targetTexture.height : Screen.height;
                var r = rect;
                return new Rect(r.x * width, r.y * height, r.width * width, r.height * height);
            }
        }

        /// <summary>
        /// This stub always derives the value from pixelRect and gives no setter. In Unity, aspect
        /// can also be set, which overrides this ratio until ResetAspect is called.
        /// </summary>
        public float aspect
        {
            get
            {
                var r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
        }

        /// <summary>Nothing is drawn.</summary>
        public void Render()
        {
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        /// <summary>Half extents of the view at distance 1 (perspective) or absolute (orthographic).</summary>
        private Vector2 HalfExtents()
        {
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            Vector2 half = HalfExtents();
            float scale = orthographic ? 1f : local.z;
            if (scale == 0f)
            {
                scale = 1e-6f;
            }
            return new Vector3(local.x / (half.x * scale) * 0.5f + 0.5f, local.y / (half.y * scale) * 0.5f + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents();
            float scale = orthographic ? 1f : position.z;
            var local = new Vector3((position.x * 2f - 1f) * half.x * scale, (position.y * 2f - 1f) * half.y * scale, position.z);
            return transform.TransformPoint(local);
        }

        /// <summary>The ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector2 half = HalfExtents();
            float x = (position.x * 2f - 1f) * half.x;
            float y = (position.y * 2f - 1f) * half.y;
            Vector3 origin;
            Vector3 direction;
            if (orthographic)
            {
                origin = transform.TransformPoint(new Vector3(x, y, nearClipPlane));
                direction = transform.forward;
            }
            else
            {
                Vector3 localDirection = new Vector3(x, y, 1f);
                direction = transform.TransformDirection(localDirection).normalized;
                origin = transform.TransformPoint(localDirection * nearClipPlane);
            }
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }
}
