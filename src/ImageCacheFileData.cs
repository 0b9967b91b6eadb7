/*
 * Custom serializer for a string property that holds an image URL: it writes the URL, and on read
 * ensures the image is cached before returning the URL.
 */
using System;

internal class ImageCacheFileData : CacheFileSerializerBase<string>
{
    public ImageCacheFileData()
    {

    }

    protected override void ReadCore(SimpleBinaryReader sbr, Action<string> callback)
    {
        var url = sbr.ReadString();
        if (CacheFileManager.CheckImage(url))
        {
            // Loads the file into the in-memory texture cache; the returned texture is not kept.
            CacheFileManager.GetImage(url);
            callback(url);
        }
        else
        {
            CacheFileManager.LoadFile(url, www =>
            {
                CacheFileManager.SaveFile(url, www);
                callback(url);
            });
        }

    }
    protected override void WriteCore(SimpleBinaryWriter sbw, string value)
    {
        sbw.Write(value);
    }

}
