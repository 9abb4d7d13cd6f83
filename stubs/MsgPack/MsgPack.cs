// Stand-in for the MsgPack library the scripts call (ObjectPacker, MsgPackReader, MsgPackWriter,
// MsgPackValue, ReflectionCache): only the called members, handing the wire format itself to the
// served MessagePack package (MessagePackReader/MessagePackWriter).
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using MessagePack;

namespace MsgPack
{
    public static class MsgPackValue
    {
        /// <summary>Kind of the value just read: the format byte, or the first one of a fix range.</summary>
        public enum TypeCode : byte
        {
            PositiveFixNum = 0x00, Map_0 = 0x80, Array_0 = 0x90, Raw_0 = 0xa0, Nil = 0xc0,
            Boolean_False = 0xc2, Boolean_True = 0xc3, Binary_8 = 0xc4, Binary_16 = 0xc5, Binary_32 = 0xc6,
            FloatingPoint_Float = 0xca, FloatingPoint_Double = 0xcb,
            Unsigned_8 = 0xcc, Unsigned_16 = 0xcd, Unsigned_32 = 0xce, Unsigned_64 = 0xcf,
            Signed_8 = 0xd0, Signed_16 = 0xd1, Signed_32 = 0xd2, Signed_64 = 0xd3,
            Raw_8 = 0xd9, Raw_16 = 0xda, Raw_32 = 0xdb, Array_16 = 0xdc, Array_32 = 0xdd, Map_16 = 0xde, Map_32 = 0xdf,
            NegativeFixNum = 0xe0
        }
    }

    /// <summary>Reads one value at a time; arrays and maps give their length, then their items follow.</summary>
    public class MsgPackReader
    {
        readonly byte[] data;
        int position;
        byte[] raw;

        /// <summary>
        /// Unlike the library's reader, which pulls bytes from the stream as each value is read,
        /// this stub copies the whole stream into memory here, so the stream is read to its end
        /// before the first Read.
        /// </summary>
        public MsgPackReader(Stream strm)
        {
            var copy = new MemoryStream();
            strm.CopyTo(copy);
            data = copy.ToArray();
        }

        public MsgPackValue.TypeCode Type { get; private set; }
        public uint Length { get; private set; }
        public int ValueSigned { get; private set; }
        public uint ValueUnsigned { get; private set; }
        public long ValueSigned64 { get; private set; }
        public ulong ValueUnsigned64 { get; private set; }
        public double ValueDouble { get; private set; }
        public float ValueFloat { get; private set; }

        public bool IsSigned() { return Type == MsgPackValue.TypeCode.PositiveFixNum || Type == MsgPackValue.TypeCode.NegativeFixNum || (Type >= MsgPackValue.TypeCode.Signed_8 && Type <= MsgPackValue.TypeCode.Signed_32); }
        public bool IsUnsigned() { return Type == MsgPackValue.TypeCode.PositiveFixNum || (Type >= MsgPackValue.TypeCode.Unsigned_8 && Type <= MsgPackValue.TypeCode.Unsigned_32); }
        public bool IsSigned64() { return Type == MsgPackValue.TypeCode.Signed_64; }
        public bool IsUnsigned64() { return Type == MsgPackValue.TypeCode.Unsigned_64; }
        public bool IsBoolean() { return Type == MsgPackValue.TypeCode.Boolean_True || Type == MsgPackValue.TypeCode.Boolean_False; }
        public bool IsRaw() { return raw != null && Type != MsgPackValue.TypeCode.Nil; }
        public bool IsArray() { return Type == MsgPackValue.TypeCode.Array_0 || Type == MsgPackValue.TypeCode.Array_16 || Type == MsgPackValue.TypeCode.Array_32; }
        public bool IsMap() { return Type == MsgPackValue.TypeCode.Map_0 || Type == MsgPackValue.TypeCode.Map_16 || Type == MsgPackValue.TypeCode.Map_32; }

