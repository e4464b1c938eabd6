// Replaces the AMF remoting library the game used (not available here): the AMF0 packet (headers and bodies).
using System.Collections.Generic;

namespace Amf
{
    public class AMFHeader
    {
        public string Name;
        public bool MustUnderstand;
        public object Content;
        public AMFHeader() { }
        public AMFHeader(string name, bool mustUnderstand, object content) { Name = name; MustUnderstand = mustUnderstand; Content = content; }
    }

    public class AMFBody
    {
        public string Target;
        public string Response;
        public object Content;
        public AMFBody() { }
        public AMFBody(string target, string response, object content) { Target = target; Response = response; Content = content; }
    }

    /// <summary>An AMF0 packet. Values other than null and string are written as 0x11 + AMF3;
    /// on read an 0x11 value becomes an Amf3Wrapper. Each header/body value has fresh AMF3 reference tables.</summary>
    public class AMFMessage
    {
        public ushort Version = 3;
        public List<AMFHeader> Headers = new List<AMFHeader>();
        public List<AMFBody> Bodies = new List<AMFBody>();

        public byte[] ToBytes()
        {
            var w = new AmfWriter();
            w.U16(Version);
            w.U16(Headers.Count);
            foreach (var h in Headers)
            {
                w.ShortString(h.Name ?? "");
                w.U8(h.MustUnderstand ? 1 : 0);
                WriteValue(w, h.Content);
            }
            w.U16(Bodies.Count);
            foreach (var b in Bodies)
            {
                w.ShortString(b.Target ?? "");
                w.ShortString(b.Response ?? "");
                WriteValue(w, b.Content);
            }
            return w.ToArray();
        }

        static void WriteValue(AmfWriter w, object value)
        {
            var inner = new AmfWriter();
            inner.WriteAmf0(value);
            byte[] bytes = inner.ToArray();
            w.U32((uint)bytes.Length);
            w.Raw(bytes);
        }

        /// <summary>Decodes a packet; the value lengths (0xFFFFFFFF allowed) are not needed to parse.</summary>
        public static AMFMessage FromBytes(byte[] data)
        {
            var r = new AmfReader(data);
            var m = new AMFMessage { Version = (ushort)r.U16() };
            for (int i = 0, n = r.U16(); i < n; i++)
                m.Headers.Add(new AMFHeader { Name = r.ShortString(), MustUnderstand = r.U8() != 0, Content = ReadValue(r) });
            for (int i = 0, n = r.U16(); i < n; i++)
                m.Bodies.Add(new AMFBody { Target = r.ShortString(), Response = r.ShortString(), Content = ReadValue(r) });
            return m;
        }

        // WriteValue's twin: the length is skipped (the value says where it ends), the tables start fresh.
        static object ReadValue(AmfReader r)
        {
            r.U32();
            r.ResetTables();
            return r.ReadAmf0();
        }
    }
}
