/*
 * Builds a byte buffer in memory for SimpleBinaryReader to read back. The typed Write overloads
 * emit strings, big-endian integers and booleans, and Serialize walks an object by reflection,
 * picking one of those encodings for each value's type and recursing into collections and
 * properties. All output goes into one MemoryStream, so ToArray returns everything written so far,
 * in call order.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;

/// <summary>
/// The writing half of SimpleBinaryReader: what it writes, the reader reads back.
/// </summary>
public class SimpleBinaryWriter {
    /// <summary>
    /// Nothing here clears it, so one writer holds one growing message.
    /// </summary>
    private MemoryStream _stream = new MemoryStream();

    public SimpleBinaryWriter() {
    }

    public byte[] ToArray() {
        return _stream.ToArray();
    }

    // UTF-8 bytes and a 0 terminator.
    public void Write(string value) {
        var bytes = SimpleSerializerUtility.UTF8.GetBytes(value ?? string.Empty);
        _stream.Write(bytes, 0, bytes.Length);
        _stream.WriteByte(0);
    }

    // Big-endian, as the reader reads it.
    public void Write(int value) {
        // The cast keeps the bits, so -1 is written as FF FF FF FF and 258 as 00 00 01 02.
        Write((uint)value);
    }

    public void Write(uint value) {
        _stream.WriteByte((byte)(value >> 24));
        _stream.WriteByte((byte)(value >> 16));
        _stream.WriteByte((byte)(value >> 8));
        _stream.WriteByte((byte)value);
    }

    // The high 32 bits first.
    public void Write(long value) {
        // For example 0x100000002 gives 00 00 00 01, then 00 00 00 02.
        Write((uint)((ulong)value >> 32));
        Write((uint)value);
    }

    public void Write(bool value) {
        _stream.WriteByte((byte)(value ? 1 : 0));
    }

    private void WriteBytes(byte[] bytes) {
        _stream.Write(bytes, 0, bytes.Length);
    }

    // Value types as SimpleBinaryReader.ReadValueTypeData reads them; a collection as its Int32
    // count and then its elements; another object as its public properties in name order, each
    // after a presence byte.
    public void Serialize(object value) {
        if (value == null) {
            return;
        }
        var type = value.GetType();
        if (type.IsEnum) {
            // An enum takes its underlying type's encoding, so an int-based enum is four bytes and
            // a byte-based one is one byte.
            Serialize(Convert.ChangeType(value, Enum.GetUnderlyingType(type)));
        } else if (value is string) {
            Write((string)value);
        } else if (value is int) {
            Write((int)value);
        } else if (value is uint) {
            Write((uint)value);
        } else if (value is long) {
            Write((long)value);
        } else if (value is ulong) {
            Write((long)(ulong)value);
        } else if (value is short || value is ushort) {
            // Only the low 16 bits are kept, high byte first, so a short -2 becomes FF FE.
            var v = Convert.ToInt32(value);
            _stream.WriteByte((byte)(v >> 8));
            _stream.WriteByte((byte)v);
        } else if (value is byte) {
            _stream.WriteByte((byte)value);
        } else if (value is float) {
            // BitConverter uses the machine's byte order, not the big-endian order of the
            // integers.
            WriteBytes(BitConverter.GetBytes((float)value));
        } else if (value is double) {
            WriteBytes(BitConverter.GetBytes((double)value));
        } else if (value is bool) {
            Write((bool)value);
        } else if (value is DateTime) {
            Write(((DateTime)value).Ticks);
        } else if (value is TimeSpan) {
            Write(((TimeSpan)value).Ticks);
        } else if (value is IEnumerable) {
            var items = ((IEnumerable)value).Cast<object>().ToList();
            Write(items.Count);
            foreach (var item in items) {
                Serialize(item);
            }
        } else {
            // Sorting by name fixes the layout whatever order reflection returns, and a null
            // property writes only its 0 presence byte.
            foreach (var p in type.GetProperties().OrderBy(p => p.Name)) {
                var v = p.GetValue(value, null);
                Write(v != null);
                Serialize(v);
            }
        }
    }
}
