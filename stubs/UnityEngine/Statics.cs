// Plain stand-ins for the Unity engine's static services: Time, Resources, PlayerPrefs,
// Application (+ SystemLanguage), Screen, Input + Touch, Debug, Random, LayerMask, Handheld.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    /// <summary>Simulated time: each Engine.Frame(dt) adds dt unscaled and dt * timeScale scaled.
    /// realtimeSinceStartup is the unscaled sum, not the wall clock.</summary>
    public static class Time
    {
        static float dt, udt, t, rt, smooth, scale = 1f;
        public static float deltaTime => dt;
        public static float unscaledDeltaTime => udt;
        public static float smoothDeltaTime => smooth;
        public static float time => t;
        public static float unscaledTime => rt;
        public static float realtimeSinceStartup => rt;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => Engine.frameCount;
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }

        internal static void Advance(float d)
        {
            udt = d;
            dt = d * scale;
            t += dt;
            rt += d;
            smooth = Engine.frameCount <= 1 ? dt : smooth + (dt - smooth) * 0.2f;
        }
        internal static void Reset() { dt = udt = t = rt = smooth = 0f; scale = 1f; fixedDeltaTime = 0.02f; }
    }

    /// <summary>What the host registered (Engine.RegisterPrefab/RegisterResource); else a TextAsset
    /// from Engine.ResourcesFolder/path.(xml|txt|json|bytes); else for art (GameObject,
    /// ParticleSystem, Sprite, AudioClip, Texture2D, AnimationClip) a blank placeholder; else null.
    /// For a component type, the registered prefab's component.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Engine.Load(path, typeof(T));
        public static Object Load(string path) => Engine.Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance) => Engine.Load(path, systemTypeInstance);
        /// <summary>
        /// Loads at once, inside this call, while Unity's LoadAsync loads over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load<T>(path));
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Load(path));
    }

    /// <summary>Kept in the plain file persistentDataPath/PlayerPrefs.json, read on first use and
    /// written on every change.</summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        { WriteIndented = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void Unload() => store = null;

        static Store S
        {
            get
            {
                if (store != null) return store;
                try { store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : null; }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable " + FilePath + ": " + e.Message); }
                return store ??= new Store();
            }
        }

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(S, options));
        static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }

        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value ?? ""; Save(); }
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { store = new Store(); Save(); }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Chinese, Czech, Danish, Dutch, English, Finnish, French, German, Greek,
        Hebrew, Indonesian, Italian, Japanese, Korean, Norwegian, Polish, Portuguese, Russian,
        Spanish, Swedish, Thai, Turkish, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    /// <summary>Paths are set through Engine.DataPath / Engine.PersistentDataPath.</summary>
    public static class Application
    {
        public static string dataPath => Engine.DataPath;
        public static string persistentDataPath => Engine.PersistentDataPath;
        /// <summary>
        /// Always English here; Unity reports the language of the device.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        /// <summary>
        /// Always true here; in Unity it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
    }

    /// <summary>1080 x 1920 unless the host calls Engine.SetScreen.</summary>
    public static class Screen
    {
        public static int width => Engine.screenWidth;
        public static int height => Engine.screenHeight;
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    /// <summary>Fed by the host: Engine.SetMouse, SetScroll, SetTouches.</summary>
    public static class Input
    {
        static Vector3 mouse;
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        internal static Vector2 scroll;
        internal static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition => mouse;
        public static Vector2 mouseScrollDelta => scroll;
        /// <summary>
        /// Only buttons 0 to 2 exist here, and any other reads as not held; Unity also tracks
        /// further mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && held[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && down[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && up[button];
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static Touch GetTouch(int index) => touchList[index];

        internal static void Set(Vector3 position, int button, bool isDown)
        {
            mouse = position;
            if (button < 0 || button > 2) return;
            if (isDown && !held[button]) { held[button] = true; down[button] = true; }
            else if (!isDown && held[button]) { held[button] = false; up[button] = true; }
        }
        internal static void EndFrame()
        {
            Array.Clear(down, 0, 3);
            Array.Clear(up, 0, 3);
            scroll = Vector2.zero;
        }
        internal static void Reset()
        {
            EndFrame();
            Array.Clear(held, 0, 3);
            mouse = Vector3.zero;
            touchList = new Touch[0];
        }
    }

    /// <summary>Log to standard output; warnings and errors to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + (message?.ToString() ?? "Null"));
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    /// <summary>Seedable (Engine.Seed or InitState).</summary>
    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        /// <summary>max exclusive; min when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive) => minInclusive >= maxExclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        /// <summary>
        /// Never returns maxInclusive, since NextDouble stays below 1, though Unity's float Range
        /// can.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        /// <summary>
        /// Never reaches 1 here, while Unity's value includes 1.
        /// </summary>
        public static float value => (float)rng.NextDouble();
    }

    /// <summary>Fixed layers: Default 0, TransparentFX 1, Ignore Raycast 2, Water 4, UI 5, Tile 8;
    /// other names get the next free number from 9 on (-1 once 31 is used).</summary>
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        { ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5, ["Tile"] = 8 };
        static int next = 9;

        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };

        /// <summary>
        /// An unknown name is given a new layer and stored here; Unity's NameToLayer gives -1 for
        /// any name not set up in the project.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (layers)
            {
                if (layers.TryGetValue(layerName, out var l)) return l;
                if (next > 31) return -1;
                return layers[layerName] = next++;
            }
        }
        public static string LayerToName(int layer)
        {
            lock (layers) foreach (var kv in layers) if (kv.Value == layer) return kv.Key;
            return "";
        }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// Only prints a line; nothing vibrates.
        /// </summary>
        public static void Vibrate() => Console.Out.WriteLine("[Handheld.Vibrate]");
    }
}
