// Stand-in for the Unity engine's platform services: clock, screen, input, camera, log, saved
// preferences, resources, URLs and downloads. The host sets the screen size and the input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static int sleepTimeout { get; set; }
    }

    public enum TouchPhase { Began }

    public enum KeyCode { LeftArrow, DownArrow, RightArrow, Keypad0 }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>The host sets the keys and touches; they last for one frame.</summary>
    public static class Input
    {
        static readonly List<KeyCode> keys = new List<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();

        public static Touch[] touches { get { return touchList.ToArray(); } }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static void PressKey(KeyCode key)
        {
            keys.Add(key);
        }

        public static void BeginTouch(Vector2 position)
        {
            touchList.Add(new Touch { position = position, phase = TouchPhase.Began });
        }

        internal static void Clear()
        {
            keys.Clear();
            touchList.Clear();
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Vector3 GetPoint(float distance)
        {
            return origin + direction * distance;
        }
    }

    /// <summary>An orthographic camera looking along +z, orthographicSize world units from the middle to the top.</summary>
    public class Camera : Behaviour
    {
        public static Camera main { get; set; }
        public float orthographicSize = 1f;

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The camera's rotation is ignored and the ray starts at the camera's own z, whereas
            // Unity turns the ray with the camera and starts it on the near clip plane.
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            var offset = new Vector3((position.x - Screen.width / 2f) * unitsPerPixel, (position.y - Screen.height / 2f) * unitsPerPixel, 0);
            return new Ray { origin = transform.position + offset, direction = new Vector3(0, 0, 1) };
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    /// <summary>Kept in a file beside the program, so that they last across launches.</summary>
    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, int>();
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int at = line.LastIndexOf('=');
                        values[line.Substring(0, at)] = int.Parse(line.Substring(at + 1));
                    }
                return values;
            }
        }

        internal static void Reload()
        {
            values = null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values) lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(path, lines);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/NAME.xml beside the program; null when there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
            // Only a TextAsset is ever made, so asking for any other type gives null even when the
            // file exists, whereas Unity loads any asset type.
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            // Nothing is opened; the URL is only printed.
            Console.WriteLine("Open URL: " + url);
        }
    }

    /// <summary>Downloads its URL in the background.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<string> download;

        public WWW(string url)
        {
            download = client.GetStringAsync(url);
        }

        public bool isDone { get { return download.IsCompleted; } }

        public string text { get { return download.Status == TaskStatus.RanToCompletion ? download.Result : ""; } }
    }
}
