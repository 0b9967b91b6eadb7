/*
 * Reads values one after another from a byte array, with a cursor that each read moves forward.
 * Integers are stored big-endian, and floats and doubles are stored in the machine's byte order.
 * Strings end at a zero byte, and most nullable values start with a flag byte. When too few bytes
 * remain, most readers return 0, false, null or an empty value instead of throwing. Deserialize
 * walks a type by reflection: value types and strings go to ReadValueTypeData, collections to a
 * count and then their elements, and other classes to their properties sorted by name.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Collections.Generic;

public class SimpleBinaryReader {
    /// <summary>
    /// Buffer hands back this array itself, and reads never go past _size, which can be smaller
    /// than the array. _index is the next byte to read.
    /// </summary>
    private byte[] _data;
    private int _size;
    private int _index;

    public SimpleBinaryReader(byte[] data, int size) {
        _data = data;
        _size = size;
        _index = 0;
    }

    public SimpleBinaryReader(byte[] data) {
        _data = data;
        _size = data.Length;
        _index = 0;
    }

    public int Index {
        get {
            return _index;
        }
    }

    public void SetIndex(int index) {
        _index = index;
    }

    public byte[] Buffer {
        get {
            return _data;
        }
    }

    public int Size {
        get {
            return _size;
        }
    }
    /// <summary>
    /// With End, the offset counts back from _size: for a size of 20, Seek(4, SeekOrigin.End) puts
    /// the cursor at 16. The result is not bounds-checked.
    /// </summary>
    public int Seek(int offset, SeekOrigin origin) {
        switch(origin) {
        case SeekOrigin.Begin:
            _index = offset;
            break;
        case SeekOrigin.Current:
            _index += offset;
            break;
        case SeekOrigin.End:
            _index = _size - offset;
            break;
        }
        return _index;
    }

    /// <summary>
    /// The stored value is the 64-bit tick count passed straight to the DateTime constructor;
    /// TimeSpan below uses ticks the same way.
    /// </summary>
    public DateTime ReadDateTime() {
        long tick = ReadInt64();
        return new DateTime(tick);
    }
    public TimeSpan ReadTimeSpan() {
        long tick = ReadInt64();
        return new TimeSpan(tick);
    }
    /// <summary>
    /// read Int64
    /// </summary>
    public long ReadInt64() {
        // The length check comes before either half is read, so a short buffer returns 0 without
        // moving the cursor. Since lo is zero-extended from uint, hi 1 and lo 2 give 4294967298.
        if (_index + 8 > _size) {
            return 0L;
        }
        long hi = ReadUInt32();
        long lo = ReadUInt32();
        return (hi << 32) | lo;
    }

    /// <summary>
    /// read Int32
    /// </summary>
    public int ReadInt32() {
        if (_index + 4 > _size) {
            return 0;
        }
        // Big-endian: the bytes 00 00 01 02 give 258.
        return (((((_data[_index++] << 24) | (_data[_index++] << 16)) | (_data[_index++] << 8)) | _data[_index++]));
    }
    /// <summary>
    /// ReadBytes keeps the bytes in buffer order, and BitConverter reads them in the machine's byte
    /// order.
    /// </summary>
    public float ReadFloat() {
        if (_index + 4 > _size) {
            return 0.0f;
        }
        var bytes = ReadBytes(4);
        return System.BitConverter.ToSingle(bytes, 0);
    }

    public double ReadDouble() {
        if (_index + 8 > _size) {
            return 0.0;
        }
        var bytes = ReadBytes(8);
        return System.BitConverter.ToDouble(bytes, 0);
    }
    /// <summary>
    /// A flag byte of 255 means null, 0 means false and anything else means true.
    /// </summary>
    public bool? ReadNullableBoolean() {
        if (_index + 1 > _size) {
            return false;
        }
        byte b = _data[_index++];
        if (b == byte.MaxValue) {
            return null;
        }
        return b != 0;
    }
    /// <summary>
    /// Layout: a boolean flag byte, then four float bytes only when the flag is nonzero. On a short
    /// buffer after the flag, only the flag has been consumed.
    /// </summary>
    public float? ReadNullableFloat() {
        if (_index + 1 > _size) {
            return null;
        }

        if (ReadBoolean()) {
            if (_index + 4 > _size) {
                return 0.0f;
            }
            var bytes = ReadBytes(4);
            return System.BitConverter.ToSingle(bytes, 0);
        }
        return null;
    }

    public int? ReadNullableInt32() {
        if (_index + 1 > _size) {
            return null;
        }
        if (ReadBoolean()) {
            if (_index + 4 > _size) {
                return null;
            }
            return (((((_data[_index++] << 24) | (_data[_index++] << 16)) | (_data[_index++] << 8)) | _data[_index++]));
        }
        return null;
    }

    public short? ReadNullableInt16() {
        if (_index + 1 > _size) {
            return null;
        }
        if (ReadBoolean()) {
            if (_index + 2 > _size) {
                return 0;
            }
            return (short)((_data[_index++] << 8) | _data[_index++]);
        }
        return null;
    }
    /// <summary>
    /// read Int16
    /// </summary>
    public short ReadInt16() {
        if (_index + 2 > _size) {
            return 0;
        }
        // The cast keeps the low 16 bits, so FF FE reads as -2.
        return (short)((_data[_index++] << 8) | _data[_index++]);
    }
    /// <summary>
    /// read byte
    /// </summary>
    public byte ReadByte() {
        if (_index + 1 > _size) {
            return 0;
        }
        return _data[_index++];
    }

    /// <summary>
    /// Takes every byte from the cursor up to _size and moves the cursor to the end. With nothing
    /// left it returns an empty array.
    /// </summary>
    public byte[] ReadBytes() {
        if (_index > _size) {
            return null;
        }
        int length = _size - _index;
        var bytes = new byte[length];
        System.Buffer.BlockCopy(_data, _index, bytes, 0, length);
        _index = _size;
        return bytes;
    }

    /// <summary>
    /// Returns null without moving the cursor if fewer than length bytes remain.
    /// </summary>
    public byte[] ReadBytes(int length) {
        if (_index + length > _size) {
            return null;
        }
        var bytes = new byte[length];
        System.Buffer.BlockCopy(_data, _index, bytes, 0, length);
        _index += length;
        return bytes;
    }

    /// <summary>
    /// read UInt64
    /// </summary>
    public UInt64 ReadUInt64() {
        if (_index + 8 > _size) {
            return 0;
        }
        UInt64 hi = ReadUInt32();
        UInt64 lo = ReadUInt32();
        return (hi << 32) | lo;
    }
    /// <summary>
    /// read UInt32
    /// </summary>
    public UInt32 ReadUInt32() {
        if (_index + 4 > _size) {
            return 0;
        }
        return (UInt32)(((((_data[_index++] << 24) | (_data[_index++] << 16)) | (_data[_index++] << 8)) | _data[_index++]));
    }

    public uint? ReadNullableUInt32() {
        if (_index + 1 > _size) {
            return null;
        }
        if (ReadBoolean()) {
            if (_index + 4 > _size) {
                return null;
            }
            return (UInt32)(((((_data[_index++] << 24) | (_data[_index++] << 16)) | (_data[_index++] << 8)) | _data[_index++]));
        }
        return null;
    }
    /// <summary>
    /// read UInt16
    /// </summary>
    public UInt16 ReadUInt16() {
        if (_index + 2 > _size) {
            return 0;
        }
        return (UInt16)((_data[_index++] << 8) | _data[_index++]);
    }
    /// <summary>
    /// read sbyte
    /// </summary>
    public sbyte ReadSByte() {
        if (_index + 1 > _size) {
            return 0;
        }
        return (sbyte)(_data[_index++]);
    }

    /// <summary>
    /// read boolean
    /// </summary>
    public bool ReadBoolean() {
        // Any nonzero byte counts as true.
        if (_index + 1 > _size) {
            return false;
        }
        return !(_data[_index++] == 0);
    }

    /// <summary>
    /// read Guid
    /// </summary>
    public Guid ReadGuid() {
        // A zero flag byte means Guid.Empty and nothing more is read. Otherwise 16 bytes follow
        // for the Guid(byte[]) constructor.
        bool success = ReadBoolean();
        if (success) {
            if (_index + 16 > _size) {
                return Guid.Empty;
            }
            var bytes = ReadBytes(16);
            return new Guid(bytes);
        }
        return Guid.Empty;
    }
    /// <summary>
    /// Rejects control characters below 32 and the two highest UTF-16 code units, 0xFFFE and
    /// 0xFFFF.
    /// </summary>
    public bool IsSafeChar(int c) {
        return (c >= 32) && (c < 65534);
    }
    /// <summary>
    /// Reads a fixed-width field: the text ends at the first zero byte or the field's end, but the
    /// cursor always moves by fixedLength. For fixedLength 8 and bytes "AB\0xxxxx", it returns "AB"
    /// and the cursor advances 8. Past the end of the buffer, it still advances.
    /// </summary>
    public string ReadStringSafe(int fixedLength) {
        if (_index >= _size) {
            _index += fixedLength;
            return string.Empty;
        }
        // The field is clipped to _size, so a field that runs past the buffer reads only what
        // exists.
        int end = _index + fixedLength;
        if (end > _size) {
            end = _size;
        }
        int length = 0;
        int i = _index;
        int beginIndex = _index;
        // The first pass only counts bytes before the terminator, to size the array that the
        // second pass fills.
        while (i < end && _data[i++] != 0) {
            length++;
        }
        i = 0;
        var bytes = new byte[length];
        int b = 0;
        while (_index < end && (b = _data[_index++]) != 0) {
            bytes[i++] = (byte)b;
        }
        string r = SimpleSerializerUtility.UTF8.GetString(bytes, 0, bytes.Length);
        bool safe = true;
        for (int j = 0; safe && j < r.Length; safe = IsSafeChar(r[j]), j++)
            ;

        // Set from the field's start, so where the terminator was found does not matter.
        _index = beginIndex + fixedLength;
        if (safe) {
            return r;
        }

        // Only rebuilt when an unsafe character was found; rejected characters are dropped, not
        // replaced.
        var sb = new StringBuilder(r.Length);
        for (int j = 0; j < r.Length; j++) {
            if (IsSafeChar(r[j])) {
                sb.Append(r[j]);
            }
        }
        return sb.ToString();
    }
    /// <summary>
    /// Like ReadString, but characters rejected by IsSafeChar are removed from the result.
    /// </summary>
    public string ReadStringSafe() {
        if (_index >= _size) {
            return string.Empty;
        }
        int length = 0;
        int i = _index;
        while (i < _size && _data[i++] != 0) {
            length++;
        }
        i = 0;
        var bytes = new byte[length];
        int b = 0;
        while (_index < _size && (b = _data[_index++]) != 0) {
            bytes[i++] = (byte)b;
        }
        string r = SimpleSerializerUtility.UTF8.GetString(bytes, 0, bytes.Length);
        bool safe = true;
        for (int j = 0; safe && j < r.Length; safe = IsSafeChar(r[j]), j++)
            ;
        if (safe) {
            return r;
        }
        var sb = new StringBuilder(r.Length);
        for (int j = 0; j < r.Length; j++) {
            if (IsSafeChar(r[j])) {
                sb.Append(r[j]);
            }
        }
        return sb.ToString();
    }
    /// <summary>
    /// read string
    /// </summary>
    public string ReadString() {
        // Reads up to the next zero byte and consumes it, or reads to _size if none comes. With
        // the cursor at or past _size, it returns an empty string.
        if (_index >= _size) {
            return string.Empty;
        }
        int length = 0;
        int i = _index;
        while (i < _size && _data[i++] != 0) {
            length++;
        }
        i = 0;
        var bytes = new byte[length];
        int b = 0;
        while (_index <_size && (b = _data[_index++]) != 0) {
            bytes[i++] = (byte)b;
        }
        return SimpleSerializerUtility.UTF8.GetString(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// Any exception thrown by OnBinaryReading yields default(T), which is null for classes, and
    /// the cursor stays where reading stopped.
    /// </summary>
    public T Read<T>() where T : IBinaryReadable, new() {
        var obj = new T();
        try {
            obj.OnBinaryReading(this);
        } catch {
            return default(T);
        }
        return obj;
    }
    /// <summary>
    /// Fills an existing object instead of creating one, and returns it or, on an exception,
    /// default(T).
    /// </summary>
    public T Read<T>(T source) where T : IBinaryReadable {
        try {
            source.OnBinaryReading(this);
        } catch {
            return default(T);
        }
        return source;
    }

    public T Deserialize<T>() {
        if (_index + 1 > _size) {
            return default(T);
        }
        return (T)Deserialize(typeof(T));
    }

    /// <summary>
    /// Value types and strings are read directly. Everything else goes through reflection in
    /// ReadValue, which calls back here for each element or property.
    /// </summary>
    public object Deserialize(Type type) {
        if (_index + 1 > _size) {
            return null;
        }
        if (type.IsValueType || type == typeof(string)) {
            return ReadValueTypeData(type);
        }
        return ReadValue(type);
    }

    private object ReadValueTypeData(Type type) {
        object obj = null;
        try {
            if (_index + 1 <= _size) {
                if (type == typeof(int)) {
                    obj = ReadInt32();
                } else if (type == typeof(uint)) {
                    obj = ReadUInt32();
                } else if (type == typeof(long)) {
                    obj = ReadInt64();
                } else if (type == typeof(ulong)) {
                    obj = ReadUInt64();
                } else if (type == typeof(short)) {
                    obj = ReadInt16();
                } else if (type == typeof(ushort)) {
                    obj = ReadUInt16();
                } else if (type == typeof(float)) {
                    obj = ReadFloat();
                } else if (type == typeof(double)) {
                    obj = ReadDouble();
                } else if (type == typeof(byte)) {
                    obj = ReadByte();
                } else if (obj is byte[]) {
                    int count = ReadInt32();
                    obj = ReadBytes(count);
                } else if (type == typeof(char)) {
                    int count = ReadInt32();
                    obj = BitConverter.ToChar(ReadBytes(count), 0);
                } else if (type == typeof(bool)) {
                    obj = ReadBoolean();
                } else if (type == typeof(string)) {
                    obj = ReadString();
                } else if (type.IsEnum) {
                    Type enumType = Enum.GetUnderlyingType(type);
                    obj = ReadValueTypeData(enumType);
                } else if (type == typeof(DateTime)) {
                    obj = ReadDateTime();
                } else if (type == typeof(TimeSpan)) {
                    obj = ReadTimeSpan();
                }
            }
        } catch (Exception) {
            obj = null;
        }
        return obj;
    }
    private object ReadValue(Type type) {
        object obj = null;
        try {
            if (!type.IsValueType && type != typeof(string) && !type.IsArray) {
                // This needs a public parameterless constructor; otherwise the exception is caught
                // and null is returned. An array is created below, once its length is read.
                obj = Activator.CreateInstance(type);
            }
            if (_index + 1 <= _size) {
                // Strings implement IEnumerable too, but they never get here, since Deserialize
                // sends them to ReadValueTypeData.
                var ie = type.GetInterface("IEnumerable", true);
                if (ie != null) {
                    // Each collection starts with an Int32 element count. A count of zero or less
                    // reads no elements, which leaves an array null and a list empty.
                    int length = ReadInt32();
                    if (length > 0) {
                        if (type.IsArray) {
                            Type elementType = type.GetElementType();
                            obj = Array.CreateInstance(elementType, length);
                            // The element is set through reflection with (value, index) arguments,
                            // and each element is read with Deserialize on the element type.
                            var set = type.GetMethod("SetValue", new Type[] { elementType, typeof(int) });
                            for (int i = 0; i < length; i++) {
                                set.Invoke(obj, new object[] { Deserialize(elementType), i });
                            }
                        } else {
                            // A collection that is neither an array nor an IList consumes its
                            // count but no elements. For lists, the element type is the first
                            // generic argument.
                            var list = type.GetInterface("IList", true);
                            if (list != null) {
                                Type elementType = type.GetGenericArguments()[0];
                                var l = (IList)obj;
                                for (int i = 0; i < length; i++) {
                                    l.Add(Deserialize(elementType));
                                }
                            }
                        }
                    }
                } else {
                    // Properties are read in name order, so the data must list them in that same
                    // order. Each one has a flag byte first, and a zero flag skips it.
                    var ps = obj.GetType().GetProperties().OrderBy(p => p.Name);
                    foreach (var p in ps) {
                        if (ReadBoolean()) {
                            var d = Deserialize(p.PropertyType);
                            // The value is still read for a read-only property so the cursor stays
                            // in step, but it is thrown away.
                            if(p.CanWrite) {
                                p.SetValue(obj, d, null);
                            }
                        }
                    }
                }
            }
        } catch (Exception) {
            obj = null;
        }
        return obj;
    }
    public int Version { get; set; }
}
