// Stand-in for UnityEngine.Object (engine not available here): name, fake null once destroyed,
// deferred Destroy, DontDestroyOnLoad, Instantiate (deep hierarchy clone), FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return _name; }
        internal virtual void SetName(string value) { _name = value; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        // Unity's fake null: a destroyed object compares equal to null and converts to false.
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!Alive(a) && !Alive(b)); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }
        public override bool Equals(object other) { return other == null ? !Alive(this) : other is Object o && this == o; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Shallow copy used by Instantiate for engine components and assets.
        internal Object CloneShallow() { var o = (Object)MemberwiseClone(); o.destroyed = false; o.AfterClone(); return o; }
        internal virtual void AfterClone() { }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (Alive(obj)) EngineHost.ScheduleDestroy(obj, t); }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

        public static void DontDestroyOnLoad(Object target)
        {
            // Unity keeps only root GameObjects, or components on them, and warns for any other
            // target; this stub sets the flag on any GameObject it reaches, child or root.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) { return EngineHost.Clone(original, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, true, position, rotation); }

        // Only objects active in the hierarchy are found, as in Unity.
        public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in EngineHost.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.comps) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    // AddComponent adds the required components first, as the editor and Unity do.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Unity also has constructors taking two or three types, stored in m_Type1 and m_Type2;
        /// this stub takes one type only, so several requirements need several attributes.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
