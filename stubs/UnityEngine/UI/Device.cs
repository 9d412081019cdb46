// Stand-in for the game engine's device classes: Screen, Input (no input device is attached, so no
// key, button or touch is ever down), QualitySettings, and the immediate-mode GL and GUILayout calls,
// which draw nothing.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        T = 116
    }

    /// <summary>
    /// A portrait phone screen unless the host sets another size with SetResolution.
    /// </summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi { get; set; } = 440f;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size takes effect at once here; Unity applies a resolution change only after
            // the current frame.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static bool mousePresent
        {
            // This is fixed at false here; Unity reports whether a mouse device is actually
            // present.
            get { return false; }
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        public static Touch GetTouch(int index)
        {
            throw new System.ArgumentException("Index out of bounds.");
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class GL
    {
        public const int LINES = 1;

        public static void Begin(int mode)
        {
        }

        public static void End()
        {
        }

        public static void Vertex3(float x, float y, float z)
        {
        }
    }

    public static class GUILayout
    {
        public static void Space(float pixels)
        {
        }
    }
}
