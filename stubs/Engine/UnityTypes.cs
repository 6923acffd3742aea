// Stand-in for Unity's value types and services (Vector2/3, Quaternion, Color, Mathf, Debug, Time, Input,
// Application, Screen, PlayerPrefs, Resources, TextAsset, WWW, and the plain components Camera, Renderer, colliders,
// ParticleSystem). PlayerPrefs persist to a file; Resources read src/Resources beside the assembly; WWW is a real GET.
// A `.prefab` is plain text, one game component a line: `Class [field=value ...]`. The words after the class name set
// that component's public fields, as the inspector would (an enum value by name, a number, true/false), e.g.
// Maps/obj/curseBox.prefab: `ItemBox_obj m_eBoxType=Curse`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public float sqrMagnitude { get { return x * x + y * y; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
        public Vector2 normalized { get { Vector2 v = this; v.Normalize(); return v; } }
        public void Normalize() { float m = magnitude; if (m > 1e-5f) { x /= m; y /= m; } else { x = 0; y = 0; } }
        public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
        public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public override bool Equals(object o) { return o is Vector2 && this == (Vector2)o; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
        public Vector3 normalized { get { Vector3 v = this; v.Normalize(); return v; } }
        public void Normalize() { float m = magnitude; if (m > 1e-5f) { x /= m; y /= m; z /= m; } else { x = 0; y = 0; z = 0; } }
        public void Set(float newX, float newY, float newZ) { x = newX; y = newY; z = newZ; }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis.Normalize();
            double half = angle * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(p.x, p.y, p.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1) { }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public override string ToString() { return "RGBA(" + r.ToString("F2") + ", " + g.ToString("F2") + ", " + b.ToString("F2") + ", " + a.ToString("F2") + ")"; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Clamp(float v, float min, float max) { return v < min ? min : (v > max ? max : v); }
        public static int Clamp(int v, int min, int max) { return v < min ? min : (v > max ? max : v); }
        public static float Clamp01(float v) { return Clamp(v, 0, 1); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// LogError writes to standard output exactly as Log does, unlike Unity, which records it
        /// as an error-level message.
        /// </summary>
        public static void LogError(object message) { Console.WriteLine(message); }
    }

    // One clock, advanced by EngineLoop.Frame.
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return time; } }
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None, Escape, Return, Space, Backspace, Tab, UpArrow, DownArrow, LeftArrow, RightArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
    }

    // Keys the host typed: down for the one frame that follows.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_kDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return s_kDown.Contains(key); }
    }

    public enum SystemLanguage { Korean, English, Japanese, Unknown }
    public enum RuntimePlatform { Android, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        public static int targetFrameRate = 60;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        /// <summary>
        /// The platform is fixed at LinuxPlayer and isPlaying is fixed at true, whereas Unity
        /// reports the real platform and gives false for isPlaying in the editor outside play mode.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static string loadedLevelName { get; internal set; }
        public static bool isQuitting { get; internal set; }
        public static void LoadLevel(string name) { EngineLoop.QueueScene(name); }
        /// <summary>
        /// Quit only sets isQuitting and logs, unlike Unity, where Quit shuts down the running
        /// player.
        /// </summary>
        public static void Quit() { isQuitting = true; Debug.Log("Application.Quit"); }
        /// <summary>
        /// OpenURL only logs the address, unlike Unity, which opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width = 1800, height = 1080;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        /// <summary>
        /// The fullscreen argument is ignored; only width and height are stored.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    // Saved to a file: PlayerPrefs.path, from the SPOOKY_PLAYERPREFS setting or ~/.spookyrunner/playerprefs.json.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_kValues;
        static string s_strPath = Environment.GetEnvironmentVariable("SPOOKY_PLAYERPREFS")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".spookyrunner", "playerprefs.json");

        public static string path { get { return s_strPath; } set { s_strPath = value; s_kValues = null; } }

        static Dictionary<string, string> Values()
        {
            if (s_kValues == null)
                s_kValues = File.Exists(s_strPath) ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(s_strPath)) : new Dictionary<string, string>();
            return s_kValues;
        }
        /// <summary>
        /// Every set rewrites the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save or quit.
        /// </summary>
        static void Set(string key, string value) { Values()[key] = value; Save(); }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return Values().TryGetValue(key, out v) ? v : defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        /// <summary>
        /// Values are stored as untyped strings. A key set by SetString("k", "abc") makes
        /// GetInt("k") throw a FormatException, and GetString returns the digits written by SetInt.
        /// Unity returns the default when the stored type does not match.
        /// </summary>
        public static int GetInt(string key, int defaultValue) { string v; return Values().TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void DeleteAll() { Values().Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_strPath)));
            File.WriteAllText(s_strPath, System.Text.Json.JsonSerializer.Serialize(Values()));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    // Resources.Load from src/Resources beside the assembly: .csv/.txt give a TextAsset, .prefab (one game component
    // a line, with the public fields it sets) a template object with those components, anything else a blank placeholder.
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_kCache = new Dictionary<string, Object>();
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// The type argument is ignored, unlike Unity, which returns only an asset of the requested
        /// type.
        /// </summary>
        public static Object Load(string path, Type type) { return Load(path); }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static Object Load(string path)
        {
            Object pAsset;
            if (s_kCache.TryGetValue(path, out pAsset) && pAsset) return pAsset;
            string strFile = Path.Combine(root, path);
            if (File.Exists(strFile + ".csv") || File.Exists(strFile + ".txt"))
            {
                TextAsset pText = new TextAsset();
                pText.name = Path.GetFileName(path);
                pText.text = File.ReadAllText(File.Exists(strFile + ".csv") ? strFile + ".csv" : strFile + ".txt");
                pAsset = pText;
            }
            else
            {
                // A path with no .csv, .txt or .prefab file still yields a blank object, which is
                // cached. Unity returns null for a resource that does not exist.
                GameObject pTemplate = new GameObject(Path.GetFileName(path), true);
                if (File.Exists(strFile + ".prefab"))
                    foreach (string strLine in File.ReadAllLines(strFile + ".prefab"))
                    {
                        string[] kWords = strLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        if (kWords.Length == 0) continue;
                        Component pComp = pTemplate.AddComponent(FindType(kWords[0]));
                        for (int i = 1; i < kWords.Length; i++)
                        {
                            string[] kSet = kWords[i].Split('=');
                            System.Reflection.FieldInfo pField = pComp.GetType().GetField(kSet[0]);
                            pField.SetValue(pComp, pField.FieldType.IsEnum ? Enum.Parse(pField.FieldType, kSet[1])
                                : Convert.ChangeType(kSet[1], pField.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                tk2dTileMap.LoadMapFile(pTemplate, strFile + ".map");
                pAsset = pTemplate;
            }
            s_kCache[path] = pAsset;
            return pAsset;
        }

        internal static Type FindType(string name)
        {
            foreach (System.Reflection.Assembly pAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = pAssembly.GetType(name);
                if (type != null) return type;
            }
            throw new ArgumentException("no component class " + name);
        }
    }

    // A real HTTP GET through HttpClient, which honours the proxy setting; error is set on a transport failure.
    public class WWW
    {
        static HttpClient s_pClient;
        readonly Task<string> m_kTask;
        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            if (s_pClient == null) s_pClient = new HttpClient();
            m_kTask = s_pClient.GetStringAsync(url);
        }
        /// <summary>
        /// The form is ignored, so the request is still a GET, unlike Unity, where this constructor
        /// sends a POST with the form fields.
        /// </summary>
        public WWW(string url, WWWForm form) : this(url) { }

        public bool isDone { get { return m_kTask.IsCompleted; } }
        public string error
        {
            get
            {
                if (!m_kTask.IsCompleted) return null;
                if (!m_kTask.IsFaulted) return null;
                Exception e = m_kTask.Exception.GetBaseException();
                HttpRequestException pHttp = e as HttpRequestException;
                return pHttp != null && pHttp.StatusCode != null ? (int)pHttp.StatusCode + " " + pHttp.StatusCode : e.Message;
            }
        }
        public string text { get { return m_kTask.IsCompleted && !m_kTask.IsFaulted ? m_kTask.Result : ""; } }
    }

    public class WWWForm
    {
        public readonly Dictionary<string, string> m_kFields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { m_kFields[fieldName] = value; }
    }

    public class Renderer : Component { public bool enabled = true; }
    public class Collider2D : Behaviour { }
    public class BoxCollider : Behaviour { }
    public class Camera : Behaviour { public float depth; }
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play and Stop only flip isPlaying, and nothing is emitted, unlike Unity's
        /// ParticleSystem.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    // The on-screen keyboard: the host's `type keyboard <text>` fills and closes the open one.
    public class TouchScreenKeyboard
    {
        public static TouchScreenKeyboard current;
        public string text;
        public bool done;
        public static TouchScreenKeyboard Open(string text) { current = new TouchScreenKeyboard { text = text }; return current; }
    }
}
