// Stand-in for Unity's input, 2D physics picking and orthographic camera: the host sets keys,
// mouse and touches for one frame; mouse release over the collider pressed sends
// OnMouseUpAsButton; Physics2D.RaycastAll with a zero direction returns every active collider under
// a point.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool mouseDown;
        static bool mouseUp;
        static Touch[] frameTouches = new Touch[0];
        static Collider2D pressed;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        public static int touchCount => frameTouches.Length;

        public static Touch[] touches => frameTouches.ToArray();

        /// <summary>
        /// Host: a key pressed in the next frame.
        /// </summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            keysDown.Add(key);
        }

        /// <summary>
        /// Host: the mouse at a screen position in the next frame, pressed and/or released.
        /// </summary>
        public static void SimulateMouse(Vector3 screenPosition, bool down, bool up)
        {
            mousePosition = screenPosition;
            mouseDown = down;
            mouseUp = up;
        }

        /// <summary>
        /// Host: one finger at a screen position in the next frame.
        /// </summary>
        public static void SimulateTouch(Vector2 screenPosition, TouchPhase phase)
        {
            frameTouches = new[] { new Touch { fingerId = 0, position = screenPosition, phase = phase } };
        }

        internal static void BeginFrame()
        {
            if (!mouseDown && !mouseUp)
            {
                return;
            }
            Camera camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            Collider2D under = Physics2D.RaycastAll(camera.ScreenToWorldPoint(mousePosition), Vector2.zero, float.PositiveInfinity)
                .Select(h => h.collider).FirstOrDefault();
            if (mouseDown)
            {
                pressed = under;
            }
            if (mouseUp)
            {
                if (under != null && under == pressed)
                {
                    under.gameObject.SendMessage("OnMouseUpAsButton");
                }
                pressed = null;
            }
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseDown = false;
            mouseUp = false;
            frameTouches = new Touch[0];
        }
    }

    public class Collider2D : Behaviour
    {
        internal virtual bool OverlapPoint(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset = Vector2.zero;

        internal override bool OverlapPoint(Vector2 point)
        {
            Vector3 center = transform.TransformPoint(offset);
            Vector3 scale = transform.lossyScale;
            float halfWidth = Math.Abs(size.x * scale.x) / 2f;
            float halfHeight = Math.Abs(size.y * scale.y) / 2f;
            return Math.Abs(point.x - center.x) <= halfWidth && Math.Abs(point.y - center.y) <= halfHeight;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Only the point test the game uses: every active collider containing origin, nearest
        /// (lowest z) first.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            return Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.OverlapPoint(origin))
                .OrderBy(c => c.transform.position.z)
                .Select(c => new RaycastHit2D { collider = c })
                .ToArray();
        }
    }

    public static class Screen
    {
        public static int width { get; } = 720;
        public static int height { get; } = 1280;
    }

    /// <summary>
    /// Orthographic only: the view is orthographicSize * 2 units high, centred on the camera.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");

        float UnitsPerPixel => orthographicSize * 2f / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(
                p.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                p.y + (position.y - Screen.height / 2f) * UnitsPerPixel,
                p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(
                Screen.width / 2f + (position.x - p.x) / UnitsPerPixel,
                Screen.height / 2f + (position.y - p.y) / UnitsPerPixel,
                position.z - p.z);
        }
    }
}
