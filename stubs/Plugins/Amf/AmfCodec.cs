// Replaces the AMF remoting library the game used (not available here): the AMF0/AMF3 encoder and decoder (big-endian).
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Amf
{
    internal sealed class AmfWriter
    {
        const int IntMin = -0x10000000, IntMax = 0x0FFFFFFF;
        readonly MemoryStream s = new MemoryStream();
        readonly Dictionary<string, int> strings = new Dictionary<string, int>();
        readonly Dictionary<object, int> objects = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<string, int> traits = new Dictionary<string, int>();

        public byte[] ToArray() { return s.ToArray(); }
        public void U8(int b) { s.WriteByte((byte)b); }
        public void U16(int v) { U8(v >> 8); U8(v); }
        public void U32(uint v) { U16((int)(v >> 16)); U16((int)(v & 0xFFFF)); }
        public void Raw(byte[] b) { s.Write(b, 0, b.Length); }
        void Double(double d) { var b = new byte[8]; BinaryPrimitives.WriteDoubleBigEndian(b, d); Raw(b); }

        public void ShortString(string str)
        {
            byte[] b = Encoding.UTF8.GetBytes(str);
            if (b.Length > 0xFFFF) throw new NotSupportedException("AMF0: name longer than 65535 bytes");
            U16(b.Length);
            Raw(b);
        }

        public void WriteAmf0(object v)
        {
            if (v == null) { U8(0x05); return; }
            if (v is string str)
            {
                byte[] b = Encoding.UTF8.GetBytes(str);
                if (b.Length > 0xFFFF) { U8(0x0C); U32((uint)b.Length); }
                else { U8(0x02); U16(b.Length); }
                Raw(b);
                return;
            }
            U8(0x11);
            WriteAmf3(v);
        }

        void U29(int v)
        {
            v &= 0x1FFFFFFF;
            if (v < 0x80) U8(v);
            else if (v < 0x4000) { U8(v >> 7 | 0x80); U8(v & 0x7F); }
            else if (v < 0x200000) { U8(v >> 14 | 0x80); U8(v >> 7 & 0x7F | 0x80); U8(v & 0x7F); }
            else { U8(v >> 22 | 0x80); U8(v >> 15 & 0x7F | 0x80); U8(v >> 8 & 0x7F | 0x80); U8(v & 0xFF); }
        }

        void Str(string str)
        {
            int i;
            if (str.Length == 0) { U8(0x01); return; }
            if (strings.TryGetValue(str, out i)) { U29(i << 1); return; }
            strings[str] = strings.Count;
            byte[] b = Encoding.UTF8.GetBytes(str);
            if (b.Length > IntMax) throw new NotSupportedException("AMF3: string too long");
            U29(b.Length << 1 | 1);
            Raw(b);
        }

        // Writes an object reference and returns true if the value was written before; otherwise registers it.
        bool Ref(object o)
        {
            int i;
            if (objects.TryGetValue(o, out i)) { U29(i << 1); return true; }
            objects[o] = objects.Count;
            return false;
        }

        public void WriteAmf3(object v)
        {
            while (v is Amf3Wrapper w) v = w.Content;
            switch (v)
            {
                case null: U8(0x01); return;
                case bool b: U8(b ? 0x03 : 0x02); return;
                case string str: U8(0x06); Str(str); return;
                case Amf3Array a: Array(a, a.AssociativeArray, a.DenseArray); return;
                case Amf3Object o: Object(o); return;
                case IDictionary<string, object> d: Array(d, d, null); return;
                case IDictionary d: Array(d, Pairs(d), null); return;
                case IList l: Array(l, null, l); return;
            }
            switch (Type.GetTypeCode(v.GetType()))
            {
                case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                    decimal n = Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                    if (n >= IntMin && n <= IntMax) { U8(0x04); U29((int)n); }
                    else { U8(0x05); Double((double)n); }
                    return;
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    U8(0x05); Double(Convert.ToDouble(v, CultureInfo.InvariantCulture)); return;
                case TypeCode.Char:
                    U8(0x06); Str(v.ToString()); return;
            }
            throw new NotSupportedException("AMF3: cannot write " + v.GetType());
        }

        static IEnumerable<KeyValuePair<string, object>> Pairs(IDictionary d)
        {
            foreach (DictionaryEntry e in d)
                yield return new KeyValuePair<string, object>(Convert.ToString(e.Key, CultureInfo.InvariantCulture), e.Value);
        }

        void Array(object identity, IEnumerable<KeyValuePair<string, object>> assoc, IList dense)
        {
            U8(0x09);
            if (Ref(identity)) return;
            int n = dense == null ? 0 : dense.Count;
            U29(n << 1 | 1);
            if (assoc != null)
                foreach (var kv in assoc)
                {
                    if (string.IsNullOrEmpty(kv.Key)) throw new NotSupportedException("AMF3: empty associative key");
                    Str(kv.Key);
                    WriteAmf3(kv.Value);
                }
            Str("");
            for (int i = 0; i < n; i++) WriteAmf3(dense[i]);
        }

        void Object(Amf3Object o)
        {
            U8(0x0A);
            if (Ref(o)) return;
            string alias = o.ClassDef.Name;
            bool typed = alias.Length > 0;
            var members = typed ? new List<string>(o.Properties.Keys) : new List<string>();
            string key = alias + "\0" + string.Join("\0", members);
            int i;
            if (traits.TryGetValue(key, out i)) U29(i << 2 | 1);
            else
            {
                traits[key] = traits.Count;
                U29(members.Count << 4 | (typed ? 0 : 0x08) | 0x03);
                Str(alias);
                foreach (string m in members) Str(m);
            }
            if (typed) { foreach (string m in members) WriteAmf3(o.Properties[m]); return; }
            foreach (var kv in o.Properties)
            {
                if (string.IsNullOrEmpty(kv.Key)) throw new NotSupportedException("AMF3: empty member name");
                Str(kv.Key);
                WriteAmf3(kv.Value);
            }
            Str("");
        }
    }

    internal sealed class AmfReader
    {
        readonly byte[] d;
        int p;
        List<string> strings;
        List<object> objects;
        List<Amf3ClassDef> traits;

        public AmfReader(byte[] data) { d = data ?? throw new ArgumentNullException(nameof(data)); ResetTables(); }

        public void ResetTables()
        {
            strings = new List<string>();
            objects = new List<object>();
            traits = new List<Amf3ClassDef>();
        }

        ReadOnlySpan<byte> Take(int n)
        {
            if (n < 0 || n > d.Length - p) throw new FormatException("AMF: unexpected end of data");
            p += n;
            return new ReadOnlySpan<byte>(d, p - n, n);
        }

        public int U8() { return Take(1)[0]; }
        public int U16() { return BinaryPrimitives.ReadUInt16BigEndian(Take(2)); }
        public uint U32() { return BinaryPrimitives.ReadUInt32BigEndian(Take(4)); }
        double Double() { return BinaryPrimitives.ReadDoubleBigEndian(Take(8)); }
        string Utf8(long n) { return n > int.MaxValue ? throw new FormatException("AMF: string too long") : Encoding.UTF8.GetString(Take((int)n)); }
        public string ShortString() { return Utf8(U16()); }

        public object ReadAmf0()
        {
            int m = U8();
            switch (m)
            {
                case 0x00: return Double();
                case 0x01: return U8() != 0;
                case 0x02: return Utf8(U16());
                case 0x0C: return Utf8(U32());
                case 0x05: case 0x06: return null;
                case 0x03: return Amf0Props();
                case 0x08: U32(); return Amf0Props();
                case 0x0A:
                    var list = new List<object>();
                    for (uint i = 0, n = U32(); i < n; i++) list.Add(ReadAmf0());
                    return list;
                case 0x11: return new Amf3Wrapper(ReadAmf3());
            }
            // Markers that the AMF0 format defines but this reader does not handle end here with
            // an exception: reference 0x07, date 0x0B, XML 0x0F and typed object 0x10.
            throw new NotSupportedException("AMF0: marker 0x" + m.ToString("X2") + " is not supported");
        }

        Dictionary<string, object> Amf0Props()
        {
            var dict = new Dictionary<string, object>();
            for (string k; (k = ShortString()).Length > 0;) dict[k] = ReadAmf0();
            if (U8() != 0x09) throw new FormatException("AMF0: object end marker missing");
            return dict;
        }

        int U29()
        {
            int v = 0;
            for (int i = 0; i < 3; i++)
            {
                int b = U8();
                if ((b & 0x80) == 0) return v << 7 | b;
                v = v << 7 | (b & 0x7F);
            }
            return v << 8 | U8();
        }

        static T Ref<T>(List<T> table, int i)
        {
            if (i >= table.Count) throw new FormatException("AMF3: bad reference " + i);
            return table[i];
        }

        string Str()
        {
            int h = U29();
            if ((h & 1) == 0) return Ref(strings, h >> 1);
            if (h == 1) return "";
            string s = Utf8(h >> 1);
            strings.Add(s);
            return s;
        }

        public object ReadAmf3()
        {
            int m = U8();
            switch (m)
            {
                case 0x00: case 0x01: return null;
                case 0x02: return false;
                case 0x03: return true;
                case 0x04: int v = U29(); return (v & 0x10000000) != 0 ? v - 0x20000000 : v;
                case 0x05: return Double();
                case 0x06: return Str();
                case 0x09: return Array();
                case 0x0A: return Object();
            }
            // AMF3 markers that this reader does not handle end here with an exception, though the
            // AMF3 format defines them: XML 0x07 and 0x0B, date 0x08, byte array 0x0C, the vector
            // types and dictionary.
            throw new NotSupportedException("AMF3: marker 0x" + m.ToString("X2") + " is not supported");
        }

        object Array()
        {
            int h = U29();
            if ((h & 1) == 0) return Ref(objects, h >> 1);
            var a = new Amf3Array();
            objects.Add(a);
            for (string k; (k = Str()).Length > 0;) a.AssociativeArray[k] = ReadAmf3();
            for (int i = 0, n = h >> 1; i < n; i++) a.DenseArray.Add(ReadAmf3());
            return a;
        }

        object Object()
        {
            int h = U29();
            if ((h & 1) == 0) return Ref(objects, h >> 1);
            Amf3ClassDef cd;
            if ((h & 2) == 0) cd = Ref(traits, h >> 2);
            else
            {
                if ((h & 4) != 0) throw new NotSupportedException("AMF3: externalizable objects are not supported");
                string name = Str();
                var members = new List<string>();
                for (int i = 0, n = h >> 4; i < n; i++) members.Add(Str());
                cd = new Amf3ClassDef(name, (h & 8) != 0, members);
                traits.Add(cd);
            }
            var o = new Amf3Object(cd);
            objects.Add(o);
            foreach (string k in cd.Members) o[k] = ReadAmf3();
            if (cd.Dynamic) for (string k; (k = Str()).Length > 0;) o[k] = ReadAmf3();
            return o;
        }
    }
}
