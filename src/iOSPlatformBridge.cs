/*
 * Forwards platform calls to native functions linked into the iOS app, which
 * DllImport("__Internal") binds to. Dictionary arguments are turned into a JSON object string by
 * DictionaryToJson before they are passed across. Host lookup differs from the base class: a
 * literal address is passed to native code for conversion, while host names are resolved by DNS in
 * the same IPv6-first order.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class iOSPlatformBridge : PlatformBridgeBase
{
    [DllImport("__Internal")]
    extern static bool _IsWXAppInstalled();

    [DllImport("__Internal")]
    extern static void _WXSignIn(string state);

    [DllImport("__Internal")]
    extern static void _Share(string text, string title, string url, string mediaPath);

    [DllImport("__Internal")]
    extern static int _GetNetWorkType();
    
    [DllImport("__Internal")]
    extern static float _GetBatteryLevel();

    [DllImport("__Internal")]
    extern static void _OnPause(); 
    
    [DllImport("__Internal")]
    extern static void _OnResume();

	[DllImport ("__Internal")]
	extern static bool _CanUseMIC();

    [DllImport("__Internal")]
    extern static void _SendEvent(string eventId, string jsonData);

    [DllImport("__Internal")]
    extern static void _Pay(string payId, string jsonData);

    [DllImport("__Internal")]
    extern static void _RegisterUid(string uid);
    
     /// <summary>
     /// Native conversion of a host string, used by GetHostAddresses for literal addresses.
     /// </summary>
     [DllImport("__Internal")]
    extern static string getIPv6(string mHost);

    public iOSPlatformBridge()
    {

    }

    public override bool IsWXAppInstalled()
    {
        return _IsWXAppInstalled();
    }

    public override void WXSignIn()
    {
        // A new unguessable state for each sign-in, as on Android.
        _WXSignIn(Guid.NewGuid().ToString("N"));
    }

    public override void Share(string text, string title, string url, string mediaPath)
    {
        _Share(text, title, url, mediaPath);
    }

    public override int GetNetWorkType()
    {
        return _GetNetWorkType();
    }
    
    public override float GetBatteryLevel ()
    {
        return _GetBatteryLevel ();
    }

    public override void OnPause()
    {
        _OnPause();
    }

    public override void OnResume()
    {
        _OnResume();
    }

    public override bool CanUseMIC()
    {
        return _CanUseMIC();
    }

    /// <summary>
    /// The attributes reach native code as one JSON string.
    /// </summary>
    public override void SendEvent(string eventId, Dictionary<string,string> attributes)
    {
        _SendEvent(eventId, DictionaryToJson(attributes));
    }

    public override void Pay(string payId, Dictionary<string, string> datas)
    {
        _Pay(payId, DictionaryToJson(datas));
    }

    /// <summary>
    /// Writes each pair as "key":"value" followed by a comma, inserting keys and values as they
    /// are. For example, a → 1 and b → 2 gives {"a":"1","b":"2"}.
    /// </summary>
    public static string DictionaryToJson(Dictionary<string, string> dict)
    {
        var entries = new System.Text.StringBuilder("{");
        foreach (var item in dict)
        {

            entries.AppendFormat("\"{0}\":\"{1}\",", item.Key, item.Value);
        }
        // Drops the last comma, if any, before the closing brace; an empty dictionary gives "{}".
        if (dict.Count > 0)
        {
            entries.Length--;
        }
        entries.Append('}');
        return entries.ToString();
    }

    public override void RegisterUid (string uid)
    {
        _RegisterUid (uid);
    }

    /// <summary>
    /// Public static wrapper, so other code can call the native conversion directly.
    /// </summary>
    public static string GetIPv6 (string mHost)
    {
        return getIPv6 (mHost);
    }

    public override IPAddress GetHostAddresses (string host)
    {
        IPAddress nodeIP = null;
        if (IPAddress.TryParse (host, out nodeIP)) {
            // A literal address, IPv4 or IPv6, is handed to native code and the answer is parsed,
            // so the returned address can differ from the input. IPAddress.Parse throws if the
            // answer isn't an address.
            var ipv6 = GetIPv6 (host);
            return IPAddress.Parse (ipv6);
        } else {
            // Names are resolved as in PlatformBridgeBase: the first IPv6 address, otherwise the
            // first IPv4 one, otherwise null.
            IPAddress[] ips = Dns.GetHostEntry (host).AddressList;
            foreach (var item in ips) {
                Debug.LogWarning (item.AddressFamily.ToString () + ":" + BitConverter.ToString (item.GetAddressBytes ()));
                if (item.AddressFamily == AddressFamily.InterNetworkV6) {
                    return item;
                }
            }
            foreach (var item in ips) {
                if (item.AddressFamily == AddressFamily.InterNetwork) {
                    return item;
                }
            }

        }
        return null;
    }
}
