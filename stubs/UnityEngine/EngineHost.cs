// Stand-in for the Unity player loop (engine not available here): the scene registry, one frame per
// Step, Unity messages by reflection, coroutines, Invoke, deferred Destroy, Instantiate, LoadLevel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        internal static double time, fixedTime;
        static GameObject hovered, pressed;
        static string persistentDataPath;

        internal sealed class PendingInvoke { internal MonoBehaviour owner; internal string method; internal double due; }

        // ---- host settings and state
        public static bool QuitRequested { get; set; }
        public static Exception LastException { get; set; }
        public static List<string> LevelNames { get; } = new List<string>();
        /// <summary>
        /// Always English in this stub, whereas Unity reports the language set on the device.
        /// </summary>
        public static SystemLanguage SystemLanguage { get; } = SystemLanguage.English;
        /// <summary>
        /// A fixed string in this stub, whereas Unity returns an identifier that differs from one
        /// device to another.
        /// </summary>
        public static string DeviceUniqueIdentifier { get; } = "stand-in-device-0001";

        // What the device's system sends to every behaviour: pause, focus and quit.
        public static void ApplicationPause(bool paused) { SendToAll("OnApplicationPause", true, paused); }
        public static void ApplicationFocus(bool focused) { SendToAll("OnApplicationFocus", true, focused); }
        public static void ApplicationQuit() { SendToAll("OnApplicationQuit", false, null); }

        public static string PersistentDataPath
        {
            get
            {
                // Unity gives a fixed platform-specific folder; this stub takes the value set on
                // the host, then the BUBBLES_DATA_PATH environment variable, then a folder named
                // persistent under the current directory, and creates that folder on every read.
                var path = persistentDataPath ?? Environment.GetEnvironmentVariable("BUBBLES_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
            set { persistentDataPath = value; }
        }

        // Puts an asset where Resources.Load(path) finds it (instead of a blank placeholder).
        public static void AddResource(string path, Object asset) { Resources.Add(path, asset); }

        // ---- one frame
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            var bs = behaviours.ToArray();
            foreach (var b in bs) if (Runs(b) && !b.started) { b.started = true; Call(b, "Start"); }
            fixedTime += Time.deltaTime;
            // Unlike Unity, the number of fixed steps in one frame is not capped by a maximum
            // delta time, so a long frame runs FixedUpdate once for every whole fixedDeltaTime it
            // holds: with fixedDeltaTime 0.02 and a deltaTime of 1, that is fifty calls.
            while (fixedTime + 1e-6 >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedTime -= Time.fixedDeltaTime;
                foreach (var b in bs) if (Runs(b) && b.started) Call(b, "FixedUpdate");
            }
            MouseMessages();
            foreach (var b in bs) if (Runs(b) && b.started) Call(b, "Update");
            StepCoroutines();
            StepInvokes();
            foreach (var b in bs) if (Runs(b) && b.started) Call(b, "LateUpdate");
            for (int i = 0; i < destroys.Count; i++)
            {
                if (destroys[i].Value > time + 1e-6) continue;
                var o = destroys[i].Key;
                destroys.RemoveAt(i--);
                DestroyNow(o);
            }
        }

        // Destroys every object at once and clears the engine state; host settings are kept.
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.tr.parentT == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            time = fixedTime = 0; hovered = pressed = null;
            Time.Reset(); Input.Reset(); Resources.Reset(); PlayerPrefs.ResetCache();
            QuitRequested = false; LastException = null;
            Application.loadedLevelName = "";
        }

        static void SendToAll(string message, bool hasArg, object arg)
        {
            foreach (var b in behaviours.ToArray()) if (!b.destroyed && b.go.activeInHierarchy) Call(b, message, hasArg, arg);
        }

        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabledFlag && b.go.activeInHierarchy; }

        // ---- messages
        static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();

        // The most-derived declaration of that name (private too) with 0 or 1 parameter.
        internal static MethodInfo FindMethod(Type type, string name, bool hasArg)
        {
            var key = (type, name, hasArg);
            MethodInfo best;
            if (methodCache.TryGetValue(key, out best)) return best;
            for (var t = type; t != null && best == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n > 1) continue;
                    if (best == null || (n == (hasArg ? 1 : 0) && best.GetParameters().Length != n)) best = m;
                }
            methodCache[key] = best;
            return best;
        }

        internal static object[] Args(MethodInfo m, bool hasArg, object arg)
        {
            var ps = m.GetParameters();
            if (ps.Length == 0) return null;
            var pt = ps[0].ParameterType;
            return new[] { hasArg ? arg : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
        }

        // Calls a message if the behaviour has it; an IEnumerator result is started as a coroutine.
        internal static bool Call(MonoBehaviour b, string name, bool hasArg = false, object arg = null)
        {
            var m = FindMethod(b.GetType(), name, hasArg);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(b, Args(m, hasArg, arg));
                var routine = result as IEnumerator;
                if (routine != null && !b.destroyed) StartCoroutine(b, routine, null);
            }
            catch (Exception e) { Report(e); }
            return true;
        }

        // Like Unity, an exception in a message or coroutine is logged and the frame goes on.
        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            LastException = e;
            Debug.LogError(e.ToString());
        }

        // mode 0: the object, 1: the object and its children, 2: the object and its parents.
        internal static void Send(GameObject go, int mode, string name, bool hasArg, object arg, SendMessageOptions options)
        {
            bool received = false;
            var targets = new List<GameObject>();
            if (mode == 1) Tree(go, true, targets);
            else for (var t = go.tr; t != null; t = mode == 2 ? t.parentT : null) if (t.go.activeInHierarchy) targets.Add(t.go);
            foreach (var g in targets)
                foreach (var c in g.comps.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b != null && !b.destroyed && Call(b, name, hasArg, arg)) received = true;
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
        }

        // ---- activation
        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabledFlag && !b.destroyed && b.go.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void ActivationChanged(GameObject g, bool nowActive)
        {
            if (g.asset || g.destroyed) return;
            foreach (var c in g.comps.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b == null || b.destroyed) continue;
                if (nowActive) { if (g.activeInHierarchy) Wake(b); }
                else if (b.awoken && b.enabledFlag) Call(b, "OnDisable");
            }
            foreach (var t in g.tr.children.ToArray()) if (t.go.activeSelfFlag) ActivationChanged(t.go, nowActive);
        }

        internal static Type FindComponentType(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && (t.Name == className || t.FullName == className) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) return t;
            }
            return null;
        }

        // ---- mouse messages from the mouse (or the first touch) over colliders seen by Camera.main
        static void MouseMessages()
        {
            GameObject hit = null;
            var cam = Camera.main;
            RaycastHit h;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out h, float.PositiveInfinity, Physics.DefaultRaycastLayers))
                hit = h.collider.gameObject;
            if (hovered != hit)
            {
                if (hovered) Send(hovered, 0, "OnMouseExit", false, null, SendMessageOptions.DontRequireReceiver);
                if (hit) Send(hit, 0, "OnMouseEnter", false, null, SendMessageOptions.DontRequireReceiver);
                hovered = hit;
            }
            if (Input.GetMouseButtonDown(0) && hit) { pressed = hit; Send(hit, 0, "OnMouseDown", false, null, SendMessageOptions.DontRequireReceiver); }
            if (Input.GetMouseButtonUp(0) && pressed)
            {
                var p = pressed;
                pressed = null;
                Send(p, 0, "OnMouseUp", false, null, SendMessageOptions.DontRequireReceiver);
                if (p == hit) Send(p, 0, "OnMouseUpAsButton", false, null, SendMessageOptions.DontRequireReceiver);
            }
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        // Runs the routine up to its next yield and records what it waits for.
        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (c.done) return;
            if (!more) { Finish(c); return; }
            var y = c.routine.Current;
            c.wait = y;
            c.frame = Time.frameCount;
            var seconds = y as WaitForSeconds;
            if (seconds != null) c.resumeAt = time + seconds.seconds;
            var nested = y as IEnumerator;
            if (nested != null) c.wait = y = StartCoroutine(c.owner, nested, null);
            var other = y as Coroutine;
            if (other != null)
            {
                if (other.done || other.waiter != null) c.wait = null;  // resume next frame
                else other.waiter = c;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            var w = c.waiter;
            c.waiter = null;
            if (w != null && !w.done && w.wait == c && !w.owner.destroyed && w.owner.go.activeInHierarchy) Advance(w);
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.frame || c.wait is Coroutine) return false;
            if (c.wait is WaitForSeconds) return time + 1e-6 >= c.resumeAt;
            var www = c.wait as WWW;
            return www == null || www.isDone;
        }

        static void StepCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (Ready(c)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner && match(c)) c.done = true;
        }

        // ---- Invoke
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new PendingInvoke { owner = owner, method = method, due = time + delay });
        }

        static void StepInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (time + 1e-6 < i.due || !invokes.Remove(i)) continue;
                if (!Call(i.owner, i.method)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        // ---- destroy
        internal static void ScheduleDestroy(Object obj, float delay) { destroys.Add(new KeyValuePair<Object, double>(obj, time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            var go = obj as GameObject;
            var comp = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy) ActivationChanged(go, false);  // OnDisable through the tree first
                var all = Tree(go, false);
                foreach (var g in all)
                    foreach (var c in g.comps.ToArray())
                    {
                        var b = c as MonoBehaviour;
                        if (b != null && b.awoken && !b.destroyed) Call(b, "OnDestroy");
                    }
                if (go.tr.parentT != null) go.tr.parentT.children.Remove(go.tr);
                foreach (var g in all)
                {
                    foreach (var c in g.comps) { c.destroyed = true; var b = c as MonoBehaviour; if (b != null) behaviours.Remove(b); }
                    g.destroyed = true;
                    objects.Remove(g);
                }
            }
            else if (comp is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (comp != null)
            {
                var b = comp as MonoBehaviour;
                if (b != null && b.awoken)
                {
                    if (b.enabledFlag && b.go.activeInHierarchy) Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
                comp.destroyed = true;
                comp.go.comps.Remove(comp);
                if (b != null) behaviours.Remove(b);
            }
            else obj.destroyed = true;
        }

        // The object and its descendants, depth first; with activeOnly, inactive branches are left out.
        internal static List<GameObject> Tree(GameObject g, bool activeOnly, List<GameObject> into = null)
        {
            into = into ?? new List<GameObject>();
            if (activeOnly && !g.activeInHierarchy) return into;
            into.Add(g);
            foreach (var c in g.tr.children) Tree(c.go, activeOnly, into);
            return into;
        }

        // ---- levels: engine scenes are not written, so a loaded level has no content of its own
        internal static void LoadLevel(int index, string name, bool additive)
        {
            if (!additive)
            {
                // Unlike Unity, the index and name are not checked against LevelNames, so an
                // unknown level still destroys the old root objects and still sends
                // OnLevelWasLoaded.
                foreach (var go in objects.ToArray()) if (!go.destroyed && go.tr.parentT == null && !go.keepOnLoad) DestroyNow(go);
                Application.loadedLevelName = name;
            }
            SendToAll("OnLevelWasLoaded", true, index);
        }

        // ---- Instantiate
        internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null)
            {
                var copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(srcGo, null, map);
            root.name = srcGo.name + "(Clone)";
            root.tr.localPosition = place ? position : srcGo.tr.position;
            root.tr.localRotation = place ? rotation : srcGo.tr.rotation;
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                var b = pair.Value as MonoBehaviour;
                if (b == null) continue;
                CopyFields(pair.Key, b, typeof(MonoBehaviour), map);
                behaviours.Add(b);
            }
            if (root.activeSelfFlag) ActivationChanged(root, true);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag };
            map[src] = g;
            map[src.tr] = g.tr;
            g.tr.localPosition = src.tr.localPosition;
            g.tr.localRotation = src.tr.localRotation;
            g.tr.localScale = src.tr.localScale;
            if (parent != null) { g.tr.parentT = parent; parent.children.Add(g.tr); }
            foreach (var c in src.comps)
            {
                if (c is Transform) continue;
                Component copy;
                var b = c as MonoBehaviour;
                if (b != null)
                {
                    var nb = (MonoBehaviour)Activator.CreateInstance(c.GetType(), true);  // field initializers run
                    nb.enabledFlag = b.enabledFlag;
                    copy = nb;
                }
                else copy = (Component)c.CloneShallow();
                copy.go = g;
                g.comps.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.tr.children) CloneTree(child.go, g.tr, map);
            return g;
        }

        // Unity serialization rules: public or [SerializeField], not [NonSerialized], not static/readonly.
        static void CopyFields(object from, object to, Type stopAt, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    object value;
                    if (CopyValue(f.GetValue(from), f.FieldType, map, out value)) f.SetValue(to, value);
                }
        }

        // False when Unity would not serialize that type (the clone keeps its own initial value).
        static bool CopyValue(object value, Type type, Dictionary<object, object> map, out object result)
        {
            result = value;
            if (typeof(Object).IsAssignableFrom(type))
            {
                object mapped;
                if (value != null && map.TryGetValue(value, out mapped)) result = mapped;
                return true;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
            if (type.IsArray)
            {
                if (value == null) return true;
                var src = (Array)value;
                var et = type.GetElementType();
                var arr = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++) { object v; if (!CopyValue(src.GetValue(i), et, map, out v)) return false; arr.SetValue(v, i); }
                result = arr;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (value == null) return true;
                var et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)value) { object v; if (!CopyValue(e, et, map, out v)) return false; list.Add(v); }
                result = list;
                return true;
            }
            if (type.IsValueType) return type.Namespace == "UnityEngine" || type.IsSerializable;
            if (!type.IsSerializable || type.IsAbstract || type.IsInterface || typeof(IEnumerable).IsAssignableFrom(type)
                || typeof(Delegate).IsAssignableFrom(type) || type.Assembly == typeof(object).Assembly) return false;
            object copy;
            // A null field of a serializable class stays null in the clone, whereas Unity's
            // serializer gives such a field a new instance.
            if (value == null) return true;
            // A plain object reached through two fields gets one shared copy through the map,
            // whereas Unity's serializer, without SerializeReference, gives each field its own
            // copy.
            if (map.TryGetValue(value, out copy)) { result = copy; return true; }
            copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
            var ctor = value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) ctor.Invoke(copy, null);
            map[value] = copy;
            CopyFields(value, copy, null, map);
            result = copy;
            return true;
        }
    }
}
