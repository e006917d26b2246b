// Part of the Unity engine stand-in: Input, whose touches, mouse and keys are set by the host between frames.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Only these key codes are defined, with the same numbers Unity gives them; Unity's KeyCode
    /// has many more members.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319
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
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(),
            keysUp = new HashSet<KeyCode>(), keysReleaseAtEnd = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];

        public static bool multiTouchEnabled = true;
        /// <summary>
        /// Fixed at true in this stub; Unity reports whether the device actually supports touch.
        /// </summary>
        public static bool touchSupported => true;
        public static Vector3 mousePosition { get; private set; }

        public static int touchCount => multiTouchEnabled ? touchList.Count : System.Math.Min(1, touchList.Count);
        public static Touch[] touches => touchList.Take(touchCount).ToArray();

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount) throw new System.ArgumentException("Index out of bounds.");
            return touchList[index];
        }

        /// <summary>
        /// Only buttons 0 to 2 are tracked, so any other index throws IndexOutOfRangeException;
        /// Unity also answers for further mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];
        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

        // ---- Host API: state for the next frame ----
        public static void HostTouchDown(int fingerId, Vector2 position)
        {
            int i = touchList.FindIndex(t => t.fingerId == fingerId);
            // tapCount is always 1 here, unlike Unity, which counts quick successive taps at the
            // same spot.
            var touch = new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began, tapCount = 1 };
            if (i < 0) touchList.Add(touch); else touchList[i] = touch;
        }

        public static void HostTouchMove(int fingerId, Vector2 position)
        {
            int i = touchList.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) return;
            Touch t = touchList[i];
            t.deltaPosition += position - t.position;
            t.position = position;
            if (t.phase == TouchPhase.Stationary) t.phase = TouchPhase.Moved;
            touchList[i] = t;
        }

        public static void HostTouchUp(int fingerId)
        {
            int i = touchList.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) return;
            Touch t = touchList[i];
            t.phase = TouchPhase.Ended;
            touchList[i] = t;
        }

        public static void HostMouseDown(Vector2 position, int button = 0)
        {
            mousePosition = position;
            if (!mouseHeld[button]) mouseDown[button] = true;
            mouseHeld[button] = true;
        }

        public static void HostMouseMove(Vector2 position) => mousePosition = position;

        public static void HostMouseUp(int button = 0)
        {
            if (mouseHeld[button] || mouseDown[button]) mouseUp[button] = true;
            mouseHeld[button] = false;
        }

        // Down (and held) for the next frame, released after it.
        public static void HostPressKey(KeyCode key)
        {
            HostHoldKey(key, true);
            keysReleaseAtEnd.Add(key);
        }

        public static void HostHoldKey(KeyCode key, bool held)
        {
            if (held && keysHeld.Add(key)) keysDown.Add(key);
            if (!held && keysHeld.Remove(key)) keysUp.Add(key);
        }

        public static void HostReset()
        {
            touchList.Clear();
            keysHeld.Clear(); keysDown.Clear(); keysUp.Clear(); keysReleaseAtEnd.Clear();
            for (int b = 0; b < 3; b++) mouseHeld[b] = mouseDown[b] = mouseUp[b] = false;
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }

        // Called after each frame: per-frame flags clear, ended touches go, the others become stationary.
        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            foreach (var key in keysReleaseAtEnd)
                if (keysHeld.Remove(key)) keysUp.Add(key);
            keysReleaseAtEnd.Clear();
            for (int b = 0; b < 3; b++) mouseDown[b] = mouseUp[b] = false;
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                touchList[i] = t;
            }
        }
    }
}
