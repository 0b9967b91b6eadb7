/*
 * Defines every platform call with a default: nothing is sent, WiFi is reported, the channel is
 * DEV, the battery is full and the microphone can be used. Platform subclasses override the calls
 * they can reach natively.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class PlatformBridgeBase
{

    public PlatformBridgeBase()
    {

    }

    /// <summary>
    /// A literal address is returned as parsed. A host name is resolved by DNS, which returns the
    /// first IPv6 address, otherwise the first IPv4 one, otherwise null. Dns.GetHostEntry throws
    /// when the name can't be resolved.
    /// </summary>
    public virtual IPAddress GetHostAddresses(string host)
    {
        IPAddress nodeIP = null;
        if (IPAddress.TryParse(host, out nodeIP))
        {
            return nodeIP;
        } else {
            IPAddress[] ips = Dns.GetHostEntry(host).AddressList;
            foreach (var item in ips)
            {
                // Logs each address it checks until an IPv6 one is found.
                Debug.LogWarning(item.AddressFamily.ToString()+":"+BitConverter.ToString(item.GetAddressBytes()));
                if (item.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    return item;
                }
            }
            foreach (var item in ips)
            {
                if(item.AddressFamily == AddressFamily.InterNetwork)
                {
                    return item;
                }
            }
          
        }
        return null;
    }

    public virtual bool IsWXAppInstalled()
    {
        return false;
    }

    public virtual void WXSignIn()
    {
    }

    public virtual void Share(string text, string title, string url, string mediaPath)
    {
    }

    public virtual void OnPause()
    {
    }

    public virtual void OnResume()
    {
    }

    public virtual int GetNetWorkType()
    {
        return NetWorkType.WiFi;
    }
    
    public virtual float GetBatteryLevel ()
    {
        return 1f;
    }

    /// <summary>
    /// Any positive state counts as signed in, and 0 or less counts as signed out.
    /// </summary>
    public virtual void SetGameState(int state)
    {
        GameManager.IsSignIn = state > 0;
    }

    public virtual bool CanUseMIC()
    {
        return true;
    }

    public virtual void SendEvent(string eventId, Dictionary<string, string> attributes)
    {

    }

    /// <summary>
    /// Adds the value under the __ct__ key and sends through the virtual overload, so a platform
    /// subclass receives it.
    /// </summary>
    public void SendEvent(string eventId, Dictionary<string, string> attributes , int value)
    {
        if (attributes == null)
        {
            attributes = new Dictionary<string, string>();
        }
        // If the caller's dictionary already has a __ct__ entry, it is overwritten and kept. An
        // entry added here is removed after sending, which leaves the caller's dictionary as it
        // was.
        if (attributes.ContainsKey("__ct__"))
        {
            attributes["__ct__"] = value.ToString();
            this.SendEvent(eventId, attributes);
        }
        else {
            attributes.Add("__ct__", value.ToString());
            this.SendEvent(eventId, attributes);
            attributes.Remove("__ct__");
        }
    }

    public virtual string GetChannel()
    {
        return "DEV";
    }

    public virtual void RegisterUid(string uid)
    {
    }

    public virtual void Pay(string payId, Dictionary<string, string> datas)
    {

    }
}
