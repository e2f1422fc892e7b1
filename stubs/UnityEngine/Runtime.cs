/*
 * Stand-in for the engine's runtime services: time, the player log, the data folder, saved
 * preferences, the screen, the cursor, coroutines, lights, line renderers and gizmos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        internal static float realtimeSinceStartup;

        internal static void Advance(float seconds)
        {
            deltaTime = seconds * timeScale;
            time += deltaTime;
            realtimeSinceStartup += seconds;
        }
    }

    /// <summary>
    /// Writes to Player.log in the current folder, as the engine's player log does.
    /// </summary>
    public static class Debug
    {
        static StreamWriter log;

        public static void Log(object message)
        {
            Write(message);
        }

        public static void LogWarning(object message)
        {
            Write(message);
        }

        public static void LogException(Exception exception)
        {
            Write(exception);
        }

        static void Write(object message)
        {
            lock (typeof(Debug))
            {
                if (log == null)
                {
                    log = new StreamWriter(new FileStream("Player.log", FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
                    log.AutoFlush = true;
                }
                log.WriteLine(message);
            }
        }
    }

    public static class Application
    {
        public static string dataPath
        {
            get { return Directory.GetCurrentDirectory().Replace('\\', '/') + "/Data"; }
        }
    }

    /// <summary>
    /// Preferences kept as lines of key, tab, value in PlayerPrefs.txt in the current folder.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";

        static Dictionary<string, string> Read()
        {
            Dictionary<string, string> prefs = new Dictionary<string, string>();
            if (File.Exists(FileName))
            {
                foreach (string line in File.ReadAllLines(FileName))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                    {
                        prefs[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                }
            }
            return prefs;
        }

        public static bool HasKey(string key)
        {
            return Read().ContainsKey(key);
        }

        public static string GetString(string key)
        {
            return Read().TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in prefs)
            {
                lines.Add(pair.Key + "\t" + pair.Value);
            }
            File.WriteAllLines(FileName, lines);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined,
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public class Coroutine
    {
        static List<Coroutine> running = new List<Coroutine>();
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
        }

        /// <summary>
        /// Runs the routine up to its first wait before returning, as the engine does.
        /// </summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            if (c.Advance())
            {
                running.Add(c);
            }
            return c;
        }

        /// <summary>
        /// Runs until the routine waits a frame; a yielded IEnumerator runs nested until it ends.
        /// Returns false once the routine has ended.
        /// </summary>
        bool Advance()
        {
            while (routines.Count > 0)
            {
                if (owner == null)
                {
                    return false;
                }
                IEnumerator top = routines.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        routines.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return false;
                }
                if (top.Current is IEnumerator nested && nested != top)
                {
                    routines.Push(nested);
                    continue;
                }
                return true;
            }
            return false;
        }

        internal static void ResumeAll()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (!c.Advance())
                {
                    running.Remove(c);
                }
            }
        }

        internal static void StopAll()
        {
            running.Clear();
        }
    }

    public class WaitForSecondsRealtime : IEnumerator
    {
        readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.realtimeSinceStartup + time;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return Time.realtimeSinceStartup < until;
        }

        public void Reset()
        {
        }
    }

    public class Light : Behaviour
    {
    }

    public class LineRenderer : Component
    {
        Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            points[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return points[index];
        }
    }

    /// <summary>
    /// Editor drawing; there is no editor, so nothing is drawn.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
