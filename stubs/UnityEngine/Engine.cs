// Stand-in for the Unity player: its loop over a scene's objects, and the engine's small types and services that MegaClash calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public static List<GameObject> objects = new List<GameObject>();
        public static Action<int> sceneBuilder;
        public static int level = -1;
        public static bool quit;
        internal static int levelToLoad = -1;

        /// <summary>
        /// Awake is sent in the first Frame in which the object is active, whereas Unity sends it
        /// when the component is created. Coroutines are stepped before Awake, Start and Update,
        /// whereas Unity resumes yield-null coroutines after Update.
        /// </summary>
        public static void Frame()
        {
            Time.Tick();
            Each(mb =>
            {
                foreach (IEnumerator routine in mb.coroutines.ToArray())
                    if (!MonoBehaviour.Step(routine)) mb.coroutines.Remove(routine);
            });
            Each(mb =>
            {
                if (!mb.awake)
                {
                    mb.awake = true;
                    mb.Send("Awake");
                }
            });
            Each(mb =>
            {
                if (!mb.started)
                {
                    mb.started = true;
                    mb.Send("Start");
                }
            });
            Each(mb => mb.Send("Update"));
            Input.key = KeyCode.None;
            if (levelToLoad >= 0)
            {
                foreach (GameObject go in objects.ToArray()) Object.Destroy(go);
                level = levelToLoad;
                levelToLoad = -1;
                sceneBuilder(level);
            }
        }

        public static void PressKey(KeyCode key)
        {
            Input.key = key;
        }

        static void Each(Action<MonoBehaviour> action)
        {
            foreach (GameObject go in objects.ToArray())
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.destroyed && go.activeInHierarchy) action(mb);
        }
    }

    public struct Vector3
    {
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude
        {
            get { return Mathf.Sqrt(x * x + y * y + z * z); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = (target - current).magnitude;
            if (distance <= maxDistanceDelta) return target;
            return current + (target - current) * (maxDistanceDelta / distance);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        /// <summary>
        /// Only stores the angles and computes no rotation, unlike Unity's Quaternion.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion q;
            q.eulerAngles = new Vector3(x, y, z);
            return q;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static float Sqrt(float f)
        {
            return (float)Math.Sqrt(f);
        }

        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float unscaledDeltaTime;
        static Stopwatch clock = Stopwatch.StartNew();

        public static float deltaTime
        {
            // Fixed at timeScale / 60 whatever the real frame time, whereas Unity measures each
            // frame. At timeScale 3 it is 0.05.
            get { return timeScale / 60f; }
        }

        internal static void Tick()
        {
            unscaledDeltaTime = (float)clock.Elapsed.TotalSeconds;
            clock.Restart();
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public static class Input
    {
        internal static KeyCode key = KeyCode.None;

        public static bool GetKeyDown(KeyCode k)
        {
            return key == k;
        }
    }

    public static class Application
    {
        public static bool runInBackground;
        public static string version = "1.0";

        public static void Quit()
        {
            Engine.quit = true;
        }

        public static void LoadLevel(int index)
        {
            Engine.levelToLoad = index;
        }
    }

    public static class SystemInfo
    {
        public static int processorCount = Environment.ProcessorCount;

        public static string deviceModel
        {
            get { return Environment.MachineName; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class PlayerPrefs
    {
        static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "playerprefs.txt");
        static Dictionary<string, string> prefs = File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue)
        {
            return prefs.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            prefs[key] = value;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        /// <summary>
        /// Plays nothing in this stub, unlike Unity.
        /// </summary>
        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
