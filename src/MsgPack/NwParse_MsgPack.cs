/*
 * Turns a response into command results, and MessagePack bytes into typed objects. Parse sends the
 * bytes to the command's normal or error parser depending on the response's Result, and ToObject
 * hands them to a new ObjectUnpacker. The unpacker walks the stream recursively: primitives are
 * converted from the reader's current value, strings go through the static delegate table, arrays
 * are filled element by element, and class instances are built from maps whose keys name fields. A
 * per-instance byte buffer and indentation string are shared across the recursion, while the log
 * list is static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using VELBEVEX.Network;

namespace MsgPack
{
  /**
    MsgPackのパース処理
  */
  public class NwParse : NwParseBase
  {
    public NwParse() : base()
    {
    }

    public override NetworkError Parse(NwCmdBase cmd, HttpResponse response)
    {
      NwLogger.WriteLog("---- MsgPack.Parse...");

      NetworkError error = null;

      //Error処理
      if (response.Result == string.Empty)
      {
	//NormalResult処理
	error = cmd.Parse(response.Bytes);
      }else
      {
	//パース時にトラブル発生
	error = cmd.ParseAsError(response.Result, response.Bytes);
      }

      return error;
    }

    /**
      ObjectUnpackerでbytesからオブジェクトを生成する。
    */
    public override T ToObject<T>(byte[] bytes)
    {
      T obj = default(T);
      ObjectUnpacker unpacker = new ObjectUnpacker();

      // Any failure while unpacking, including the NotSupportedException thrown for a primitive T,
      // is logged and swallowed, so the caller gets default(T).
      try
      {
	obj = unpacker.Unpack<T>(bytes);
      }
      catch (Exception e)
      {
	NwLogger.WriteLog("Exception: ToObject()" + e.ToString());
      }

      return obj;
    }
  }

  //----

  public class ObjectUnpacker
  {
    delegate object UnpackDelegate (ObjectUnpacker packer, MsgPackReader reader);
    /// <summary>
    /// Filled once by the static constructor; types found here skip the array and map paths.
    /// </summary>
    static Dictionary<Type, UnpackDelegate> UnpackerMapping;
    static List<string> unpackLog = new List<string>();
    /// <summary>
    /// Scratch space for raw strings and keys. It only grows, through CheckBufferSize, and is
    /// reused by every read of one unpacker, so each decoded string is copied out before the next
    /// read.
    /// </summary>
    byte[] _buf = new byte[64]; //一応固定にしておく
    string indent = "  ";
    /// <summary>
    /// Grows by indent on each array or map level and shrinks on the way back, so log lines show
    /// nesting; for example, a field two maps deep gets four spaces.
    /// </summary>
    string currIndent = string.Empty;

    static ObjectUnpacker()
    {
      UnpackerMapping = new Dictionary<Type, UnpackDelegate>();
      UnpackerMapping.Add(typeof(string), StringUnpacker);
    }

    public T Unpack<T>(byte[] buf)
    {
      return Unpack<T>(buf, 0, buf.Length);
    }

    T Unpack<T>(byte[] buf, int offset, int size)
    {
      using (MemoryStream ms = new MemoryStream(buf, offset, size))
      {
	return Unpack<T>(ms);
      }
    }

    T Unpack<T>(Stream strm)
    {
      // Only reference or struct targets can start a decode; primitives are reached only through
      // fields or array elements.
      if (typeof(T).IsPrimitive)
      {
	// primitive type is not supported.
	throw new NotSupportedException ();
      }

      // pre-read
      var reader = new MsgPackReader(strm);

      return (T) Unpack(reader, typeof(T));
    }

    /**
      復号化
      バッファから構文要素ごとに再構築していく。
      @param reader バッファ
      @param  t 現在の構文要素
    */
    object Unpack(MsgPackReader reader, System.Type t)
    {
      // Each branch below reads exactly one value and returns if the wire type fits t. A mismatch
      // falls through to the log line and the NotSupportedException at the end.
      if (t.IsPrimitive)
      {
	// pre-read
	if (!reader.Read()) throw new FormatException ();

	// ここはメッセージパック仕様に沿って判定しなければうまく処理できない
	// 数値に於いてはメッセージパック内部ではunsignedとして格納、展開するが、
	// nwデシリアライザの数値がunsignedではない形式の者が在る為、
	// 正常にパースできないケースがある。

	if (t.Equals(typeof(int))) {
	  if (reader.IsSigned ()) {
	    return reader.ValueSigned;
	  }else if (reader.IsUnsigned ()) {
	    return (int)reader.ValueUnsigned;
	  }else if (reader.IsRaw ()) {
	    CheckBufferSize ((int)reader.Length);
	    reader.ReadValueRaw (_buf, 0, (int)reader.Length);
	    string numstr = Encoding.UTF8.GetString (_buf, 0, (int)reader.Length);
	    return int.Parse(numstr);
	  }else{
	    return 0;
	  }
	}

	if (t.Equals(typeof(uint))) {
	  if (reader.IsUnsigned()) {
	    return reader.ValueUnsigned;
	  }
	}

	if (t.Equals(typeof(double))) {
	  if (reader.Type == MsgPackValue.TypeCode.FloatingPoint_Double) {
	    return reader.ValueDouble;
	  }
	}

	if (t.Equals(typeof(float))) {
	  if (reader.Type == MsgPackValue.TypeCode.FloatingPoint_Float) {
	    return reader.ValueFloat;
	  }
	}

	if (t.Equals(typeof(long))) {
	  if (reader.IsSigned64()) {
	    return reader.ValueSigned64;
	  }else if (reader.IsSigned()) {
	    return (long)reader.ValueSigned;
	  }else if (reader.IsUnsigned()) {
	    return (long)reader.ValueUnsigned;
	  }else if (reader.IsUnsigned64()) {
	    return (long)reader.ValueUnsigned64;
	  }
	}else if (t.Equals(typeof(ulong))) {
	  if (reader.IsUnsigned64()) {
	    return reader.ValueUnsigned64;
	  }else if (reader.IsUnsigned()) {
	    return (ulong)reader.ValueUnsigned;
	  }else if (reader.IsSigned()) {
	    return (ulong)reader.ValueSigned;
	  }else if (reader.IsSigned64()) {
	    return (ulong)reader.ValueSigned64;
	  } 
	}else{
	  if (t.Equals(typeof(bool))) {
	    if (reader.IsBoolean ()) {
	      return (reader.Type == MsgPackValue.TypeCode.Boolean_True);
	    }
	  }

	  if (t.Equals(typeof(byte))) {
	    if (reader.IsUnsigned ()) {
	      return (byte)reader.ValueUnsigned;
	    }
	  }

	  if (t.Equals(typeof(sbyte))) {
	    if (reader.IsSigned ()) {
	      return (sbyte)reader.ValueSigned;
	    }
	  }

	  if (t.Equals(typeof(short))) {
	    if (reader.IsSigned ()) {
	      return (short)reader.ValueSigned;
	    }
	  }

	  if (t.Equals(typeof(ushort))) {
	    if (reader.IsUnsigned ()) {
	      return (ushort)reader.ValueUnsigned;
	    }
	  }

	  if (t.Equals(typeof(char))) {
	    if (reader.IsUnsigned ()) {
	      return (char)reader.ValueUnsigned;
	    }
	  }
	}

	NwLogger.AddLog(string.Format("Type not match: {0}<->{1}", t, reader.Type));
	throw new NotSupportedException();
      }

      UnpackDelegate unpacker;
      if (UnpackerMapping.TryGetValue(t, out unpacker))
      {
	return unpacker (this, reader);
      }

      if (t.IsArray)
      {
	// 配列

	// pre-read
	if (!reader.Read() || (!reader.IsArray () && reader.Type != MsgPackValue.TypeCode.Nil))
	  throw new FormatException ();

	if (reader.Type == MsgPackValue.TypeCode.Nil)
	{
	  return null;
	}

	var t2 = t.GetElementType();
	// The wire length sets the element count, and each slot is filled by a recursive call in
	// order; for example, a three-element array read as int[] gives new int[3].
	var result = Array.CreateInstance(t2, (int)reader.Length);

	PushIndentLog();
	for (var i = 0; i < result.Length; ++i)
	{
	  var value = Unpack(reader, t2);
	  result.SetValue(value, i);

	  if (t2.IsPrimitive)
	  {
	    string addLog = currIndent;
	    addLog += ((value == null) ? " value: null" : " value: " + value.ToString());
	    NwLogger.AddLog(addLog);
	  }
	}
	PopIndentLog();
	return result;
      }

      // pre-read
      if (!reader.Read ()) throw new FormatException ();
      // Nil gives null for every type that reaches this point.
      if (reader.Type == MsgPackValue.TypeCode.Nil) return null;

      // For an interface target, a raw string naming a concrete type comes before the object
      // itself. The name must resolve through Type.GetType to a non-abstract type that the
      // declared interface accepts, and that type is then built.
      if (t.IsInterface)
      {
	if (reader.Type != MsgPackValue.TypeCode.Array_0 && reader.Length != 2)
	  throw new FormatException ();

	if (!reader.Read () || !reader.IsRaw ()) throw new FormatException ();

	CheckBufferSize ((int)reader.Length);
	reader.ReadValueRaw (_buf, 0, (int)reader.Length);
	var declaredType = t;
	t = Type.GetType (Encoding.UTF8.GetString (_buf, 0, (int) reader.Length));
	if (t == null || t.IsInterface || t.IsAbstract || !declaredType.IsAssignableFrom (t))
	  throw new FormatException ();

	if (!reader.Read () || reader.Type == MsgPackValue.TypeCode.Nil)
	  throw new FormatException ();
      }

      if (!reader.IsMap ())
      {
	throw new FormatException();
      }

      // No constructor or field initializer runs, so fields whose keys are absent from the map
      // keep their zero or null value.
      object result2 = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);

      var typeInfo = ReflectionCache.Lookup(t);
      var length = (int)reader.Length;

      PushIndentLog();
      for (var i = 0; i < length; ++i)
      {
	if (!reader.Read () || !reader.IsRaw ()) throw new FormatException ();

	CheckBufferSize ((int)reader.Length);
	reader.ReadValueRaw (_buf, 0, (int)reader.Length);
	var key = Encoding.UTF8.GetString (_buf, 0, (int)reader.Length);

	System.Reflection.FieldInfo memberInfo;
	// Every key must match a field in the cached map; an unknown key aborts the whole decode with
	// FormatException.
	if (!typeInfo.FieldMap.TryGetValue (key, out memberInfo))
	{
	  // メンバーが不一致
	  NwLogger.WriteLog("-------- ObjectUnpacker FormatException ==> " + key);
	  throw new FormatException ();
	}

	string logstr = currIndent;
	logstr += "key: " + key;

	// Strings and primitives log key and value together after decoding. Other fields log the key
	// first, so their nested keys follow it.
	bool isPrimitive = false;
	UnpackDelegate down;
	if (UnpackerMapping.TryGetValue(memberInfo.FieldType, out down)) {
	  isPrimitive = true;
	}
	if (memberInfo.FieldType.IsPrimitive) {
	  isPrimitive = true;
	}
	if (!isPrimitive) {
	  NwLogger.AddLog(logstr);
	}

	var value = Unpack(reader, memberInfo.FieldType);
	memberInfo.SetValue (result2, value);

	if (isPrimitive) {
	  logstr = ((value == null) ? logstr + " value: null" : logstr + " value: " + value.ToString());
	  NwLogger.AddLog(logstr);
	}
      }

      // Runs after all fields are set, with the unpacker passed as the sender.
      var deserializeCallback = result2 as System.Runtime.Serialization.IDeserializationCallback;
      if (deserializeCallback != null)
      {
	deserializeCallback.OnDeserialization (this);
      }

      PopIndentLog();
      return result2;
    }

    // util
    void CheckBufferSize (int size)
    {
      // The old capacity acts as a floor: a 10-byte key read after a 100-byte string leaves the
      // buffer at 100 bytes.
      if (_buf.Length < size)
      {
        Array.Resize(ref _buf, size);
      }
    }

    static void StringPacker (ObjectPacker packer, MsgPackWriter writer, object o)
    {
      writer.Write (Encoding.UTF8.GetBytes ((string)o));
    }

    /// <summary>
    /// Registered for string. It reads its own header, maps Nil to null, requires a raw value, and
    /// decodes it as UTF-8 through the calling unpacker's buffer.
    /// </summary>
    static object StringUnpacker (ObjectUnpacker packer, MsgPackReader reader)
    {
      // pre-read
      if (!reader.Read ()) throw new FormatException ();
      if (reader.Type == MsgPackValue.TypeCode.Nil) return null;
      if (!reader.IsRaw()) throw new FormatException();

      packer.CheckBufferSize((int)reader.Length);
      reader.ReadValueRaw(packer._buf, 0, (int)reader.Length);
      return Encoding.UTF8.GetString (packer._buf, 0, (int) reader.Length);
    }

    /// <summary>
    /// These logging methods compile away unless UNITY_EDITOR is defined, so calls to them vanish
    /// from other builds.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
      void ClearLog()
    {
      unpackLog.Clear();
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
      void AddLog(string buf)
    {
      unpackLog.Add(buf);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
      public void WriteLog()
    {
      // Copies the static log into NwLogger and then flushes it; the list is not cleared here.
      foreach (string buf in unpackLog) {
	NwLogger.AddLog(buf);
      }
      NwLogger.WriteLog();
    }

    void PushIndentLog()
    {
      currIndent += indent;
    }

    void PopIndentLog()
    {
      // Removes one indent level. Each call must follow a matching PushIndentLog, or Substring
      // gets a negative length.
      currIndent = currIndent.Substring(0, currIndent.Length - indent.Length);
    }
  }
}
