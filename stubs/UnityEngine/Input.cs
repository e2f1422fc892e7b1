/*
 * Stand-in for the engine's keyboard and mouse input. There is no keyboard device: the host queues
 * typed characters and each frame takes one, whose key is down for that frame. Axes are 0 unless a
 * host or test sets them.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }

    public static class Input
    {
        static Queue<char> typed = new Queue<char>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static KeyCode down;

        /// <summary>
        /// Queues characters to be typed, one a frame; '\n' is Return, '\x1b' Escape, '\b' Backspace.
        /// </summary>
        public static void Type(string text)
        {
            foreach (char c in text)
            {
                typed.Enqueue(c);
            }
        }

        /// <summary>
        /// How many typed characters are still waiting for their frame.
        /// </summary>
        public static int Pending
        {
            get { return typed.Count; }
        }

        public static void SetAxisRaw(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static float GetAxisRaw(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0;
        }

        public static bool GetKey(KeyCode key)
        {
            return key != KeyCode.None && key == down;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return GetKey(key);
        }

        internal static void NextFrame()
        {
            down = KeyCode.None;
            if (typed.Count > 0)
            {
                char c = typed.Dequeue();
                down = KeyOf(c);
                TMPro.TMP_InputField.Type(c);
            }
        }

        static KeyCode KeyOf(char c)
        {
            if (c == '\n')
            {
                return KeyCode.Return;
            }
            if (char.IsAsciiLetter(c))
            {
                return (KeyCode)char.ToLowerInvariant(c);
            }
            if (char.IsAsciiDigit(c) || c == ' ' || c == '/' || c == '\x1b' || c == '\b')
            {
                return (KeyCode)c;
            }
            return KeyCode.None;
        }

        internal static void Clear()
        {
            typed.Clear();
            axes.Clear();
            down = KeyCode.None;
        }
    }
}
