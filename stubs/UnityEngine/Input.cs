// Stand-in for the Unity engine (UnityEngine): Input (fed by the host through SetKey/SetTouch) and Camera (no rendering).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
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
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> NextDown = new HashSet<KeyCode>();
        private static readonly List<Touch> Touches = new List<Touch>();

        public static int touchCount => Touches.Count;

        public static Touch GetTouch(int index) => Touches[index];

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        #region Host setters (not Unity API)
        /// <summary>Presses or releases a key; GetKeyDown is true during the next frame only.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && !Held.Contains(key)) NextDown.Add(key);
            if (down) Held.Add(key);
            else Held.Remove(key);
        }

        /// <summary>Sets the single touch the next frames see; Ended/Canceled touches are dropped after one frame.</summary>
        public static void SetTouch(Vector2 position, TouchPhase phase)
        {
            Touches.Clear();
            Touches.Add(new Touch { position = position, phase = phase });
        }
        #endregion

        internal static void BeginFrame()
        {
            Down.Clear();
            Down.UnionWith(NextDown);
            NextDown.Clear();
        }

        internal static void EndFrame()
        {
            Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < Touches.Count; i++)
            {
                var touch = Touches[i];
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved) touch.phase = TouchPhase.Stationary;
                Touches[i] = touch;
            }
        }

        internal static void ResetInput()
        {
            Held.Clear();
            Down.Clear();
            NextDown.Clear();
            Touches.Clear();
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

        /// <summary>
        /// A new camera here starts orthographic, unlike Unity, where a new Camera starts with a
        /// perspective projection.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
    }
}
