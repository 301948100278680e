// Stand-in for the Unity engine: engine services (logging, prefs, time, screen, input, audio, assets,
// social, scenes) and the attributes the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => EngineHost.Print(message == null ? "Null" : message.ToString());
        /// <summary>
        /// Warnings and errors print the same way as plain messages in this stub, while Unity tags
        /// each with its own log type.
        /// </summary>
        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) => Log(message);
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> sValues = new Dictionary<string, object>();

        internal static void Load(string path)
        {
            sValues.Clear();
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            try
            {
                if (!(JsonNode.Parse(File.ReadAllText(path)) is JsonObject o)) return;
                foreach (KeyValuePair<string, JsonNode> kv in o)
                {
                    if (!(kv.Value is JsonValue v) || !v.TryGetValue(out JsonElement e)) continue;
                    if (e.ValueKind == JsonValueKind.String) sValues[kv.Key] = e.GetString();
                    else if (e.ValueKind == JsonValueKind.Number) sValues[kv.Key] = e.TryGetInt32(out int i) ? (object)i : (float)e.GetDouble();
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message);
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => sValues.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) { sValues[key] = value; }
        public static string GetString(string key, string defaultValue = "") => sValues.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) { sValues[key] = value ?? ""; }

        public static void Save()
        {
            string path = EngineHost.PlayerPrefsPath;
            if (string.IsNullOrEmpty(path)) return;
            var o = new JsonObject();
            foreach (KeyValuePair<string, object> kv in sValues)
            {
                o[kv.Key] = kv.Value is int i ? JsonValue.Create(i) : kv.Value is float f ? JsonValue.Create(f) : JsonValue.Create((string)kv.Value);
            }
            File.WriteAllText(path, o.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }
    }

    public static class Application
    {
        public static string identifier => "com.example.onelinegame";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only a line is printed here; Unity hands the URL to the system browser or handler.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.Print("OpenURL: " + url);
    }

    public static class Time
    {
        public static float time => (float)EngineHost.sTime;
        /// <summary>
        /// A fixed step of one sixtieth of a second, whereas Unity reports the measured time of the
        /// last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes in this stub; Unity reports the current window or display size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        R = 114,
    }

    public static class Input
    {
        internal static Vector3 sMousePosition;
        public static Vector3 mousePosition => sMousePosition;
        public static bool GetKeyDown(KeyCode key) => EngineHost.sKeysDown.Contains(key);
    }

    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string pName) => new AudioClip { name = pName };
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public static Sprite Create(string pName, Vector2 size) => new Sprite { name = pName, rect = new Rect(0, 0, size.x, size.y) };
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string pText) { text = pText; }
        public string text { get; private set; }
        public override string ToString() => text;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;
        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public void PlayOneShot(AudioClip c) { if (c != null) EngineHost.Print("AudioSource: play " + c.name); }
        public void Play() { if (m_Clip != null) EngineHost.Print("AudioSource: play " + m_Clip.name); }
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasRenderer : Component { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public static class Social
    {
        internal static LocalUser sUser = new LocalUser();
        private static readonly Platform sPlatform = new Platform();
        public static ILocalUser localUser => sUser;
        public static ISocialPlatform Active => sPlatform;
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            EngineHost.Print("Social: report score " + score + " to " + board);
            callback?.Invoke(sUser.authenticated);
        }
        public static void ShowLeaderboardUI() => EngineHost.Print("Social: show leaderboard");

        private sealed class Platform : ISocialPlatform
        {
            public ILocalUser localUser => sUser;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string pHeader) { header = pHeader; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public string menuItem { get; }
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    internal sealed class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }
        public string userName => authenticated ? "Player" : "";
        public void Authenticate(Action<bool> callback)
        {
            // Sign-in always succeeds here without any platform service, unlike Unity, where the
            // active social platform decides the result.
            authenticated = true;
            EngineHost.Print("Social: signed in as " + userName);
            callback?.Invoke(true);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => EngineHost.LoadScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = EngineHost.sActiveScene };
    }
}
