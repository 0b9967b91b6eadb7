/*
 * Builder for a one-way message: Add calls fill its JSON parameters and the setters change its
 * send conditions, each returning the same instance for chaining. By default it waits for a
 * connection but not for sign-in. Unlike a request, it has no reply, history entry or time-out.
 */
using System.Collections.Generic;


/// <summary>
/// 网络通知
/// </summary>
internal class NetworkNotify
{
    internal NetworkNotify(string route)
    {
        this.Route = route;
        this.Parameters = new JsonObject();
        this.NeedConnected = true;
        this.NeedSignIn = false;
    }

    public string Route { get; private set; }

    public bool NeedConnected { get; private set; }

    public bool NeedSignIn { get; private set; }

    public JsonObject Parameters { get; private set; }

    public NetworkNotify Add(string key, object value)
    {
        this.Parameters.Add(key, value);
        return this;
    }

    public NetworkNotify Add(KeyValuePair<string, object> item)
    {
        this.Parameters.Add(item);
        return this;
    }

    public NetworkNotify SetNeedConnected(bool need)
    {
        this.NeedConnected = need;
        return this;
    }

    public NetworkNotify SetNeedSignIn(bool need)
    {
        this.NeedSignIn = need;
        return this;
    }
}
