// Stand-in for the Unity engine (UnityEngine): Input (fed by the host through SetKey/SetTouch/SetMouse) and Camera
// (orthographic screen<->world mapping, no rendering).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323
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
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> NextDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> NextUp = new HashSet<KeyCode>();
        private static readonly List<Touch> Touches = new List<Touch>();
        private static bool _mouseHeld;

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount => Touches.Count;

        public static Touch GetTouch(int index) => Touches[index];

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);

        public static bool GetMouseButton(int button) => button == 0 && Held.Contains(KeyCode.Mouse0);

        public static bool GetMouseButtonDown(int button) => button == 0 && Down.Contains(KeyCode.Mouse0);

        public static bool GetMouseButtonUp(int button) => button == 0 && Up.Contains(KeyCode.Mouse0);

        #region Host setters (not Unity API)
        /// <summary>Presses or releases a key; GetKeyDown/GetKeyUp are true during the next frame only.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && !Held.Contains(key)) NextDown.Add(key);
            if (!down && Held.Contains(key)) NextUp.Add(key);
            if (down) Held.Add(key);
            else Held.Remove(key);
        }

        /// <summary>Sets the single touch the next frames see (finger 0); Ended/Canceled touches are dropped after one frame.</summary>
        public static void SetTouch(Vector2 position, TouchPhase phase)
        {
            var previous = Touches.Count > 0 ? Touches[0].position : position;
            Touches.Clear();
            Touches.Add(new Touch { fingerId = 0, position = position, deltaPosition = position - previous, phase = phase, tapCount = 1 });
        }

        public static void ClearTouches() => Touches.Clear();

        public static void SetMouse(Vector3 position, bool buttonDown)
        {
            mousePosition = position;
            if (buttonDown != _mouseHeld) SetKey(KeyCode.Mouse0, buttonDown);
            _mouseHeld = buttonDown;
        }
        #endregion

        internal static void BeginFrame()
        {
            Down.Clear();
            Up.Clear();
            Down.UnionWith(NextDown);
            Up.UnionWith(NextUp);
            NextDown.Clear();
            NextUp.Clear();
        }

        internal static void EndFrame()
        {
            Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < Touches.Count; i++)
            {
                var touch = Touches[i];
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved) touch.phase = TouchPhase.Stationary;
                touch.deltaPosition = Vector2.zero;
                Touches[i] = touch;
            }
        }

        internal static void ResetInput()
        {
            Held.Clear();
            Down.Clear();
            Up.Clear();
            NextDown.Clear();
            NextUp.Clear();
            Touches.Clear();
            mousePosition = Vector3.zero;
            _mouseHeld = false;
        }
    }

    public class Camera : Behaviour
    {
        private static Camera _main;

        public static Camera main
        {
            get => Object.Alive(_main) ? _main : _main = Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera" && c.enabled);
            internal set => _main = value;
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            var center = transform.position;
            return new Vector3(center.x + (position.x - Screen.width / 2f) * unitsPerPixel, center.y + (position.y - Screen.height / 2f) * unitsPerPixel, center.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = Screen.height / (2f * orthographicSize);
            var center = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - center.x) * pixelsPerUnit, Screen.height / 2f + (position.y - center.y) * pixelsPerUnit, position.z - center.z);
        }
    }
}
