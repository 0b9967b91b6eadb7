/*
 * Forwards platform calls to a Java object that the current Unity activity exposes in its field
 * named Bridge, which is fetched once when this bridge is built. Each override calls the Java
 * method of the same name through JNI and passes its arguments on. String dictionaries are first
 * copied into a java.util.HashMap, which is disposed once the call returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidPlatformBridge : PlatformBridgeBase
{
    AndroidJavaObject _bridge;

    /// <summary>
    /// Needs a running Unity activity. The field is read only here, so a Bridge object replaced
    /// later on the Java side is not seen.
    /// </summary>
    public AndroidPlatformBridge()
    {
        var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var unityActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        _bridge = unityActivity.Get<AndroidJavaObject>("Bridge");
    }

    public override bool IsWXAppInstalled()
    {
        return _bridge.Call<bool>("IsWXAppInstalled");
    }

    public override void WXSignIn()
    {
        Debug.Log("WXSignIn");
        // A new unguessable state for each sign-in, so the native side can refuse a forged or
        // replayed answer.
        _bridge.Call("WXSignIn", Guid.NewGuid().ToString("N"));
    }

    public override void Share(string text, string title, string url, string mediaPath)
    {
        _bridge.Call("Share", text, title, url, mediaPath);
    }

    public override int GetNetWorkType()
    {
        return _bridge.Call<int>("GetNetWorkType");
    }

    public override void OnPause()
    {
        _bridge.Call("OnPause");
    }

    public override void OnResume()
    {
        _bridge.Call("OnResume");
    }

    public override void SetGameState(int state)
    {
        // The base call updates GameManager.IsSignIn before the state is passed to Java.
        base.SetGameState(state);
        _bridge.Call("SetGameState", state);
    }

    public override void SendEvent(string eventId, Dictionary<string, string> attributes)
    {
        // The map lives only for this call, and disposing it releases the C# wrapper's reference
        // to the Java object.
        using (var map = ToJavaHashMap(attributes))
        {
            _bridge.Call("SendEvent", eventId, map);
        }
    }

    /// <summary>
    /// Builds a new HashMap that holds a Java String for each key and each value. The caller owns
    /// the map and must dispose it.
    /// </summary>
    static AndroidJavaObject ToJavaHashMap(Dictionary<string, string> dic)
    {
        var map = new AndroidJavaObject("java.util.HashMap");

        // The put method ID is looked up once and reused for every entry, and the args array is
        // reused the same way.
        IntPtr method_Put = AndroidJNIHelper.GetMethodID(
                map.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");

        object[] args = new object[2];
        foreach (var kv in dic)
        {
            using (AndroidJavaObject k = new AndroidJavaObject("java.lang.String", kv.Key))
            {
                using (AndroidJavaObject v = new AndroidJavaObject("java.lang.String", kv.Value))
                {
                    args[0] = k;
                    args[1] = v;
                    AndroidJNI.CallObjectMethod(map.GetRawObject(), method_Put, AndroidJNIHelper.CreateJNIArgArray(args));
                }
            }
        }

        return map;
    }

    public override string GetChannel()
    {
        return _bridge.Call<string>("GetChannel");
    }

    public override void RegisterUid(string uid)
    {
        _bridge.Call("RegisterUid", uid);
    }

    public override void Pay(string payId, Dictionary<string, string> datas)
    {
        using (var map = ToJavaHashMap(datas))
        {
            _bridge.Call("Pay", payId, map);
        }
    }
}
