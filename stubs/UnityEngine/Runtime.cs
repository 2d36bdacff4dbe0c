// Stand-in for the Unity engine (UnityEngine): Application, Resources, Input, Screen, Time and Debug.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        static string dataPath;
        public static void LoadLevel(string name) => Engine.LoadLevel(name);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.LoadLevelAsync(name);
        public static string loadedLevelName => Engine.level;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData")).FullName;
            set => dataPath = value;
        }
    }

    // Assets from Engine.ResourcesPath by path without the last extension, or prefabs the host registered.
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path));
            if (Engine.assets.TryGetValue(path, out Object o) && o && systemTypeInstance.IsInstanceOfType(o)) return o;
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                .Select(f => Engine.assets.TryGetValue(f, out Object a) ? a : Engine.assets[f] = Read(f)).FirstOrDefault(systemTypeInstance.IsInstanceOfType);
        }
        static Object Read(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".txt" || ext == ".json") return new TextAsset(File.ReadAllText(file)) { name = name };
            byte[] b = File.ReadAllBytes(file);
            if (ext == ".png") return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]) { name = name };
            if (ext != ".wav") return null;
            float rate = 1, size = 0;
            for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4))
            {
                string id = System.Text.Encoding.ASCII.GetString(b, i, 4);
                if (id == "fmt ") rate = BitConverter.ToInt32(b, i + 16);
                if (id == "data") size = BitConverter.ToInt32(b, i + 4);
            }
            return new AudioClip { name = name, length = size / rate };
        }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.mouse;
        public static bool GetMouseButton(int button) => button == 0 && Engine.held;
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.held && !Engine.wasHeld;
        public static Touch[] touches => (Touch[])Engine.touches.Clone();
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
    }

    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime => 1f / 30;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("ERROR: " + exception);
    }
}
