/*
 * Property attribute giving a cache index that defaults to -1, a version, and an optional custom
 * serializer type.
 */
using System;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class CacheFilePropertyAttribute : Attribute
{
	public int Index = -1;
	public int Version = 1;

	/// <summary>
	/// 缓存文件数据。继承自<see cref="CacheFileSerializerBase"/>。
	/// </summary>
	public Type CustomCacheFileData;
}
