extern alias server;

using System;
using System.Linq;
using System.Threading;
using Xunit;

/// <summary>
/// The server stand-in in this process, started once for all tests, and the steps the tests share.
/// </summary>
static class Game
{
    static server::GameServer.Server s_server;

    public static server::GameServer.Server Server
    {
        get
        {
            if (s_server == null)
            {
                s_server = new server::GameServer.Server();
                s_server.Out = null;
                s_server.Start();
            }
            return s_server;
        }
    }

    /// <summary>
    /// The messages the server got on that route, their bodies as JSON text.
    /// </summary>
    public static string[] Received(string route)
    {
        return Server.GetReceived().Where(m => m.Route == route).Select(m => m.Body).ToArray();
    }

    public static bool WaitReceived(string route, string part, double seconds = 10)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < end)
        {
            if (Received(route).Any(b => b.Contains(part)))
                return true;
            Thread.Sleep(50);
        }
        return false;
    }

    /// <summary>
    /// A new device, connected, with the login button shown.
    /// </summary>
    public static Client Started(params string[] prefs)
    {
        var unused = Server;
        var client = new Client(prefs);
        Assert.True(client.WaitFor("Login/LoginButton"), client.Output);
        return client;
    }

    /// <summary>
    /// A new device signed in as a guest, in the hall.
    /// </summary>
    public static Client InHall(params string[] prefs)
    {
        var client = Started(prefs);
        client.Run("click LoginButton");
        Assert.True(client.WaitFor("scene HallScene"), client.Output);
        return client;
    }
}
