using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The hall's jobs: J10-J17, J19, J20, J23, J24.
public class HallTests
{
    /// <summary>
    /// Pushes server actions to the connected clients, as the server's input line does.
    /// </summary>
    static void Actions(string acts)
    {
        // The acts text is spliced between brackets, so callers pass one or more action objects
        // joined by commas; J19_ToastBroadcastUrlAndSound, for one, passes four in a single push.
        Game.Server.HandleInput("OnGameActions {\"acts\":[" + acts + "]}");
    }

    static void Prefs(string key, string value)
    {
        // Builds an add action for a single key, with the key and value spliced in unescaped, so
        // neither may hold a quote or backslash; Prefs("Notice", "x") gives
        // {"type":"playerprefs","strData":{"__type":"add","__keys":["Notice"],"Notice":"x"}}.
        Actions("{\"type\":\"playerprefs\",\"strData\":{\"__type\":\"add\",\"__keys\":[\"" + key + "\"],\"" + key + "\":\"" + value + "\"}}");
    }

    /// <summary>
    /// The server sets the notice to a label with a link, and the player clicks it.
    /// </summary>
    static string ClickLink(Client client, string url)
    {
        // The link is wrapped in url markup so that clicking the label follows it. The WaitFor
        // makes sure the new notice has arrived before the click. The click's output is returned
        // so callers can look for lines such as OpenURL.
        Prefs("Notice", "[url=" + url + "]点此[/url]");
        Assert.True(client.WaitFor("Hall/Notice: \"[url=" + url), client.Output);
        return client.Run("click Hall/Notice");
    }

    /// <summary>
    /// Runs the client's loop until the condition holds (at most 10 s); tells whether it did.
    /// </summary>
    static bool Until(Client client, Func<bool> condition)
    {
        // At most 50 steps of wait 0.2, about 10 s of client time. The condition is checked once
        // more after the loop, so a condition met during the last wait still counts.
        for (int i = 0; i < 50 && !condition(); i++)
            client.Run("wait 0.2");
        return condition();
    }

    /// <summary>
    /// Runs the client's loop until the server got from that player a message on that route
    /// holding the part.
    /// </summary>
    static bool Sent(Client client, int uid, string route, string part)
    {
        // Scans every message received so far, so a matching message sent before this call also
        // counts. Tests that need a new message compare counts instead, as the DevIp test does.
        return Until(client, () => Game.Server.GetReceived().Any(m => m.Uid == uid && m.Route == route && m.Body.Contains(part)));
    }

    static int Handshakes()
    {
        // Counts connection handshakes in the server log; a rise between two reads means the
        // client reconnected.
        return Game.Server.GetLog().Count(l => l.StartsWith("handshake conn#"));
    }

