// Stand-in for Unity's engine services: Time, Random, Input, PlayerPrefs, Resources, assets, Animator,
// AudioSource, Application, Debug and the Android bridge. What would reach a speaker, a browser or a phone
// prints one line instead.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 1/60 s here, so deltaTime never varies. Unity measures the
        /// real length of the last frame.
        /// </summary>
        public static float deltaTime => (float)World.FrameTime;
        public static float time => (float)World.CurrentTime;
    }

    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int minInclusive, int maxExclusive) => minInclusive >= maxExclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);

        /// <summary>Both bounds are included.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * (float)(s_Random.Next(int.MaxValue) / (double)(int.MaxValue - 1));
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        static bool s_Held, s_WasHeld, s_Down;
        static HashSet<KeyCode> s_KeysQueued = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is tracked here, and buttons 1 and 2 always read false. Unity reports them
        /// as well.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButton(int button) => button == 0 && s_Held;
        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);

        /// <summary>The pointer for the next frames; a press is "down" in the first frame that it is held.</summary>
        public static void SetMouse(Vector2 position, bool held)
        {
            mousePosition = position;
            s_Held = held;
        }

        /// <summary>The key is down in the next frame only.</summary>
        public static void PressKey(KeyCode key) => s_KeysQueued.Add(key);

        internal static void BeginFrame()
        {
            s_Down = s_Held && !s_WasHeld;
            s_WasHeld = s_Held;
            s_KeysDown = s_KeysQueued;
            s_KeysQueued = new HashSet<KeyCode>();
        }

        internal static void Clear()
        {
            s_Held = s_WasHeld = s_Down = false;
            s_KeysQueued.Clear();
            s_KeysDown.Clear();
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>Kept in a file, one "key, type, value" line each, so that they last from one run to the next.</summary>
    public static class PlayerPrefs
    {
        static string s_FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "SheepGame", "PlayerPrefs.txt");
        static Dictionary<string, object> s_Values;

        public static string FilePath
        {
            get => s_FilePath;
            set { s_FilePath = value; s_Values = null; }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null)
                    return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(s_FilePath))
                    foreach (string line in File.ReadAllLines(s_FilePath))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length == 3)
                            s_Values[parts[0]] = parts[1] == "i" ? int.Parse(parts[2], CultureInfo.InvariantCulture) : (object)Uri.UnescapeDataString(parts[2]);
                    }
                return s_Values;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_FilePath)));
            File.WriteAllLines(s_FilePath, Values.Select(kv => kv.Key + "\t" + (kv.Value is int i ? "i\t" + i.ToString(CultureInfo.InvariantCulture) : "s\t" + Uri.EscapeDataString((string)kv.Value))));
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Each set writes the whole file at once. Unity keeps changes in memory until
            // PlayerPrefs.Save is called or the application quits.
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>Blank placeholder art: a name and a size.</summary>
    public sealed class Sprite : Object
    {
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            bounds = new Bounds(new Vector3(width, height, 0));
        }
        public Bounds bounds { get; }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
        public float length { get; }
    }

    public sealed class AnimationClip : Object
    {
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
        public float length { get; }
    }

    /// <summary>Reads src/Resources as copied beside the program: .xml as TextAsset, .png as Sprite.</summary>
    public static class Resources
    {
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(Root, path);
            // Only .xml text and .png sprites load here, and anything else gives null. Unity also
            // reads other text files, such as .txt and .json, and other asset types.
            if (systemTypeInstance == typeof(TextAsset) && File.Exists(file + ".xml"))
                return new TextAsset(File.ReadAllText(file + ".xml"));
            if (systemTypeInstance == typeof(Sprite) && File.Exists(file + ".png"))
            {
                // A PNG's width and height are the big-endian ints at bytes 16 and 20 (IHDR).
                byte[] png = File.ReadAllBytes(file + ".png");
                int width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
                int height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
                return new Sprite(Path.GetFileName(path), width, height);
            }
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    /// <summary>Remembers the state played, so that the screen can show it; its clips give the lengths.</summary>
    public sealed class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        public AnimationClip[] clips = new AnimationClip[0];
        string m_State;

        public string stateName => m_State ?? (clips.Length > 0 ? clips[0].name : "");

        public static int StringToHash(string name)
        {
            int hash = unchecked((int)2166136261);
            foreach (char ch in name)
                hash = unchecked((hash ^ ch) * 16777619);
            s_Names[hash] = name;
            return hash;
        }

        public void Play(int stateNameHash) => Play(stateNameHash, 0, 0f);

        /// <summary>
        /// The state changes at once here. In Unity, Play takes effect at the next animator update,
        /// so state info read in the same frame still shows the old state.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) => m_State = s_Names.TryGetValue(stateNameHash, out string n) ? n : stateNameHash.ToString();

        AnimationClip Clip => clips.FirstOrDefault(c => c.name == stateName);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = Clip ? Clip.length : 0f };

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => Clip ? new[] { new AnimatorClipInfo { clip = Clip } } : new AnimatorClipInfo[0];
    }

    /// <summary>No speakers here: Play prints the music started, PlayOneShot the sound.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop, however long the clip is. Unity clears it when a
            // non-looping clip ends.
            isPlaying = clip;
            if (clip)
                World.Print("music: " + clip.name);
        }

        public void Stop()
        {
            if (isPlaying)
                World.Print("music: stop");
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip)
                World.Print("sound: " + clip.name);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public enum SystemLanguage
    {
        Chinese,
        English,
        French,
        German,
        Italian,
        Portuguese,
        Russian,
        Spanish,
        ChineseSimplified,
        ChineseTraditional,
        Unknown
    }

    public static class Application
    {
        /// <summary>From the process's culture: LC_ALL, LC_MESSAGES or LANG, as the runtime reads them.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string culture = new[] { "LC_ALL", "LC_MESSAGES", "LANG" }.Select(Environment.GetEnvironmentVariable).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? CultureInfo.CurrentUICulture.Name;
                switch (culture.Length >= 2 ? culture.Substring(0, 2).ToLowerInvariant() : "")
                {
                    case "zh": return culture.Length < 3 ? SystemLanguage.Chinese : new[] { "TW", "HK", "MO", "Hant" }.Any(culture.Contains) ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "en": return SystemLanguage.English;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static void OpenURL(string url) => World.Print("url: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => World.Print("log: " + message);
    }

    /// <summary>No phone here: a call prints what it asked of Android.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_Name;
        public AndroidJavaObject(string className, params object[] args) { m_Name = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            World.Print("android: " + methodName + "(" + string.Join(", ", args) + ") on " + m_Name);
            // Every call gives default(T), such as null or zero, rather than the Java method's
            // result.
            return default;
        }

        public void Dispose() { }

        public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(m_Name + "." + fieldName) : default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
