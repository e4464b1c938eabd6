// Replaces the AMF remoting library the game used (not available here): the AMF3 value types and Resolver.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Amf
{
    /// <summary>AMF3 Array: a dense part and an associative (string-keyed) part.</summary>
    public class Amf3Array
    {
        public List<object> DenseArray { get; } = new List<object>();
        public Dictionary<string, object> AssociativeArray { get; } = new Dictionary<string, object>();
        public Amf3Array() { }
    }

    /// <summary>AMF3 traits: class alias ("" for anonymous), dynamic flag and sealed member names.</summary>
    public class Amf3ClassDef
    {
        public string Name { get; }
        public bool Dynamic { get; }
        public IReadOnlyList<string> Members { get; }

        public Amf3ClassDef(string name, bool dynamic, IReadOnlyList<string> members)
        {
            Name = name ?? "";
            Dynamic = dynamic;
            Members = members ?? new List<string>();
        }
    }

    /// <summary>AMF3 Object. Anonymous objects (ClassDef.Name "") are written with dynamic members,
    /// typed ones with their alias and all properties as sealed members.</summary>
    public class Amf3Object
    {
        public Amf3ClassDef ClassDef { get; }
        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public Amf3Object() : this("") { }
        public Amf3Object(string className) { ClassDef = new Amf3ClassDef(className, string.IsNullOrEmpty(className), null); }
        public Amf3Object(Amf3ClassDef classDef) { ClassDef = classDef ?? new Amf3ClassDef("", true, null); }

        public object this[string key]
        {
            get { object v; return key != null && Properties.TryGetValue(key, out v) ? v : null; }
            set { Properties[key] = value; }
        }
    }

    /// <summary>An AMF3 value that came behind the AMF0 "switch to AMF3" marker (0x11).</summary>
    public class Amf3Wrapper
    {
        public object Content { get; }
        public Amf3Wrapper(object content) { Content = content; }
    }

    public static class Resolver
    {
        /// <summary>Looks up one key in a decoded value; null when the source or the key is missing.</summary>
        public static object Resolve(object source, string key)
        {
            while (source is Amf3Wrapper w) source = w.Content;
            if (source == null || key == null) return null;
            object v;
            switch (source)
            {
                case Amf3Object o:
                    return o[key];
                case Amf3Array a:
                    if (a.AssociativeArray.TryGetValue(key, out v)) return v;
                    int i;
                    return int.TryParse(key, NumberStyles.None, CultureInfo.InvariantCulture, out i) && i < a.DenseArray.Count ? a.DenseArray[i] : null;
                case IDictionary<string, object> d:
                    return d.TryGetValue(key, out v) ? v : null;
                case IDictionary d:
                    return d.Contains(key) ? d[key] : null;
            }
            return null;
        }
    }
}
