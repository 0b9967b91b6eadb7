/*
 * Covers start-up, sign-in and leaving from the client's first scenes. It checks the version text,
 * that the gate route comes before the connector, link failures and timeouts, token and auth
 * sign-in, the agreement, the hall view, log-out, the back key and open URLs. Clients come from
 * Game helpers or are built directly from PlayerPrefs lines written as tab-separated key, type and
 * value, which lets a test point a client at another address or give it a token.
 */
using System.IO;
using System.Linq;
using Xunit;

// Start and sign-in: J1-J5, J18, J21, J22.
public class StartTests
{
    [Fact]
    public void J1_StartShowsVersionAndConnectsThroughGate()
    {
        // Clearing the log first lets the route order below reflect only this client's start.
        Game.Server.ClearLog();
        using (var client = Game.Started())
        {
            Assert.Contains("Login/Version: \"v1.1.1\"", client.Output);
            var routes = Game.Server.GetReceived().Select(m => m.Route).ToList();
            Assert.True(routes.IndexOf("gate.gateHandler.entry") < routes.IndexOf("connector.gameHandler.init"));
        }
    }

    [Fact]
    public void J2_ServerDownShowsDialogWhoseButtonQuits()
    {
        var unused = Game.Server;
        using (var client = new Client("GateServerIp_Dev\tstring\t127.0.0.2"))
        {
            Assert.True(client.WaitFor("游戏服务器已关闭，无法连接！"), client.Output);
            Assert.Contains("[Quit]", client.Run("click Btn0"));
        }
    }

    [Fact]
    public void J2_DroppedLinkRetriesFromLoginScene()
    {
        using (var client = Game.InHall())
        {
            // Stopping the server drops the link; restarting it before the retry button is pressed
            // lets the client return through LoginScene and reach the hall again.
            Game.Server.Stop();
            Assert.True(client.WaitFor("网络已断开，请尝试重新连接到服务器..."), client.Output);
            Game.Server.Start();
            Assert.Contains("UISceneController:LoginScene", client.Run("click Btn0") + client.Run("frames 2"));
            Assert.True(client.WaitFor("scene HallScene"), client.Output);
        }
    }

    [Fact]
    public void J2_UnansweredRequestTimesOutAndDisconnects()
    {
        using (var client = Game.Started())
        {
            // With replies held, the request sent by the agreement click gets no answer: no
            // disconnect may show within 28 s, but one must show within the next 5 s.
            Game.Server.HoldReplies = true;
            try
            {
                client.Run("click AgreementButton");
                Assert.False(client.WaitFor("网络已断开", 28), client.Output);
                Assert.True(client.WaitFor("网络已断开，请尝试重新连接到服务器...", 5), client.Output);
            }
            finally
            {
                // Replies are released in finally so that a failed assertion does not leave
                // Game.Server holding replies for later tests.
                Game.Server.HoldReplies = false;
            }
            client.Run("click Btn0");
            Assert.True(client.WaitFor("Login/LoginButton"), client.Output);
        }
    }

    [Fact]
    public void J3_GuestSignsInThenStoredTokenSignsInByItself()
    {
        string folder;
        using (var client = Game.InHall())
        {
            folder = client.Folder;
            Assert.False(string.IsNullOrEmpty(client.Pref("token")));
        }
        // A new client built from the saved PlayerPrefs file reaches the hall with no clicks, so
        // the stored token alone signs it in.
        using (var again = new Client(File.ReadAllLines(Path.Combine(folder, "PlayerPrefs.txt"))))
        {
            Assert.True(again.WaitFor("scene HallScene"), again.Output);
        }
    }

    [Fact]
    public void J3_UnknownTokenIsRefusedAndTheButtonComesBack()
    {
        // A forged token is refused: the login button comes back, and after quitting the token
        // pref is gone.
        using (var client = new Client("token\tstring\tforged"))
        {
            Assert.True(client.WaitFor("Login/LoginButton"), client.Output);
            client.Run("quit");
            Assert.Null(client.Pref("token"));
        }
    }

    [Fact]
    public void J4_WeChatAuthResponseSignsInWithItsCodeAndReachesTheHall()
    {
        using (var client = Game.Started())
        {
            // The code reaches the entry route as "wx:" plus the code; the newest account must
            // then be this client's, with its name shown in the hall and its token saved.
            client.Run("call PlatformBridgeMessageHandler.OnSendAuthResp code42");
            client.Run("frames 2");
            Assert.True(Game.WaitReceived("connector.gameHandler.entry", "\"wx:code42\""));
            var account = Game.Server.State.Accounts.Last();
            Assert.True(client.WaitFor("Hall/Name: \"" + account.NickName + "\""), client.Output);
            Assert.Equal(account.Token, client.Pref("token"));
        }
    }

    [Fact]
    public void J5_AgreementTextShown()
    {
        using (var client = Game.Started())
        {
            client.Run("click AgreementButton");
            // Only the first line of the agreement text is matched, and only as a prefix, since
            // the closing quote is left out.
            Assert.True(client.WaitFor("Agreement/Scroll/Text: \"" + Game.Server.Data.AgreementText.Split('\n')[0]), client.Output);
            client.Run("click Agreement/Close");
            Assert.DoesNotContain("Agreement/Scroll/Text", client.Run("show"));
        }
    }

    [Fact]
    public void J6_HallShowsPlayer()
    {
        using (var client = Game.InHall())
        {
            var show = client.Run("show");
            var account = Game.Server.State.Accounts.Last();
            Assert.Contains("Hall/Name: \"" + account.NickName + "\"", show);
            Assert.Contains("Hall/UID: \"UID:" + account.Uid + "\"", show);
            Assert.Contains("Hall/Money: \"" + account.Money + "\"", show);
            // The notice is also matched as a prefix, without its closing quote.
            Assert.Contains("Hall/Notice: \"" + Game.Server.Data.Notice, show);
            Assert.Contains("Hall/Version: \"v1.1.1\"", show);
            Assert.Contains("Hall/NewsBadge", show);
            Assert.Contains("Hall/Avatar: image", show);
        }
    }

    [Fact]
    public void J18_LogOutReturnsToLoginWithoutToken()
    {
        using (var client = Game.InHall())
        {
            client.Run("click List");
            client.Run("click Quit");
            Assert.True(client.WaitFor("是否退出游戏？"), client.Output);
            client.Run("click Btn0");
            Assert.True(client.WaitFor("scene LoginScene"), client.Output);
            client.Run("quit");
            Assert.Null(client.Pref("token"));
        }
    }

    [Fact]
    public void J21_BackKeyWithNothingOpenAsksToQuit()
    {
        using (var client = Game.Started())
        {
            client.Run("key Escape");
            Assert.True(client.WaitFor("Now you really want to quit this game?"), client.Output);
            Assert.Contains("[Quit]", client.Run("click Btn0"));
        }
    }

    [Fact]
    public void J22_OpenUrlIsHandedToServer()
    {
        // The URL is stored percent-encoded in the pref but must reach the server decoded.
        using (var client = Game.Started("openURL\tstring\tscEqs%3A%2F%2Froom%3Fid%3D1"))
        {
            Assert.True(Game.WaitReceived("connector.gameHandler.handleOpenURL", "scEqs://room?id=1"));
        }
    }
}
