// Stand-in for UnityEngine.GameObject (engine not available here): components, tag/layer, activation,
// Find by name or path, AddComponent/GetComponent, SendMessage/BroadcastMessage/SendMessageUpwards.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool activeSelfFlag = true, keepOnLoad, asset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) { foreach (var t in components) AddComponent(t); }

        // asset: a prefab-like object outside the scene (Resources.Load); it gets no messages and Find does not see it.
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            tr = new Transform();
            tr.go = this;
            comps.Add(tr);
            if (!asset) EngineHost.objects.Add(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy { get { return !destroyed && activeSelfFlag && (tr.parentT == null || tr.parentT.go.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (destroyed || value == activeSelfFlag) return;
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            if (before != activeInHierarchy) EngineHost.ActivationChanged(this, !before);
        }

        // ---- components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(string className)
        {
            var type = EngineHost.FindComponentType(className);
            if (type == null) { Debug.LogError("AddComponent: no component class named '" + className + "'"); return null; }
            return AddComponent(type);
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null)
                    AddComponent(rc.m_Type0 == typeof(Collider) ? typeof(BoxCollider) : rc.m_Type0 == typeof(Renderer) ? typeof(MeshRenderer) : rc.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            comps.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null && !asset)
            {
                EngineHost.behaviours.Add(mb);
                if (activeInHierarchy) EngineHost.Wake(mb);
            }
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        // By class name (the class or one of its base classes).
        public Component GetComponent(string type)
        {
            foreach (var c in comps)
                for (var t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == type) return c;
            return null;
        }

        public T[] GetComponents<T>() where T : Component { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c); }
        public Component[] GetComponents(Type type) { return comps.FindAll(type.IsInstanceOfType).ToArray(); }

        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
        public Component GetComponentInChildren(Type type) { var all = GetComponentsInChildren(type, false); return all.Length > 0 ? all[0] : null; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c); }

        // Depth first, this object included; inactive objects only when asked.
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            foreach (var g in EngineHost.Tree(this, !includeInactive)) found.AddRange(g.comps.FindAll(type.IsInstanceOfType));
            return found.ToArray();
        }

        // ---- legacy shortcut properties (Unity 4)
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        // ---- messages (by reflection, private methods included; disabled behaviours receive them too)
        public void SendMessage(string methodName) { EngineHost.Send(this, 0, methodName, false, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { EngineHost.Send(this, 0, methodName, true, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { EngineHost.Send(this, 0, methodName, false, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { EngineHost.Send(this, 0, methodName, true, value, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { EngineHost.Send(this, 1, methodName, false, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { EngineHost.Send(this, 1, methodName, true, parameter, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { EngineHost.Send(this, 2, methodName, true, value, options); }

        // ---- scene queries (active objects only)
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rootOnly = name.StartsWith("/");
            var parts = name.TrimStart('/').Split('/');
            foreach (var go in EngineHost.objects.ToArray())
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (rootOnly && go.tr.parentT != null)) continue;
                var t = go.tr;
                for (int i = 1; i < parts.Length && t != null; i++)
                    t = t.children.Find(c => c.go.name == parts[i] && c.go.activeSelfFlag);
                if (t != null) return t.go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { var all = FindGameObjectsWithTag(tag); return all.Length > 0 ? all[0] : null; }
        /// <summary>
        /// A tag that is not defined gives an empty array here, and null from FindWithTag, unlike
        /// Unity, which throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineHost.objects.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
    }
}
