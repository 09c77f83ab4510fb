// Stand-in for the engine's Input: keys, mouse, touches, axes and sensors are set by the host or tests; no device is read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> buttons = new HashSet<string>();
        static Touch[] touchList = new Touch[0];
        static string[] joysticks = new string[0];

        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; private set; }
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static int touchCount { get { return touchList.Length; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        /// <summary>
        /// A button name never set gives false here; Unity throws an ArgumentException for a button
        /// that is not set up.
        /// </summary>
        public static bool GetButton(string name) { return buttons.Contains(name); }
        public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }

        /// <summary>
        /// An axis never set gives 0 here; Unity throws an ArgumentException for an axis that is
        /// not set up.
        /// </summary>
        public static float GetAxis(string name)
        {
            float v;
            return axes.TryGetValue(name, out v) ? v : 0f;
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed ? held.Add(key) : held.Remove(key)) (pressed ? down : up).Add(key);
        }

        public static void SetAcceleration(Vector3 value) { acceleration = value; }

        // Called by the host after each frame: down/up last one frame, ended touches go away and the rest stand still.
        public static void EndFrame()
        {
            down.Clear();
            up.Clear();
            List<Touch> next = new List<Touch>();
            foreach (Touch t in touchList)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                Touch s = t;
                s.phase = TouchPhase.Stationary;
                next.Add(s);
            }
            touchList = next.ToArray();
        }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
    }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;

    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