        /// <summary>Reads the next value; false at the end of the data.</summary>
        public bool Read()
        {
            if (position >= data.Length)
                return false;
            var reader = new MessagePackReader(new ReadOnlyMemory<byte>(data, position, data.Length - position));
            byte code = reader.NextCode;
            Type = code < 0x80 ? MsgPackValue.TypeCode.PositiveFixNum : code < 0x90 ? MsgPackValue.TypeCode.Map_0
                : code < 0xa0 ? MsgPackValue.TypeCode.Array_0 : code < 0xc0 ? MsgPackValue.TypeCode.Raw_0
                : code >= 0xe0 ? MsgPackValue.TypeCode.NegativeFixNum : (MsgPackValue.TypeCode)code;
            raw = null;
            switch (reader.NextMessagePackType)
            {
            case MessagePackType.Integer:
                if (Type == MsgPackValue.TypeCode.Unsigned_64)
                    ValueUnsigned64 = reader.ReadUInt64();
                else
                {
                    ValueSigned64 = reader.ReadInt64();
                    ValueSigned = (int)ValueSigned64;
                    ValueUnsigned = (uint)ValueSigned64;
                    ValueUnsigned64 = (ulong)ValueSigned64;
                }
                break;
            case MessagePackType.Float:
                if (Type == MsgPackValue.TypeCode.FloatingPoint_Float)
                    ValueFloat = reader.ReadSingle();
                else
                    ValueDouble = reader.ReadDouble();
                break;
            case MessagePackType.Boolean: reader.ReadBoolean(); break;
            case MessagePackType.Nil: reader.ReadNil(); break;
            // String and binary bodies are consumed here inside Read itself, whereas the library's
            // Read stops after the raw header and leaves the bytes on the stream for ReadValueRaw.
            case MessagePackType.String: raw = ToArray(reader.ReadStringSequence()); break;
            case MessagePackType.Binary: raw = ToArray(reader.ReadBytes()); break;
            case MessagePackType.Array: Length = (uint)reader.ReadArrayHeader(); break;
            case MessagePackType.Map: Length = (uint)reader.ReadMapHeader(); break;
            default: throw new FormatException("unsupported MessagePack type " + reader.NextMessagePackType);
            }
            if (raw != null)
                Length = (uint)raw.Length;
            position += (int)reader.Consumed;
            return true;
        }

        static byte[] ToArray(ReadOnlySequence<byte>? sequence) { return sequence.HasValue ? sequence.Value.ToArray() : null; }

        /// <summary>Copies the bytes of the raw value just read.</summary>
        public int ReadValueRaw(byte[] buf, int offset, int count)
        {
            // Copies from the start of the value Read already took, so a second call returns the
            // same bytes again; the library's reader takes them from the stream instead, each call
            // continuing where the last one stopped.
            Array.Copy(raw, 0, buf, offset, count);
            return count;
        }
    }

    public class MsgPackWriter
    {
        readonly Stream strm;

        public MsgPackWriter(Stream strm) { this.strm = strm; }

        /// <summary>Writes the bytes as a raw (string) value.</summary>
        public void Write(byte[] utf8)
        {
            var buffer = new Buffer();
            var writer = new MessagePackWriter(buffer);
            // MessagePackWriter.WriteString uses the newer str8 header (0xd9) for 32 to 255 bytes,
            // which the library's writer does not emit; it writes the raw16 header (0xda) for
            // those lengths.
            writer.WriteString(utf8);
            writer.Flush();
            strm.Write(buffer.Bytes, 0, buffer.Count);
        }
    }

    /// <summary>Packs an object's fields as a map (arrays as arrays), and unpacks such a map into a new object.</summary>
    public class ObjectPacker
    {
        public byte[] Pack(object o)
        {
            var buffer = new Buffer();
            var writer = new MessagePackWriter(buffer);
            Pack(ref writer, o);
            writer.Flush();
            var bytes = new byte[buffer.Count];
            Array.Copy(buffer.Bytes, bytes, bytes.Length);
            return bytes;
        }

