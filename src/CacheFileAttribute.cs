/*
 * Class attribute carrying cache settings; caching is off and the version is one by default.
 */
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public class CacheFileAttribute : Attribute
{
	public bool IsCaching = false;
	public int Version = 1;
	public string Url;
	public string Path;
}
