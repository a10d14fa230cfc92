// Stand-in for Unity's Input: the keys, mouse and axis values are what the host sets each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, G = 103, H = 104, Menu = 319 }

    public static class Input
    {
        public static bool multiTouchEnabled = true;
        public static Vector3 mousePosition;
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        public static readonly bool[] mouseDown = new bool[3], mouseHeld = new bool[3], mouseUp = new bool[3];
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode k) => keysDown.Contains(k);
        public static bool GetKey(KeyCode k) => keysHeld.Contains(k);
        public static bool GetKeyUp(KeyCode k) => keysUp.Contains(k);
        public static bool GetMouseButtonDown(int b) => mouseDown[b];
        public static bool GetMouseButton(int b) => mouseHeld[b];
        public static bool GetMouseButtonUp(int b) => mouseUp[b];
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        public static int touchCount => 0;

        /// <summary>Clears the one-frame key and button edges; the host calls it after each frame.</summary>
        public static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            for (int i = 0; i < 3; i++) { mouseDown[i] = false; mouseUp[i] = false; }
        }
    }
}