        static void Pack(ref MessagePackWriter writer, object o)
        {
            if (o == null) writer.WriteNil();
            else if (o is string) writer.Write((string)o);
            else if (o is bool) writer.Write((bool)o);
            else if (o is float) writer.Write((float)o);
            else if (o is double) writer.Write((double)o);
            else if (o is ulong) writer.Write((ulong)o);
            else if (o.GetType().IsPrimitive) writer.Write(Convert.ToInt64(o));
            else if (o is byte[]) writer.Write((byte[])o);
            else if (o is Array)
            {
                var array = (Array)o;
                writer.WriteArrayHeader(array.Length);
                foreach (var item in array)
                    Pack(ref writer, item);
            }
            else
            {
                var fields = ReflectionCache.Lookup(o.GetType()).FieldMap;
                writer.WriteMapHeader(fields.Count);
                foreach (var field in fields)
                {
                    writer.Write(field.Key);
                    Pack(ref writer, field.Value.GetValue(o));
                }
            }
        }

        public T Unpack<T>(byte[] buf)
        {
            return (T)Unpack(new MsgPackReader(new MemoryStream(buf)), typeof(T));
        }

        static object Unpack(MsgPackReader reader, Type t)
        {
            if (!reader.Read())
                throw new FormatException();
            if (reader.Type == MsgPackValue.TypeCode.Nil)
                return null;
            if (reader.IsRaw())
            {
                var bytes = new byte[reader.Length];
                reader.ReadValueRaw(bytes, 0, bytes.Length);
                return t == typeof(byte[]) ? (object)bytes : Encoding.UTF8.GetString(bytes);
            }
            if (reader.IsArray())
            {
                var array = Array.CreateInstance(t.GetElementType(), reader.Length);
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(Unpack(reader, t.GetElementType()), i);
                return array;
            }
            if (reader.IsMap())
            {
                var o = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
                var fields = ReflectionCache.Lookup(t).FieldMap;
                for (int i = 0, n = (int)reader.Length; i < n; i++)
                {
                    var key = (string)Unpack(reader, typeof(string));
                    FieldInfo field;
                    if (!fields.TryGetValue(key, out field))
                        throw new FormatException("no field " + key + " in " + t);
                    field.SetValue(o, Unpack(reader, field.FieldType));
                }
                return o;
            }
            if (reader.IsBoolean())
                return reader.Type == MsgPackValue.TypeCode.Boolean_True;
            if (reader.Type == MsgPackValue.TypeCode.FloatingPoint_Float)
                return Convert.ChangeType(reader.ValueFloat, t);
            if (reader.Type == MsgPackValue.TypeCode.FloatingPoint_Double)
                return Convert.ChangeType(reader.ValueDouble, t);
            return reader.IsUnsigned64() ? Convert.ChangeType(reader.ValueUnsigned64, t) : Convert.ChangeType(reader.ValueSigned64, t);
        }
    }

    public class ReflectionCacheEntry
    {
        /// <summary>The instance fields (public and private) by name.</summary>
        public readonly Dictionary<string, FieldInfo> FieldMap = new Dictionary<string, FieldInfo>();

        public ReflectionCacheEntry(Type type)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsNotSerialized)
                    FieldMap[field.Name] = field;
        }
    }

    public static class ReflectionCache
    {
        static readonly Dictionary<Type, ReflectionCacheEntry> cache = new Dictionary<Type, ReflectionCacheEntry>();

        public static ReflectionCacheEntry Lookup(Type type)
        {
            lock (cache)
            {
                ReflectionCacheEntry entry;
                if (!cache.TryGetValue(type, out entry))
                    cache[type] = entry = new ReflectionCacheEntry(type);
                return entry;
            }
        }
    }

    /// <summary>A growing byte buffer that MessagePackWriter writes into.</summary>
    class Buffer : IBufferWriter<byte>
    {
        public byte[] Bytes = new byte[256];
        public int Count;

        public void Advance(int count) { Count += count; }

        public Memory<byte> GetMemory(int sizeHint = 0)
        {
            if (Bytes.Length - Count < Math.Max(sizeHint, 1))
                Array.Resize(ref Bytes, Bytes.Length * 2 + sizeHint);
            return new Memory<byte>(Bytes, Count, Bytes.Length - Count);
        }

        public Span<byte> GetSpan(int sizeHint = 0) { return GetMemory(sizeHint).Span; }
    }
}
