// Stand-in for UnityEngine's static services (engine not available here): Time, Application, Debug,
// Screen, Input/Touch/KeyCode, SystemInfo, Gizmos and Resources. The host drives them through EngineHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Game time comes only from the steps the host asks for, so runs repeat exactly.
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float time { get { return (float)EngineHost.time; } }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * timeScale;
            smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
            EngineHost.time += deltaTime;
        }

        internal static void Reset() { deltaTime = smoothDeltaTime = 0f; frameCount = 0; fixedDeltaTime = 0.02f; timeScale = 1f; }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";

        // Takes effect at once: every object not kept by DontDestroyOnLoad is destroyed, then the
        // survivors get OnLevelWasLoaded(index). Index <-> name through EngineHost.LevelNames.
        public static void LoadLevel(string name) { EngineHost.LoadLevel(EngineHost.LevelNames.IndexOf(name), name, false); }
        public static void LoadLevel(int index) { EngineHost.LoadLevel(index, LevelName(index), false); }
        public static void LoadLevelAdditive(string name) { EngineHost.LoadLevel(EngineHost.LevelNames.IndexOf(name), name, true); }

        static string LevelName(int index)
        {
            var names = EngineHost.LevelNames;
            return index >= 0 && index < names.Count ? names[index] : index.ToString();
        }

        public static void Quit() { EngineHost.QuitRequested = true; }
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
        /// <summary>
        /// Always true here, whereas Unity gives false when it detects that the application was
        /// altered after the build.
        /// </summary>
        public static bool genuine { get { return true; } }
        public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here, whereas a Unity player gives true only for a development build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Write("LOG: ", message); }
        public static void LogWarning(object message) { Write("WARNING: ", message); }
        public static void LogError(object message) { Write("ERROR: ", message); }
        /// <summary>
        /// Draws nothing here, while in Unity the line shows in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        static void Write(string prefix, object message) { Console.WriteLine(prefix + (message == null ? "Null" : message.ToString())); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// These draw nothing here, while Unity draws gizmos in the Scene view when they are called
        /// from gizmo callbacks.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    // A fixed portrait phone screen.
    public static class Screen
    {
        public static int width { get; } = 480;
        public static int height { get; } = 800;
        public static float dpi { get; } = 240f;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed values here, unlike Unity, which reads the model and the graphics memory from the
        /// device.
        /// </summary>
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string deviceUniqueIdentifier { get { return EngineHost.DeviceUniqueIdentifier; } }
        public static int graphicsMemorySize { get { return 256; } }
    }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Portuguese = 28, Spanish = 34, Turkish = 37 }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Touch(Vector2 position, TouchPhase phase) : this(position, phase, Vector2.zero, 0) { }
        /// <summary>
        /// fingerId is taken but never stored, and this Touch has no fingerId property, unlike
        /// Unity's Touch, which reports which finger made the touch.
        /// </summary>
        public Touch(Vector2 position, TouchPhase phase, Vector2 deltaPosition, int fingerId)
        {
            this.position = position; this.phase = phase; this.deltaPosition = deltaPosition;
        }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Unity's key codes (subset).
    public enum KeyCode { Space = 32, LeftAlt = 308 }

    // The host or a test sets the touches for the next frame (EngineHost.Step applies it); they last
    // one frame; mouse and keys stay as set. As on a device, touches also drive the mouse (button 0 and
    // position follow the first touch). Down/Up come from the change since the previous frame.
    public static class Input
    {
        static Touch[] nextTouches = new Touch[0], current = new Touch[0];
        static Vector3 nextMouse, mouse;
        static bool[] nextButtons = new bool[3], buttons = new bool[3], previousButtons = new bool[3];
        static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>(), previousKeys = new HashSet<KeyCode>();

        public static void SetTouches(params Touch[] touches) { nextTouches = touches ?? new Touch[0]; }
        public static void SetMouse(Vector3 position, bool button) { nextMouse = position; nextButtons[0] = button; }
        public static void SetKey(KeyCode key, bool down) { if (down) nextKeys.Add(key); else nextKeys.Remove(key); }

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return buttons[button] && !previousButtons[button]; }
        public static bool GetMouseButtonUp(int button) { return !buttons[button] && previousButtons[button]; }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !previousKeys.Contains(key); }

        internal static void NextFrame()
        {
            previousButtons = buttons;
            previousKeys = keys;
            current = nextTouches;
            nextTouches = new Touch[0];
            buttons = (bool[])nextButtons.Clone();
            keys = new HashSet<KeyCode>(nextKeys);
            if (current.Length > 0)
            {
                nextMouse = current[0].position;
                foreach (var t in current) if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) buttons[0] = true;
            }
            mouse = nextMouse;
        }

        internal static void Reset()
        {
            nextTouches = current = new Touch[0];
            nextMouse = mouse = Vector3.zero;
            nextButtons = new bool[3]; buttons = new bool[3]; previousButtons = new bool[3];
            nextKeys.Clear(); keys.Clear(); previousKeys.Clear();
        }
    }

    // Assets are not shipped: Load gives a blank placeholder of the asked type (the same one for the
    // same path and type), unless the host put an asset there with EngineHost.AddResource.
    public static class Resources
    {
        static readonly Dictionary<string, Object> added = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        internal static void Add(string path, Object asset) { added[path] = asset; }
        internal static void Reset() { added.Clear(); placeholders.Clear(); }

        // Untyped loads in the game are all textures.
        public static Object Load(string path) { return Load(path, typeof(Texture2D)); }

        /// <summary>
        /// For a path with no asset, Unity returns null, but this stub makes a placeholder instead
        /// (see above).
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (added.TryGetValue(path, out asset))
            {
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
                var go = asset as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
                return null;
            }
            string key = systemTypeInstance.FullName + ":" + path;
            if (!placeholders.TryGetValue(key, out asset)) placeholders[key] = asset = Placeholder(path, systemTypeInstance);
            return asset;
        }

        static Object Placeholder(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // A prefab: a blank visible object (renderer with a blank material) outside the scene.
                var go = new GameObject(name, true);
                go.AddComponent<MeshFilter>();
                go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = name };
                if (type == typeof(GameObject)) return go;
                return go.GetComponent(type) ?? (type.IsAbstract ? null : go.AddComponent(type));
            }
            Object asset;
            if (type.IsAssignableFrom(typeof(Texture2D))) asset = new Texture2D(2, 2);
            else if (type == typeof(Material)) asset = new Material((Shader)null);
            else if (type == typeof(TextAsset)) asset = new TextAsset("");
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = ScriptableObject.CreateInstance(type);
            else asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// Does nothing here, whereas Unity frees the assets that nothing references any more.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }
}
