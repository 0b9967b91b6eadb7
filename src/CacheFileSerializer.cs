/*
 * Typed serializers derive from the generic base, which adapts the untyped Read and Write calls.
 * Write casts the incoming object to T, and Read hands ReadCore a callback that forwards each T
 * result to the caller's object callback.
 */
using System;

public class CacheFileSerializerAttribute : Attribute
{
	public Type TargetType;
}

public abstract class CacheFileSerializerBase<T> : CacheFileSerializerBase
{
	protected abstract void ReadCore(SimpleBinaryReader sbr, Action<T> callback);

	public sealed override void Read(SimpleBinaryReader sbr, Action<object> callback)
	{
		this.ReadCore(sbr, (result) => { callback(result); });
	}

	protected abstract void WriteCore(SimpleBinaryWriter sbw, T value);

	public sealed override void Write(SimpleBinaryWriter sbw, object value)
	{
		// A value that is not a T makes this cast throw.
		WriteCore(sbw, (T)value);
	}
}

public abstract class CacheFileSerializerBase
{
	public abstract void Read(SimpleBinaryReader sbr, Action<object> callback);

	public abstract void Write(SimpleBinaryWriter sbw, object value);
}
