extern alias server;

using System;
using System.Linq;
using System.Text.RegularExpressions;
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
    public static string[] Received(string route, int uid = 0)
    {
        return Server.GetReceived().Where(m => m.Route == route && (uid == 0 || m.Uid == uid)).Select(m => m.Body).ToArray();
    }

    public static bool WaitReceived(string route, string part, double seconds = 10, int uid = 0)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < end)
        {
            if (Received(route, uid).Any(b => b.Contains(part)))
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
        Assert.True(client.WaitFor("Hall/UID: \"UID:"), client.Output);
        client.Uid = int.Parse(Regex.Match(client.Output, "Hall/UID: \"UID:(\\d+)").Groups[1].Value);
        return client;
    }

    /// <summary>
    /// A new player who created a room and sits at its table.
    /// </summary>
    public static Client Owner()
    {
        var client = InHall();
        client.Run("click CreateRoom");
        client.Run("wait 0.3");
        client.Run("click Create");
        Assert.True(client.WaitFor("Seat0/Info/Name"), client.Output);
        return client;
    }

    public static server::GameServer.Table TableOf(Client client)
    {
        return Server.State.Tables.Values.First(t => t.Seats.Contains(client.Uid));
    }

    /// <summary>
    /// A new player who joined that table by typing its number on the keypad.
    /// </summary>
    public static Client Joiner(Client owner)
    {
        var client = InHall();
        client.Run("click JoinRoom");
        client.Run("wait 0.3");
        foreach (var digit in TableOf(owner).Id)
            client.Run("click Key" + digit);
        Assert.True(client.WaitFor("Seat0/Info/Name"), client.Output);
        return client;
    }
}
