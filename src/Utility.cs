/*
 * Static helpers for NGUI widgets: coroutines that load textures from disk into a shared cache or
 * set sprite names in batches, lookup of the current view model and messaging to it, removal of a
 * transform's children, short money text, and a string hash used to find values in hash-keyed
 * JsonObject arrays. The two Start coroutines keep their state in static queues and flags, so the
 * first running call for each queue drains items added by later calls. A caller must drive each
 * coroutine, for example with StartCoroutine, for anything to happen. SetTexture2D only reads the
 * cache that StartSetTexture2D fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Utility
{
    /// <summary>
    /// Runs once before any member is used, so the cache, both queues, flags and counters start
    /// empty or zero.
    /// </summary>
    static Utility()
    {
        _texture2DCache = new Dictionary<string, Texture2D>();
        _setTexture2DWorkingQueue = new Queue<KeyValuePair<string, UITexture>>();
        _setTextureIsWorking = false;
        _counter = 0;

        _setSpriteWorkingQueue = new Queue<KeyValuePair<string, UISprite>>();
        _setSpriteIsWorking = false;
        _setSpriteCounter = 0;
    }
    static Dictionary<string, Texture2D> _texture2DCache;
    static Queue<KeyValuePair<string, UITexture>> _setTexture2DWorkingQueue ;
    static bool _setTextureIsWorking ;
    static int _counter;

    /// <summary>
    /// If another call is already draining the queue, this one ends after enqueuing and the running
    /// one handles its request. The worker tries the cache, then the file under
    /// streamingAssetsPath, then under persistentDataPath; an item with neither file, or whose load
    /// yields no texture, is dropped unassigned.
    /// </summary>
    public static IEnumerator StartSetTexture2D(string fileName, UITexture texture)
    {
        if (texture == null)
        {
            yield break;
        }
        _setTexture2DWorkingQueue.Enqueue(new KeyValuePair<string, UITexture>(fileName,texture));
        if (_setTextureIsWorking)
        {
            yield break;
        }
        _setTextureIsWorking = true;
        while (_setTexture2DWorkingQueue.Count > 0)
        {
            // The head is only peeked so it stays queued while loading; each path removes it once,
            // through a success branch's Dequeue or the one at the loop's end.
            var data = _setTexture2DWorkingQueue.Peek();
            yield return 1;
            if (_texture2DCache.ContainsKey(data.Key))
            {
                data.Value.mainTexture = _texture2DCache[data.Key];
            }
            else
            {
                var filePath = Application.streamingAssetsPath + "/" + data.Key;
                if (File.Exists(filePath))
                {
                    var www = new WWW("file:///" + filePath);
                    _counter++;
                    Debug.Log("www:"+_counter);
                    while (!www.isDone)
                    {
                        yield return 1;
                    }
                    // Each read of www.texture makes a new texture, so it is read once; the request
                    // is then released.
                    var tex = www.texture;
                    www.Dispose();
                    if (tex != null)
                    {
                        // Add cannot collide: only this worker adds, and the key was absent when
                        // checked above.
                        _texture2DCache.Add(data.Key, tex);
                        data.Value.mainTexture = tex;
                        _setTexture2DWorkingQueue.Dequeue();
                        continue;
                    }
                }
                filePath = Application.persistentDataPath + "/" + data.Key;
                if (File.Exists(filePath))
                {
                    var www = new WWW("file:///" + filePath);
                    _counter++;
                    Debug.Log("www:" + _counter);
                    while (!www.isDone)
                    {
                        yield return 1;
                    }
                    // Each read of www.texture makes a new texture, so it is read once; the request
                    // is then released.
                    var tex = www.texture;
                    www.Dispose();
                    if (tex != null)
                    {
                        _texture2DCache.Add(data.Key, tex);
                        data.Value.mainTexture = tex;
                        _setTexture2DWorkingQueue.Dequeue();
                        continue;
                    }
                }
            }
            _setTexture2DWorkingQueue.Dequeue();
        }
        _setTextureIsWorking = false;
    }

    /// <summary>
    /// Cache only: leaves the texture unchanged when StartSetTexture2D has not loaded that file
    /// yet.
    /// </summary>
    public static void SetTexture2D(string fileName, UITexture texture)
    {
        if (_texture2DCache.ContainsKey(fileName))
        {
            texture.mainTexture = _texture2DCache[fileName];
        }
    }

    static Queue<KeyValuePair<string, UISprite>> _setSpriteWorkingQueue;
    static bool _setSpriteIsWorking;
    static int _setSpriteCounter;

    public static IEnumerator StartSetUISprite(string name, UISprite sprite)
    {
        if (sprite == null)
        {
            yield break;
        }
        _setSpriteWorkingQueue.Enqueue(new KeyValuePair<string, UISprite>(name, sprite));
        // Waiting a frame before checking the flag lets every call made in the same frame join the
        // queue before one of them drains it.
        yield return 1;
        if (_setSpriteIsWorking)
        {
            yield break;
        }
        _setSpriteIsWorking = true;
        while (_setSpriteWorkingQueue.Count > 0)
        {
            var data = _setSpriteWorkingQueue.Peek();
            data.Value.spriteName = data.Key;
            _setSpriteWorkingQueue.Dequeue();

            _setSpriteCounter++;
            // After every 257 assignments the counter resets and the loop pauses a frame; e.g. 600
            // queued sprites span three frames.
            if (_setSpriteCounter > 256)
            {
                _setSpriteCounter = 0;
                yield return 1;
            }
        }
        _setSpriteCounter = 0;
        _setSpriteIsWorking = false;
    }

    public static UIViewModelBase GetCurrentViewModel()
    {
        if (UIViewModelBase.Current != null)
        {
            return UIViewModelBase.Current;
        }
        var coreObj = GameObject.FindGameObjectWithTag("Core");
        if (coreObj != null)
        {
            return coreObj.GetComponent<UIViewModelBase>();
        }
        return null;
    }

    public static T GetCurrentViewModel<T>() where T : UIViewModelBase
    {
        // A Current that is not a T gives null; the Core-tagged object is tried only when Current
        // is null.
        if (UIViewModelBase.Current != null)
        {
            return UIViewModelBase.Current as T;
        }
        var coreObj = GameObject.FindGameObjectWithTag("Core");
        if (coreObj != null)
        {
            var uiViewModel = coreObj.GetComponent<UIViewModelBase>();
            return uiViewModel as T;
        }
        return null;
    }
    public static void CallViewModel(string methodName)
    {
        var viewModel = GetCurrentViewModel();
        if (viewModel != null)
        {
            // With DontRequireReceiver, a view model lacking the method is not an error.
            viewModel.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
    }
    
    public static void CallViewModel(string methodName, object value)
    {
        var viewModel = GetCurrentViewModel();
        if (viewModel != null)
        {
            viewModel.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static void ClearChildren(this Transform trans)
    {
        ClearChildren(trans, null);
    }

    public static void ClearChildren(this Transform trans, Func<Transform,bool> conditions)
    {
        int i = 0;
        // i advances only past kept children. A removed child is detached first, so childCount
        // drops at once and index i then holds the next child; Destroy alone waits until the frame
        // ends and the loop would keep seeing the same child.
        while (trans.childCount > i)
        {
            var item = trans.GetChild(i);
            if (conditions != null && !conditions(item))
            {
                i++;
                continue;
            }
            item.parent = null;
            UnityEngine.Object.Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Values at or beyond 100,000,000 in size are divided by 100,000,000, and those at or beyond
    /// 1,000,000 by 10,000, shown with two decimals and the unit suffix; e.g. 1,500,000 gives
    /// 150.00 and -250,000,000 gives -2.50. Smaller values print as plain integers.
    /// </summary>
    public static string ConvertToSafeNumber(long money)
    {
        if (money >= 100000000)
        {
            var moneyTemp = money / (float)100000000;
            return moneyTemp.ToString("F2") + "亿";
        }
        if (money >= 1000000)
        {
            var moneyTemp = money / (float)10000;
            return moneyTemp.ToString("F2") + "万";
        }
        if (money <= -100000000)
        {
            var moneyTemp = money / (float)100000000;
            return moneyTemp.ToString("F2") + "亿";
        }
        if (money <= -1000000)
        {
            var moneyTemp = money / (float)10000;
            return moneyTemp.ToString("F2") + "万";
        }
        return money.ToString();
    }

    public static uint GetStringHash(this string str)
    {
        // Walks characters from last to first, each step hash = hash * 33 XOR char, with int
        // overflow wrapping; e.g. "a" gives 5381 * 33 = 177573, XOR 97 = 177604, and an empty
        // string gives 5381. The return maps a negative int to the uint with the same bits.
        var hash = 5381;
        var s = str.ToCharArray();
        var i = s.Length;
        while (i > 0)
        {
            hash = ((hash << 5) + hash) ^ s[--i];
        }
        return (uint)(hash >= 0 ? hash : (hash & 0x7FFFFFFF) + 2147483648L);
    }

    public static string GetStringValue(this JsonObject jObj, string key)
    {
        var code = GetStringHash(key);
        // Finds the first strData entry whose hash, cut to uint, equals the key's hash and returns
        // its value; no array or no match gives string.Empty.
        var jArr = jObj.GetArray("strData");
        if (jArr != null)
        {
            var jVal = jArr.FirstOrDefault((p) => { return (uint)((JsonObject)p).Get<long>("hash") == code; }) as JsonObject;
            if (jVal != null)
            {
                return jVal.Get<string>("value");
            }
        }
        return string.Empty;
    }

    public static int GetIntValue(this JsonObject jObj, string key)
    {
        var code = GetStringHash(key);
        var jArr = jObj.GetArray("intData");
        if (jArr != null)
        {
            var jVal = jArr.FirstOrDefault((p) => { return (uint)((JsonObject)p).Get<long>("hash") == code; }) as JsonObject;
            if (jVal != null)
            {
                return jVal.Get<int>("value");
            }
        }
        // int.MinValue signals a missing array or key, as double.MinValue does below.
        return int.MinValue;
    }

    public static double GetDoubleValue(this JsonObject jObj, string key)
    {
        var code = GetStringHash(key);
        var jArr = jObj.GetArray("doubleData");
        if (jArr != null)
        {
            var jVal = jArr.FirstOrDefault((p) => { return (uint)((JsonObject)p).Get<long>("hash") == code; }) as JsonObject;
            if (jVal != null)
            {
                return jVal.Get<double>("value");
            }
        }
        return double.MinValue;
    }

    public static DateTime GetDummyDate()
    {
        return new DateTime(1000, 1, 1);
    }
}
