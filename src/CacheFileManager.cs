/*
 * Saves objects that implement ICacheFileData as binary files under RootPath, named by the
 * uppercase hex MD5 of their id, and caches downloaded files (images, text) under the MD5 hex of
 * their URL. Load reads a file, checks its header string and version, and restores attributed
 * properties in name order. It reads them either directly or through a custom serializer from a
 * table that the static constructor builds by reflection. When the file is missing or does not
 * match, Load falls back to LoadFromRemote, which fills the instance from a server response, saves
 * it and calls back. Save writes the same header, version and name-ordered properties, so the two
 * must agree on layout. The image helpers combine a coroutine download, a disk file and an
 * in-memory texture dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

internal static class CacheFileManager
{
    /// <summary>
    /// Holds one shared instance for each serializer type named by a CacheFilePropertyAttribute;
    /// Load and Save look it up by that attribute's CustomCacheFileData type.
    /// </summary>
    private static Dictionary<Type, CacheFileSerializerBase> _customCacheFileSerializers = new Dictionary<Type, CacheFileSerializerBase>();

    /// <summary>
    /// Base directory for every cache file; it is read on each call, so changing it affects only
    /// later reads and writes.
    /// </summary>
    public static string RootPath = Application.persistentDataPath;

    /// <summary>
    /// Scans the executing assembly for types implementing ICacheFileData and, for every property
    /// whose CacheFilePropertyAttribute names a custom serializer type, creates that serializer;
    /// the ContainsKey check means a type named by several properties gets only one instance.
    /// </summary>
    static CacheFileManager()
    {
        var assembly = Assembly.GetExecutingAssembly();
        var types = assembly.GetTypes().Where(p => p.GetInterfaces().Any(pp => pp == typeof(ICacheFileData)));
        foreach (var t in types)
        {
            var properties = t.GetProperties();
            foreach (var p in properties)
            {
                var attr = p.GetCustomAttributes(typeof(CacheFilePropertyAttribute), true).FirstOrDefault() as CacheFilePropertyAttribute;
                if (attr != null && attr.CustomCacheFileData != null)
                {
                    if (!_customCacheFileSerializers.ContainsKey(attr.CustomCacheFileData))
                    {
                        var serializer = Activator.CreateInstance(attr.CustomCacheFileData) as CacheFileSerializerBase;
                        DebugOutput.LogError("Add:  key = " + attr.CustomCacheFileData + "   value = " + serializer.GetType());
                        // The key is the created object's runtime type, which is the attribute's
                        // type itself, so it matches the lookups by CustomCacheFileData in Load
                        // and Save.
                        _customCacheFileSerializers.Add(serializer.GetType(), serializer);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks up the base-class chain, not checking t itself, and returns the first base type that
    /// is generic, or null when the chain ends without one; e.g. for A : B and B : Foo&lt;int&gt;,
    /// GetBaseType(A) returns Foo&lt;int&gt;.
    /// </summary>
    public static Type GetBaseType(Type t)
    {
        if (t.BaseType != null)
        {
            if (t.BaseType.IsGenericType)
            {
                return t.BaseType;
            }
            else
            {
                return GetBaseType(t.BaseType);
            }
        }
        return null;
    }

    /// <summary>
    /// Reports whether the cache file for this id exists, using the same path rule as Load and
    /// Save; a type without CacheFileAttribute always gives false.
    /// </summary>
    public static bool CheckData<T>(string id, int version)
        where T : ICacheFileData
    {
        var type = typeof(T);
        var attr = type.GetCustomAttributes(typeof(CacheFileAttribute), true).FirstOrDefault() as CacheFileAttribute;
        if (attr != null)
        {
            var md5 = MD5Core.GetHash(id, Encoding.UTF8);
            // BitConverter prints bytes as dash-separated uppercase hex, so removing the dashes
            // gives a 32-character name; e.g. bytes 0A and 1B become "0A1B".
            var str = BitConverter.ToString(md5).Replace("-", string.Empty);
            var path = RootPath + "/" + (string.IsNullOrEmpty(attr.Path) ? type.Name : attr.Path) + "/" + str;
            if (File.Exists(path))
            {
                return true;
            }

        }

        return false;
    }

    /// <summary>
    /// Builds a new T with its Id set and delivers it through callback, either from disk or through
    /// LoadFromRemote; the callback may run before Load returns or later, depending on custom
    /// serializers and the network. If T has no CacheFileAttribute, nothing happens and callback
    /// never runs.
    /// </summary>
    public static void Load<T>(string id, int version, Action<T> callback)
        where T : ICacheFileData
    {
        var type = typeof(T);
        var attr = type.GetCustomAttributes(typeof(CacheFileAttribute), true).FirstOrDefault() as CacheFileAttribute;
        if (attr != null)
        {
            var md5 = MD5Core.GetHash(id, Encoding.UTF8);
            var str = BitConverter.ToString(md5).Replace("-", string.Empty);
            var instance = Activator.CreateInstance<T>();
            instance.Id = id;
            var path = RootPath + "/" + (string.IsNullOrEmpty(attr.Path) ? type.Name : attr.Path) + "/" + str;
            DebugOutput.LogError("LoadPath:" + path);
            if (File.Exists(path))
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    var bytes = new byte[fs.Length];
                    // Reads the whole file into memory first; the reader then parses this buffer.
                    fs.Read(bytes, 0, bytes.Length);

                    var sbr = new SimpleBinaryReader(bytes);
                    // The file starts with the header string and an Int32 version, the same two
                    // values Save writes first; the version is also kept on the reader.
                    var key = sbr.ReadString();
                    sbr.Version = sbr.ReadInt32();
                    // Only a file with the expected header and a version equal to the caller's is
                    // parsed; any other file is ignored and the data is fetched from the server
                    // instead.
                    if (key == "FenbeVel")
                    {
                        if (sbr.Version == version)
                        {
                            // Values are stored without names, so reading in the same name order
                            // as Save is what lines them up; adding, removing or renaming an
                            // attributed property changes the layout and needs a different version
                            // number to keep old files from being misread.
                            var ps = type.GetProperties().OrderBy(p => (p.Name));
                            // The counter is sized by all public properties, not just attributed
                            // ones, so each property below must decrement it exactly once, whether
                            // it is read directly, read through a serializer callback, or skipped.
                            var counter = new GameCounter(ps.Count(), () => { callback(instance); });
                            foreach (var p in ps)
                            {
                                var prop = p.GetCustomAttributes(typeof(CacheFilePropertyAttribute), true).FirstOrDefault() as CacheFilePropertyAttribute;
                                if (prop != null)
                                {
                                    if (prop.CustomCacheFileData == null)
                                    {
                                        // A plain attributed property is read synchronously, by
                                        // its declared type, from the reader's current position.
                                        p.SetValue(instance, sbr.Deserialize(p.PropertyType), null);
                                        counter.Decrement();
                                    }
                                    else
                                    {
                                        // Copies the loop variable so that each lambda keeps its
                                        // own property; before C# 5, a foreach variable was shared
                                        // across iterations.
                                        var property = p;
                                        // The custom serializer reads from the same reader, so it
                                        // must consume its bytes before returning, because the
                                        // next property reads from wherever it leaves the
                                        // position.
                                        _customCacheFileSerializers[prop.CustomCacheFileData].Read(sbr, (data) =>
                                        {
                                            property.SetValue(instance, data, null);
                                            counter.Decrement();
                                        });
                                    }
                                }
                                else
                                {
                                    // An unattributed property takes no bytes but still counts
                                    // down, because the counter was sized for all properties.
                                    counter.Decrement();
                                }
                            }
                        }
                        else
                        {
                            // Version mismatch: fetch fresh data, which LoadFromRemote also saves,
                            // replacing the stale file.
                            LoadFromRemote(instance, callback);
                        }

                    }
                    else
                    {
                        LoadFromRemote(instance, callback);
                    }
                }
            }
            else
            {
                LoadFromRemote(instance, callback);
            }
        }
    }

    /// <summary>
    /// Writes the instance to RootPath/&lt;Path or type name&gt;/&lt;MD5 hex of Id&gt;, first
    /// copying any existing file to a .Bak sibling. The layout is the header string,
    /// instance.Version, then each attributed property in name order: plain ones through Serialize
    /// and custom ones through their registered serializer. Any exception inside the try is only
    /// logged, so callers get no failure signal.
    /// </summary>
    public static void Save<T>(T instance)
        where T : ICacheFileData
    {
        var type = typeof(T);
        var attr = type.GetCustomAttributes(typeof(CacheFileAttribute), true).FirstOrDefault() as CacheFileAttribute;
        if (attr != null)
        {
            var md5 = MD5Core.GetHash(instance.Id, Encoding.UTF8);
            var str = BitConverter.ToString(md5).Replace("-", string.Empty);
            var rootPath = RootPath + "/" + (string.IsNullOrEmpty(attr.Path) ? type.Name : attr.Path);
            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }
            var fileName = rootPath + "/" + str;
            DebugOutput.LogError("SaveFilePath:" + fileName);
            var bakFile = fileName + ".Bak";
            try
            {
                if (File.Exists(fileName))
                {
                    // Keeps the previous contents beside the new file, overwriting any earlier
                    // .Bak.
                    File.Copy(fileName, bakFile, true);
                }
 
                // The whole file is built in memory first, so an exception during serialization is
                // caught before the existing file is opened and truncated.
                var sbw = new SimpleBinaryWriter();
                sbw.Write("FenbeVel");
                // This is the number Load later compares against its version argument.
                sbw.Write(instance.Version);
                var ps = type.GetProperties().OrderBy(p => (p.Name));
                foreach (var p in ps)
                {
                    var prop = p.GetCustomAttributes(typeof(CacheFilePropertyAttribute), true).FirstOrDefault() as CacheFilePropertyAttribute;
                    
                    if (prop != null)
                    {
                        if (prop.CustomCacheFileData == null)
                        {
                            sbw.Serialize(p.GetValue(instance, null));
                        }
                        else
                        {
                            var v = p.GetValue(instance, null);
                            _customCacheFileSerializers[prop.CustomCacheFileData].Write(sbw, v);
                        }
                    }
                }
                // FileMode.Create truncates an existing file, so the new bytes fully replace the
                // old ones.
                using (var fs = new FileStream(fileName, FileMode.Create))
                {
                    var bytes = sbw.ToArray();
                    fs.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex)
            {
                Debug.Log("写入失败：" + ex.Message);
            }
		}
    }

    /// <summary>
    /// Requests "hall.resourceHandler.get" plus the instance's RemoteType, passing its id; for each
    /// object in the response's results array it calls FillData, and when that completes it saves
    /// the instance and passes it to callback. If the response is not OK or has no results,
    /// callback is never called.
    /// </summary>
    public static void LoadFromRemote<T>(T instance, Action<T> callback)
        where T : ICacheFileData
    {
        DebugOutput.LogError("LoadFromRemote");
        GameManager.Network.Request("hall.resourceHandler.get" + instance.RemoteType).Add("id", instance.Id).OnResponse((response, data) =>
            {
                if (data.IsOK())
                {
                    var results = data.GetArray("results");
                    if (results != null)
                    {
                        foreach (JsonObject result in results)
                        {
                            instance.FillData(result, () =>
                            {
                                Save(instance);
                                callback(instance);
                            });
                        }
                    }
                }
            });
    }

    /// <summary>
    /// Batch form: one request carries all ids as a JSON array, with the endpoint taken from the
    /// first instance's RemoteType, so the array must not be empty and the instances should share
    /// one RemoteType. Results are matched to instances by position; e.g. the second result fills
    /// instances[1].
    /// </summary>
    public static void LoadDatasFromRemote<T>(T[] instances, Action<T[]> callback)
    where T : ICacheFileData
    {
        GameManager.Network.Request("hall.resourceHandler.get" + instances[0].RemoteType).Add("id", instances.ToJsonArray(p => p.Id)).OnResponse((response, data) =>
        {
            if (data.IsOK())
            {
                var results = data.GetArray("results");
                if (results != null)
                {
                    var index = 0;
                    int count = 0;
                    foreach (JsonObject result in results)
                    {
                        FillDatas(instances[index], result, () =>
                        {
                            // count is shared by all completion lambdas and compared with
                            // instances.Length, so callback fires once that many fills have
                            // finished.
                            count++;
                            if (count == instances.Length)
                            {
                                callback(instances);
                            }
                        });
                        index++;
                    }
                }
            }
        });
    }

    /// <summary>
    /// Save runs before callback, so each file is on disk by the time the caller's count advances.
    /// </summary>
    private static void FillDatas<T>(T instance, JsonObject result, Action callback) where T : ICacheFileData
    {
        instance.FillData(result, () =>
        {
            Save(instance);
            callback();
        });
    }

    /// <summary>
    /// Starts the download as a coroutine on Loom.Current and returns at once; callback receives
    /// the WWW later.
    /// </summary>
    public static void LoadFile(string url, Action<WWW> callback)
    {
        Loom.Current.StartCoroutine(BeginLoadFile(url, callback));
    }

    private static System.Collections.IEnumerator BeginLoadFile(string url, Action<WWW> callback)
    {
        if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase) &&
            !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
        {
            url = GameManager.EnvironmentVariable.GetValue<string>("baseUrl") + url;
        }
        DebugOutput.LogError("finalUrl:" + url);
        var www = new WWW(url);
        var endTime = DateTime.Now + TimeSpan.FromSeconds(30);
        // Keeps yielding until the request is done or 30 s have passed; a download that times out
        // is handed back unfinished.
        while (!www.isDone && DateTime.Now < endTime)
        {
            yield return 1;
        }
        callback(www);
    }

    /// <summary>
    /// In-memory textures keyed by local file path; every entry is a Texture2D created in GetImage.
    /// </summary>
    private static Dictionary<string, Texture> _imageCache = new Dictionary<string, Texture>();
    /// <summary>
    /// Destroys every cached texture before emptying the dictionary, so textures returned earlier
    /// by GetImage become destroyed objects.
    /// </summary>
    public static void ClearCache()
    {
        foreach (var tex in _imageCache.Values)
        {
            UnityEngine.Object.Destroy(tex);
        }
        _imageCache.Clear();
    }

    /// <summary>
    /// Returns the texture for url from memory, otherwise from the file RootPath/&lt;MD5 hex of
    /// url&gt;, which is decoded and added to memory, otherwise null; it never downloads.
    /// Downloaded files sit directly in RootPath, unlike data files, which sit in a subfolder.
    /// </summary>
    public static Texture GetImage(string url)
    {
        var md5 = MD5Core.GetHash(url, Encoding.UTF8);
        var str = BitConverter.ToString(md5).Replace("-", string.Empty);
        var localUrl = RootPath + "/" + str;
       
        if (_imageCache.ContainsKey(localUrl))
        {
            return _imageCache[localUrl];
        }
        if (File.Exists(localUrl))
        {
            FileInfo file = new FileInfo(localUrl);
            using (FileStream fs = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
            {
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, System.Convert.ToInt32(fs.Length));
                // 4x4 is only a starting size; LoadImage resizes the texture to the decoded
                // image's dimensions.
                var tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
				
                tex.LoadImage(bytes);
                fs.Close();
                _imageCache.Add(localUrl, tex);
                return tex;
            }
        }
        return null;
    }

    /// <summary>
    /// Writes downloaded bytes to RootPath/&lt;MD5 hex of url&gt;, the path that GetImage, GetText
    /// and CheckImage read; an empty body writes nothing.
    /// </summary>
    public static void SaveFile(string url, WWW www)
    {
        if (www.bytes.Length == 0)
            return;
        var md5 = MD5Core.GetHash(url, Encoding.UTF8);
        var str = BitConverter.ToString(md5).Replace("-", string.Empty);
        var localUrl = RootPath + "/";
        if (!Directory.Exists(localUrl))
        {
            Directory.CreateDirectory(localUrl);
        }
		string file = localUrl + str;
        using (FileStream fs = new FileStream(file, FileMode.OpenOrCreate))
        {
            fs.Write(www.bytes, 0, www.bytes.Length);
            fs.Close();
        }
    }

    /// <summary>
    /// Returns the cached file for url decoded as UTF-8, or null when no file exists; like
    /// GetImage, it never downloads.
    /// </summary>
    public static string GetText(string url)
    {
        var md5 = MD5Core.GetHash(url, Encoding.UTF8);
        var str = BitConverter.ToString(md5).Replace("-", string.Empty);
        var localUrl = RootPath + "/" + str;
        if (File.Exists(localUrl))
        {
            FileInfo file = new FileInfo(localUrl);
            using (FileStream fs = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
            {
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, System.Convert.ToInt32(fs.Length));
                return UTF8Encoding.UTF8.GetString(bytes);
            }
        }
        return null;
    }

    /// <summary>
    /// Only tests whether the file exists; it does not check that the bytes decode as an image.
    /// </summary>
    public static bool CheckImage(string url)
    {
        var md5 = MD5Core.GetHash(url, Encoding.UTF8);
        var str = BitConverter.ToString(md5).Replace("-", string.Empty);
        var localUrl = RootPath + "/" + str;
        if (File.Exists(localUrl))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Shows a cached image on Target at once; otherwise it downloads and saves the file, then
    /// loads it through GetImage so the texture also enters the memory cache. An empty download
    /// leaves Target unchanged.
    /// </summary>
    public static void SetImage(string url, UITexture Target)
    {
        var tex = GetImage(url);
        if (tex != null)
        {
            Target.mainTexture = tex;
        }
        else
        {
            CacheFileManager.LoadFile(url, www =>
            {
                if (www.bytes.Length > 0)
                {
                    SaveFile(url, www);
                    Target.mainTexture = GetImage(url);
                }
            });
        }
    }
    /// <summary>
    /// Same as the two-argument SetImage, but it calls callback after the texture is set; after an
    /// empty download, callback never runs.
    /// </summary>
    public static void SetImage(string url, UITexture Target, Action callback)
    {
        var tex = GetImage(url);
        if (tex != null)
        {
            Target.mainTexture = tex;
            callback();
        }
        else
        {
            CacheFileManager.LoadFile(url, www =>
            {
                if (www.bytes.Length > 0)
                {
                    SaveFile(url, www);
                    Target.mainTexture = GetImage(url);
                    callback();
                }
            });
        }
    }
    /// <summary>
    /// One line per room as Title@Id; ReadRoom splits at the last '@', so a Title may hold one.
    /// </summary>
    public static void SaveRoom(IEnumerable<RoomHistoryData> datas)
    {
        var rootPath = RootPath + "/";
        if (!Directory.Exists(rootPath))
        {
            Directory.CreateDirectory(rootPath);
        }     
        string fileName = rootPath + "RoomHistory";  //存议文件完整路径

        // Passing false for append overwrites the file, so datas must hold the whole history on
        // each call.
        using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8))
        {
            foreach (var d in datas)
            {
                sw.WriteLine(d.Title + "@" + d.Id);
            }
        }
    }

    /// <summary>
    /// Parses the file SaveRoom writes into Title and Id pairs; it creates RootPath when absent and
    /// returns an empty list when the file does not exist.
    /// </summary>
    public static List<RoomHistoryData> ReadRoom()
    {
        
        var rootPath = RootPath + "/";
        if (!Directory.Exists(rootPath))
        {
            Directory.CreateDirectory(rootPath);
        }  
        string fileName = rootPath + "RoomHistory";  //存议文件完整路径
        List<RoomHistoryData> datas = new List<RoomHistoryData>();
        if(!File.Exists(fileName))
        {
            return datas;
        }

        if (File.Exists(fileName))
        {
            using (StreamReader sr = new StreamReader(fileName, Encoding.UTF8))
            {
                String line;
                while ((line = sr.ReadLine()) != null)
                {
                    var history = new RoomHistoryData();
                    // The id follows the last '@'; a line without one is skipped.
                    var at = line.LastIndexOf('@');
                    if (at < 0)
                    {
                        continue;
                    }
                    history.Title = line.Substring(0, at);
                    // E.g. "a@b@42" gives Title "a@b" and Id "42".
                    history.Id = line.Substring(at + 1);
                    datas.Add(history);
                }
                sr.Close();
            }

        }
        return datas;
    }

}