    static string CacheName(string url)
    {
        // Convert.ToHexString gives uppercase hex of the MD5 of the URL's UTF-8 bytes. On a
        // case-sensitive file system, File.Exists finds the client's cache file only if it uses
        // the same case.
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(url)));
    }

    [Fact]
    public void J10_ChangeCardWindowBuysRoomCardsWithCoins()
    {
        using (var client = Game.InHall())
        {
            // The newest account is taken to be this test's guest, which holds because tests run
            // one at a time.
            var account = Game.Server.State.Accounts.Last();
            client.Run("click CreateRoom");
            Assert.True(client.WaitFor("CreateRoomWindow(Clone)/Cards: \"2\""), client.Output);
            client.Run("click AddCard");
            // The hall shows 100 coins and the window starts at one card, so 100 − 10 = 90; asking
            // for 3 cards gives 100 − 3 × 10 = 70 coins, and the room cards go from 2 to 2 + 3 =
            // 5.
            Assert.True(client.WaitFor("ChangeCardWindow(Clone)/After: \"90\""), client.Output);
            client.Run("input ChangeCardWindow(Clone)/Count 3");
            Assert.Contains("ChangeCardWindow(Clone)/After: \"70\"", client.Run("show"));
            client.Run("click ChangeCardWindow(Clone)/Submit");
            Assert.True(client.WaitFor("CreateRoomWindow(Clone)/Cards: \"5\""), client.Output);
            Assert.Contains("Hall/Money: \"70\"", client.Output);
            Assert.Contains("CreateRoomWindow(Clone)/Money: \"70\"", client.Output);
            // Checked on the server's account object as well, not only on what the client shows.
            Assert.Equal(70, account.Money);
            Assert.Equal(5, account.Cards["card8"]);
        }
    }

    [Fact]
    public void J10_TooLittleMoneyIsRefused()
    {
        using (var client = Game.InHall())
        {
            var account = Game.Server.State.Accounts.Last();
            client.Run("click CreateRoom");
            client.Run("wait 0.5");
            client.Run("click AddCard");
            Assert.True(client.WaitFor("ChangeCardWindow(Clone)/After: \"90\""), client.Output);
            // The money is cut on the server after the window already showed 90, so the client
            // still believes it holds 100 and only the server can refuse the purchase.
            account.Money = 5;
            client.Run("click ChangeCardWindow(Clone)/Submit");
            // Waiting for the request to reach the server first makes the unchanged values below a
            // real refusal rather than a request still in flight.
            Assert.True(Sent(client, account.Uid, "connector.gameHandler.buyRoomCard", "card8"));
            client.Run("wait 0.5");
            // After the refusal the window stays open, the hall still shows 100, and the account
            // keeps 5 coins and 2 room cards.
            Assert.Contains("window ChangeCardWindow", client.Run("show"));
            Assert.Contains("Hall/Money: \"100\"", client.Output);
            Assert.Equal(5, account.Money);
            Assert.Equal(2, account.Cards["card8"]);
        }
    }

    [Fact]
    public void J11_DraggingTheRecordsLoadsTheNextPageWithTotalAndShare()
    {
        using (var client = Game.InHall())
        {
            var account = Game.Server.State.Accounts.Last();
            client.Run("click List");
            client.Run("click History");
            // The first page is ten rows, Item_000 to Item_009, with the pull-for-more tip shown
            // below them.
            Assert.True(client.WaitFor("Grid/Item_009/RoomID"), client.Output);
            Assert.DoesNotContain("Item_010", client.Output);
            Assert.Contains("CheckHistoryWindow(Clone)/Tip: \"上拉加载更多\"", client.Output);
            // The expected total is read from the server's own logged reply to getRecords, so the
            // score is not fixed in the test; the pattern allows a negative total.
            var reply = Game.Server.GetLog().Last(l => l.StartsWith("reply") && l.Contains("getRecords"));
            var total = Regex.Match(reply, "\"totalScore\":(-?\\d+)").Groups[1].Value;
            Assert.Contains("CheckHistoryWindow(Clone)/TotalScore: \"" + total + "\"", client.Output);

            // A drag with −300 must not ask for a page; only the +300 drag below sends getRecords
            // with skip 10.
            client.Run("drag Grid/Item_005 0 -300");
            client.Run("wait 0.5");
            Assert.DoesNotContain(Game.Received("connector.gameHandler.getRecords", account.Uid), b => b.Contains("\"skip\":10"));
            client.Run("drag Grid/Item_005 0 300");
            Assert.True(Sent(client, account.Uid, "connector.gameHandler.getRecords", "\"skip\":10"));
            // The second page adds just two rows, Item_010 and Item_011, and the tip disappears
            // once no more records follow.
            Assert.True(client.WaitFor("Grid/Item_011/RoomID"), client.Output);
            Assert.DoesNotContain("Item_012", client.Output);
            Assert.DoesNotContain("CheckHistoryWindow(Clone)/Tip", client.Output);

            client.Run("click CheckHistoryWindow(Clone)/Share");
            // Share writes its picture into the device's data folder under that name.
            Assert.True(File.Exists(Path.Combine(client.Folder, "History.jpg")));
        }
    }

    [Fact]
    public void J12_NewsWindowShowsCategoriesAndArticlesAndClearsBadge()
    {
        using (var client = Game.InHall())
        {
            // The news badge is shown before the window opens and must be gone once the news has
            // been viewed.
            Assert.Contains("Hall/NewsBadge", client.Run("show"));
            client.Run("click News");
            Assert.True(client.WaitFor("NewsButton_01/Label: \"游戏公告\""), client.Output);
            Assert.Contains("GameNewsWindow(Clone)/Title: \"活动公告\"", client.Output);
            Assert.Contains("NewsButton_00: [on]", client.Output);
            Assert.Contains("NewsButton_00/Mask: image", client.Output);
            Assert.Contains("News_01/Title: \"新手礼包\"", client.Output);
            Assert.DoesNotContain("Hall/NewsBadge", client.Output);

            client.Run("click News_01/Buttons/Button(Clone)");
            Assert.True(client.WaitFor("Toast(Clone)/Content: \"请在大厅点击创建房间\""), client.Output);
            client.Run("click NewsButton_01");
            client.Run("frames 1");
            Assert.True(client.WaitFor("/Title: \"文明游戏\""), client.Output);
            Assert.DoesNotContain("新手礼包", client.Output);
            // The client is quit first so that its prefs are written to PlayerPrefs.txt before
            // Pref reads the file. Dispose later sends quit to the exited process, and it catches
            // the IOException this raises.
            client.Run("quit");
            Assert.Equal("1", client.Pref("NewsVerson"));
        }
    }

    [Fact]
    public void J13_HelpTextIsFetchedCachedAndShownAndTogglesSwitchPanels()
    {
        using (var client = Game.InHall())
        {
            client.Run("wait 0.5");
            client.Run("click List");
            client.Run("click Help");
            Assert.True(client.WaitFor("CddPanel/Text: \"二七十玩法说明"), client.Output);
            // The help text is cached under the MD5 name of its full server URL.
            Assert.True(File.Exists(Path.Combine(client.Folder, CacheName(Game.Server.BaseUrl + "help.txt"))));
            client.Run("click HelpWindow(Clone)/Dz");
            // The Dz tab shows its own panel with the placeholder text and removes the Cdd panel
            // from the scene.
            var show = client.Run("show");
            Assert.Contains("DzPanel/Text: \"暂无说明\"", show);
            Assert.DoesNotContain("CddPanel", show);
        }
    }

    [Fact]
    public void J14_SettingsAreStoredAndApplied()
    {
        using (var client = Game.InHall())
        {
            client.Run("click List");
            client.Run("click Setting");
            Assert.True(client.WaitFor("SettingWindow(Clone)/BGM: [on]"), client.Output);
            // Each toggle's click prints the audio system's log line, which is how the muting is
            // seen.
            Assert.Contains("[Playlist] PlaylistController: muted", client.Run("click BGM"));
            Assert.Contains("[Sound] bus Sound muted", client.Run("click SFX"));
            client.Run("click Vibrate");
            var show = client.Run("show");
            Assert.Contains("SettingWindow(Clone)/BGM_Off: sprite Off", show);
            Assert.Contains("SettingWindow(Clone)/SFX_Off: sprite Off", show);
            Assert.Contains("SettingWindow(Clone)/Vibrate_Off: sprite Off", show);
            // A sound pushed after muting is still logged, marked as muted by its bus, rather than
            // being dropped.
            Actions("{\"type\":\"play\",\"strData\":{\"SFX\":\"Audio_Button_Click\"}}");
            Assert.Contains("[Sound] Audio_Button_Click (muted: bus Sound)", client.Run("wait 0.3"));
            // Prefs are read while the client is still running, so the settings window must write
            // them at once and not only on quit.
            Assert.Equal("1", client.Pref("MusicEnable"));
            Assert.Equal("1", client.Pref("SoundEnable"));
            Assert.Equal("1", client.Pref("VibrationEnable"));
        }
    }

    [Fact]
    public void J14_WrongDeveloperCodeIsRefusedAndCleared()
    {
        using (var client = Game.InHall())
        {
            client.Run("click List");
            client.Run("click Setting");
            Assert.True(client.WaitFor("window SettingWindow"), client.Output);
            // Eight taps on the hidden buttons, in the order 1 2 1 2 1 1 2 3, open the code board.
            foreach (var tap in "12121123")
                client.Run("click Hide" + tap);
            Assert.True(client.WaitFor("Board/Code0"), client.Output);
            // Five digits fill Code0 to Code4. The sixth completes the code, and since it is wrong
            // the board clears all six boxes to spaces and online mode stays at 1.
            foreach (var digit in "12345")
                client.Run("key Alpha" + digit);
            Assert.Contains("Board/Code4: \"5\"", client.Run("show"));
            client.Run("key Alpha6");
            Assert.True(client.WaitFor("密码错误！"), client.Output);
            Assert.Contains("Board/Code0: \" \"", client.Output);
            Assert.Contains("Board/Code5: \" \"", client.Output);
            Assert.Equal("1", client.Pref("IsOnLineMode"));
        }
    }

    [Fact]
    public void J14_DevIpWindowStoresAddressAndReconnects()
    {
        using (var client = Game.InHall())
        {
            // Both counts are taken before the change, so a reconnect shows up as a new gate entry
            // and a new handshake.
            var gates = Game.Received("gate.gateHandler.entry").Length;
            var handshakes = Handshakes();
            client.Run("click List");
            client.Run("click Setting");
            Assert.True(client.WaitFor("window SettingWindow"), client.Output);
            foreach (var tap in "12121123")
                client.Run("click Hide" + tap);
            client.Run("frames 1");
            client.Run("click DevIp");
            Assert.True(client.WaitFor("window SetDEVIpWindow"), client.Output);
            client.Run("input SetDEVIpWindow(Clone)/Input 127.0.0.1");
            client.Run("click SetDEVIpWindow(Clone)/OK");
            Assert.True(client.WaitFor("Toast(Clone)/Content: \"更新成功！\""), client.Output);
            Assert.True(Until(client, () => Game.Received("gate.gateHandler.entry").Length > gates && Handshakes() > handshakes));
            // No message box means the reconnect went through without an error prompt.
            Assert.DoesNotContain("window MessageBox", client.Run("show"));
            Assert.Equal("127.0.0.1", client.Pref("GateServerIp_Dev"));
        }
    }

    [Fact]
    public void J15_PaymentWindowsAndUnpaidBilling()
    {
        using (var client = Game.InHall())
        {
            var account = Game.Server.State.Accounts.Last();
            // With a parentId set, AddMoney opens the payment method window instead of asking for
            // an inviter, as the J16 tests show.
            Prefs("parentId", "2000");
            // Two payment ids give two method buttons, so Button(Clone)#1 below is the second one,
            // card.
            Prefs("ActivatePayment", "pay://ids=alipay&card");
            client.Run("wait 0.3");
            client.Run("click AddMoney");
            Assert.True(client.WaitFor("/Icon: sprite Hall_03-1"), client.Output);
            Assert.Contains("/Icon: sprite Hall_02-1", client.Output);
            // The server knows no "card" payment: the mask that the click put on goes off again.
            client.Run("click UIRoot/Windows/PaymentMethodWindow(Clone)/Buttons/Button(Clone)#1");
            Assert.True(Sent(client, account.Uid, "connector.payHandler.getPayInfo", "card"));
            client.Run("wait 0.3");
            Assert.DoesNotContain("PaymentMethodWindow(Clone)/Mask", client.Run("show"));
            client.Run("click UIRoot/Windows/PaymentMethodWindow(Clone)/Buttons/Button(Clone)");
            Assert.True(client.WaitFor("PaymentWindow(Clone)/Tips: \"支付宝充值"), client.Output);
            Assert.Contains("Buttons/button0006: [on]", client.Output);
            // The default button0006 shows 60 coins, and the allowed range is ¥10 to ¥500.
            Assert.Contains("PaymentWindow(Clone)/Longbi: \"60\"", client.Output);
            Assert.Contains("（ ￥10 ~ ￥500 ）", client.Output);
            client.Run("click button0030");
            // Typing 900 is held to the ¥500 maximum, so the window shows 500 × 10 = 5000 coins
            // and the pay request carries payCost 500.
            client.Run("input PaymentWindow(Clone)/Input 900");
            Assert.Contains("PaymentWindow(Clone)/Longbi: \"5000\"", client.Run("show"));
            client.Run("click PaymentWindow(Clone)/Pay");
            Assert.True(Sent(client, account.Uid, "connector.payHandler.pay", "\"payCost\":500"));
            client.Run("wait 0.5");
            // Nothing is paid, so the hall and the account both stay at 100.
            Assert.Contains("Hall/Money: \"100\"", client.Run("show"));
            Assert.Equal(100, account.Money);
        }
    }

    [Fact]
    public void J16_InviterIdIsBoundThenTheBuyButtonOpensPayment()
    {
        using (var client = Game.InHall())
        {
            var account = Game.Server.State.Accounts.Last();
            // The inviter is made directly in the server's state, with a unique name so that each
            // run gets a new account.
            var inviter = Game.Server.State.Guest("inviter-" + Guid.NewGuid());
            client.Run("click AddMoney");
            Assert.True(client.WaitFor("window InputParentIdWindow"), client.Output);
            client.Run("input InputParentIdWindow(Clone)/Input " + inviter.Uid);
            client.Run("click InputParentIdWindow(Clone)/OK");
            // Binding counts as done once the client's stored parentId equals the inviter's uid;
            // the server's account must match it too.
            Assert.True(Until(client, () => client.Pref("parentId") == inviter.Uid.ToString()));
            Assert.Equal(inviter.Uid, account.ParentId);
            Assert.True(Until(client, () => !client.Run("show").Contains("window InputParentIdWindow")));
            client.Run("click AddMoney");
            // With an inviter bound, the same button now opens the payment methods.
            Assert.True(client.WaitFor("window PaymentMethodWindow"), client.Output);
        }
    }

    [Fact]
    public void J16_UnknownInviterIsRefused()
    {
        using (var client = Game.InHall())
        {
            var account = Game.Server.State.Accounts.Last();
            client.Run("click AddMoney");
            Assert.True(client.WaitFor("window InputParentIdWindow"), client.Output);
            client.Run("input InputParentIdWindow(Clone)/Input 99999");
            client.Run("click InputParentIdWindow(Clone)/OK");
            Assert.True(Sent(client, account.Uid, "connector.gameHandler.bindParentId", "99999"));
            Assert.True(client.WaitFor("Toast(Clone)/Content: \"邀请人ID无效，请重新输入！\""), client.Output);
            Assert.Contains("window InputParentIdWindow", client.Run("show"));
            // After the refusal the server keeps ParentId at 0, and once the client quits its
            // stored parentId reads none.
            Assert.Equal(0, account.ParentId);
            client.Run("quit");
            Assert.Equal("none", client.Pref("parentId"));
        }
    }

    [Fact]
    public void J17_FeedbackNeedsTextThenGoesToServer()
    {
        using (var client = Game.InHall())
        {
            var account = Game.Server.State.Accounts.Last();
            // The feedback action opens the window with that prompt. Its session and type come
            // back in the onFeedback message checked at the end.
            Actions("{\"type\":\"feedback\",\"strData\":{\"msg\":\"请描述问题\",\"session\":\"s42\",\"type\":\"hall\"}}");
            Assert.True(client.WaitFor("FeedbackWindow(Clone)/Msg: \"请描述问题\""), client.Output);
            // Submitting empty text is refused with a toast, and the window stays open.
            client.Run("click FeedbackWindow(Clone)/Submit");
            Assert.True(client.WaitFor("Toast(Clone)/Content: \"请输入错误信息后提交\""), client.Output);
            Assert.Contains("window FeedbackWindow", client.Output);

            client.Run("input FeedbackWindow(Clone)/Input 牌不见了");
            client.Run("click FeedbackWindow(Clone)/Submit");
            Assert.True(client.WaitFor("Toast(Clone)/Content: \"感谢您的反馈！\""), client.Output);
            Assert.DoesNotContain("window FeedbackWindow", client.Output);
            // The server stores feedback as the uid, a colon and the text.
            Assert.Contains(account.Uid + ": 牌不见了", Game.Server.State.Feedbacks);
            Assert.True(Sent(client, account.Uid, "connector.gameHandler.onFeedback", "\"session\":\"s42\",\"type\":\"hall\""));
        }
    }

    [Fact]
    public void J19_MessageBoxButtonsAutoClickAndCancel()
    {
        using (var client = Game.InHall())
        {
            Actions("{\"type\":\"msgbox\",\"strData\":{\"title\":\"活动\",\"content\":\"领取奖励？\",\"btn.text\":[\"领取\",\"稍后\"],\"btn.click\":[\"toast://title=got\",\"toast://title=later\"]},\"intData\":{\"btn.autoClick\":[2000,0]}}");
            Assert.True(client.WaitFor("Btn0/Label: \"领取(1)\""), client.Output);
            Assert.Contains("MessageBox(Clone)/Content: \"领取奖励？\"", client.Output);
            Assert.Contains("Btn1/Label: \"稍后\"", client.Output);
            Assert.True(client.WaitFor("Toast(Clone)/Content: \"got\""), client.Output);
            Assert.DoesNotContain("window MessageBox", client.Output);
            client.Run("wait 0.5");

            // A cancelable box runs its cancel link when Cancel is clicked, and then closes.
            Actions("{\"type\":\"msgbox\",\"strData\":{\"title\":\"提示\",\"content\":\"确定？\",\"cancel\":\"toast://title=cancelled\"},\"intData\":{\"cancelable\":1}}");
            Assert.True(client.WaitFor("Btn0/Label: \"确定\""), client.Output);
            client.Run("click MessageBox(Clone)/Cancel");
            Assert.True(client.WaitFor("/Content: \"cancelled\""), client.Output);
            Assert.DoesNotContain("window MessageBox", client.Output);
        }
    }

    [Fact]
    public void J19_ToastBroadcastUrlAndSound()
    {
        using (var client = Game.InHall())
        {
            // Four actions arrive in one push. The url and play actions print log lines during the
            // wait, while the toast and broadcast are seen in the scene.
            Actions("{\"type\":\"toast\",\"strData\":{\"title\":\"你好\"},\"intData\":{\"duration\":3000}},"
                + "{\"type\":\"broadcast\",\"strData\":{\"text\":\"系统维护通知\"},\"intData\":{\"times\":1,\"speed\":1}},"
                + "{\"type\":\"url\",\"strData\":{\"path\":\"http://example.com/news\"}},"
                + "{\"type\":\"play\",\"strData\":{\"SFX\":\"Audio_Button_Click\"}}");
            var output = client.Run("wait 0.3");
            Assert.Contains("[OpenURL] http://example.com/news", output);
            Assert.Contains("[Sound] Audio_Button_Click", output);
            var show = client.Run("show");
            Assert.Contains("Toast(Clone)/Content: \"你好\"", show);
            Assert.Contains("Hall/Broadcast/Text: \"系统维护通知\"", show);
        }
    }

    [Fact]
    public void J19_PrefsRefreshAndNotifies()
    {
        using (var client = Game.InHall())
        {
            var account = Game.Server.State.Accounts.Last();
            Prefs("Notice", "今晚八点维护");
            Assert.True(client.WaitFor("Hall/Notice: \"今晚八点维护\""), client.Output);
            // Deleting ActivatePayment removes the AddMoney button from the hall.
            Actions("{\"type\":\"playerprefs\",\"strData\":{\"__type\":\"delete\",\"__keys\":[\"ActivatePayment\"]}}");
            Assert.True(Until(client, () => !client.Run("show").Contains("Hall/AddMoney")));

            // The money is changed on the server only; refreshplayer makes the client fetch and
            // show the new value.
            account.Money = 555;
            Actions("{\"type\":\"refreshplayer\"}");
            Assert.True(client.WaitFor("Hall/Money: \"555\""), client.Output);

            // ruid makes the client ask for player info, sending the uid as the number 4242. adv
            // is answered with result −1, and session echoes its token and args.
            Actions("{\"type\":\"ruid\",\"strData\":{\"uid\":\"4242\"}},"
                + "{\"type\":\"adv\",\"strData\":{\"sid\":\"s1\"}},"
                + "{\"type\":\"session\",\"strData\":{\"token\":\"tk1\",\"args\":[\"a\",\"b\"]}}");
            Assert.True(Sent(client, account.Uid, "connector.gameHandler.getPlayerInfo", "{\"uid\":4242}"));
            Assert.True(Sent(client, account.Uid, "connector.gameHandler.onAdv", "\"result\":-1"));
            Assert.True(Sent(client, account.Uid, "connector.gameHandler.onSession", "{\"token\":\"tk1\",\"args\":[\"a\",\"b\"]}"));
            client.Run("quit");
            Assert.Equal("今晚八点维护", client.Pref("Notice"));
            // After quitting, the added notice is stored and the deleted key is gone from the
            // prefs file.
            Assert.Null(client.Pref("ActivatePayment"));
        }
    }

    [Fact]
    public void J19_GotoAndPay()
    {
        using (var client = Game.InHall())
        {
            // Without an inviter, a pay push opens the inviter window. Once parentId arrives
            // through prefs, the same push opens the method window instead.
            Actions("{\"type\":\"pay\",\"strData\":{\"ids\":[\"wechat\"]}}");
            Assert.True(client.WaitFor("window InputParentIdWindow"), client.Output);
            Prefs("parentId", "2000");
            client.Run("click InputParentIdWindow(Clone)/Close");
            Actions("{\"type\":\"pay\",\"strData\":{\"ids\":[\"wechat\"]}}");
            Assert.True(client.WaitFor("/Icon: sprite Hall_02-1"), client.Output);

            Actions("{\"type\":\"goto\",\"strData\":{\"scene\":\"LoginScene\"}}");
            Assert.True(client.WaitFor("scene LoginScene"), client.Output);
        }
    }

    [Fact]
    public void J20_MsgCreateAndCallLinks()
    {
        using (var client = Game.InHall())
        {
            // A msg link is split at its slash into title and content, and the box gets a single
            // 好的 button.
            ClickLink(client, "msg://标题/链接内容");
            Assert.True(client.WaitFor("MessageBox(Clone)/Content: \"链接内容\""), client.Output);
            Assert.Contains("MessageBox(Clone)/Title: \"标题\"", client.Output);
            Assert.Contains("Btn0/Label: \"好的\"", client.Output);
            // The box is closed before the next link, so it cannot block the notice click.
            client.Run("click Btn0");

            ClickLink(client, "create://HelpWindow");
            Assert.True(client.WaitFor("window HelpWindow"), client.Output);

            // create opens a window by name, and call invokes a hall method by name; here that
            // method opens the settings.
            ClickLink(client, "call://OnClickSetting");
            Assert.True(client.WaitFor("window SettingWindow"), client.Output);
        }
    }

    [Fact]
    public void J20_ShowAndHideLinks()
    {
        using (var client = Game.InHall())
        {
            client.Run("click List");
            client.Run("click Help");
            Assert.True(client.WaitFor("window HelpWindow"), client.Output);
            ClickLink(client, "show://HelpWindow");
            client.Run("wait 0.3");
            // show on an already open window keeps it open, and hide then removes its clone from
            // the scene.
            Assert.Contains("window HelpWindow", client.Run("show"));
            ClickLink(client, "hide://HelpWindow");
            Assert.True(Until(client, () => !client.Run("show").Contains("HelpWindow(Clone)")));
        }
    }

    [Fact]
    public void J20_PopupLinks()
    {
        using (var client = Game.InHall())
        {
            ClickLink(client, "showpop://Ranking");
            // showpop fills the Ranking popup with rows, and hidepop removes it.
            Assert.True(client.WaitFor("Ranking/RankList/Scroll/Grid/Row0/Name"), client.Output);
            ClickLink(client, "hidepop://Ranking");
            Assert.True(Until(client, () => !client.Run("show").Contains("Ranking/")));
        }
    }

    [Fact]
    public void J20_SceneAndHttpLinks()
    {
        using (var client = Game.InHall())
        {
            // A plain http link is handed to URL opening, which prints an OpenURL line, while a
            // scene link loads that scene.
            Assert.Contains("[OpenURL] http://example.com/rules", ClickLink(client, "http://example.com/rules"));
            ClickLink(client, "scene://LoginScene");
            Assert.True(client.WaitFor("scene LoginScene"), client.Output);
        }
    }

    [Fact]
    public void J23_RankingFillsAndDraggingItLoadsMore()
    {
        using (var client = Game.InHall())
        {
            client.Run("click Rank");
            // The first page holds rows 0 to 9, named 测试0 to 测试9, with a 1-based index.
            Assert.True(client.WaitFor("Grid/Row9/Name: \"测试9\""), client.Output);
            Assert.Contains("Grid/Row0/Index: \"1\"", client.Output);
            Assert.Contains("Grid/Row9/Value: \"9000\"", client.Output);
            // A −300 drag loads nothing. The +300 drag loads the next ten, up to 测试19, and a
            // further drag after two frames brings no third page.
            client.Run("drag Grid/Row5 0 -300");
            client.Run("wait 0.3");
            Assert.DoesNotContain("测试10", client.Run("show"));
            client.Run("drag Grid/Row5 0 300");
            Assert.True(client.WaitFor("/Name: \"测试19\""), client.Output);
            Assert.DoesNotContain("测试20", client.Output);
            client.Run("frames 2");
            client.Run("drag Grid/Row9 0 300");
            Assert.DoesNotContain("测试20", client.Run("show"));
        }
    }

    [Fact]
    public void J24_FilesAreCachedUnderMd5NamesAndRoomHistoryFillsTheJoinWindow()
    {
        using (var client = Game.InHall())
        {
            var account = Game.Server.State.Accounts.Last();
            client.Run("wait 0.5");
            // The image is cached under the MD5 of its bare name blank.png, while the help text
            // uses its full URL.
            Assert.True(File.Exists(Path.Combine(client.Folder, CacheName("blank.png"))));
            Assert.True(File.Exists(Path.Combine(client.Folder, CacheName(Game.Server.BaseUrl + "help.txt"))));

            // Each history line is a description, then @, then a room id. The list shows the last
            // line first, so Room0 is 654321 and Room1 is 123456.
            File.WriteAllLines(Path.Combine(client.Folder, "RoomHistory"), new[] { "二七十 吃瞟 8局@123456", "二七十 见五翻 16局@654321" });
            client.Run("click JoinRoom");
            Assert.True(client.WaitFor("Room0/RoomId: \"房号：654321\""), client.Output);
            Assert.Contains("Room0/Info: \"二七十 见五翻 16局\"", client.Output);
            Assert.Contains("Room1/RoomId: \"房号：123456\"", client.Output);
            // Clicking a room sends joinTable with its id and removes that line from the history
            // file, leaving only 123456.
            client.Run("click Room0");
            Assert.True(Sent(client, account.Uid, "connector.gameHandler.joinTable", "654321"));
            Assert.True(client.WaitFor("Room0/RoomId: \"房号：123456\""), client.Output);
            Assert.Equal(new[] { "二七十 吃瞟 8局@123456" }, File.ReadAllLines(Path.Combine(client.Folder, "RoomHistory")));
        }
    }

    [Fact]
    public void J24_DownloadThatTimesOutCallsBack()
    {
        // Port 0 picks a free port. The listener accepts connections but never answers, so the
        // download hangs.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        try
        {
            // The engine runs inside this test process here, and Reset clears what earlier use
            // left behind.
            EngineHost.Reset();
            EngineHost.RegisterScene("CacheScene", () => { });
            EngineHost.Start("CacheScene");
            WWW loaded = null;
            CacheFileManager.LoadFile("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/slow.png", www => loaded = www);
            // The callback must not come within the first 25 and must come within the next 10, so
            // the give-up point lies between those two waits.
            Assert.False(EngineHost.RunUntil(() => loaded != null, 25));
            Assert.True(EngineHost.RunUntil(() => loaded != null, 10));
            // On a timeout, the callback still gets a WWW, but with no bytes.
            Assert.Empty(loaded.bytes);
        }
        finally
        {
            // The listener is stopped and the engine reset even when an assertion above fails.
            silent.Stop();
            EngineHost.Reset();
        }
    }
}
