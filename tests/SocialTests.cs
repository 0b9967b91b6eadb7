/*
 * Drives one or two live clients at a shared table and checks the social features around play:
 * quick chat, the voice chat room, dissolve votes, location distances, focus reporting, and the
 * top bar with settings and feedback. Each test acts on its clients with text commands such as
 * click, wait, hold and show, then reads back their rendered output. What the server received is
 * checked through Sent, which filters the server's whole received log by uid and route. Server
 * pushes are injected as text through Game.Server.HandleInput. Clients are disposed at the end of
 * each using block.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// At the table beside the round: J37-J39, J41, J42, J44.
public class SocialTests
{
    /// <summary>
    /// The bodies of what that player sent on the route.
    /// </summary>
    static string[] Sent(int uid, string route)
    {
        // Reads the whole received log on each call, so a later call also sees earlier messages;
        // tests use Single or Last where the count or the newest message matters.
        return Game.Server.GetReceived().Where(m => m.Uid == uid && m.Route == route).Select(m => m.Body).ToArray();
    }

    /// <summary>
    /// The seat object ("Seat0".."Seat2") where the viewer shows that player.
    /// </summary>
    static string SeatOf(Client viewer, int uid)
    {
        // Waits until the viewer's output names that uid, failing with the output as the message,
        // so the line search below has something to find.
        Assert.True(viewer.WaitFor("UID:" + uid + "\""), viewer.Output);
        // Takes the first output line that mentions the uid and returns its third slash-separated
        // part; for "a/b/Seat1/Info/UID:..." this yields "Seat1", so the output format must keep
        // the seat object at that position.
        return viewer.Output.Split('\n').First(l => l.Contains("UID:" + uid + "\"")).Split('/')[2];
    }

    static bool IsMale(Client client)
    {
        // Gender is read from the server's account state, not from the client, to pick the voice
        // letter the client is expected to use.
        return Game.Server.State.Find(client.Uid).IsMale;
    }

    [Fact]
    public void J37_QuickChatLineIsRelayedAsEmojiWithSoundAndBubble()
    {
        using (var owner = Game.Owner())
        using (var joiner = Game.Joiner(owner))
        {
            // The owner sees itself at Seat0, as asserted below, but the joiner may place the
            // owner elsewhere, so the joiner-side checks use this looked-up seat.
            var ownerSeat = SeatOf(joiner, owner.Uid);
            var voice = IsMale(owner) ? "M" : "F";
            owner.Run("click Chat");
            Assert.True(owner.WaitFor("window ChatWindow"), owner.Output);
            Assert.Contains("Chat_15/Label: \"脑壳今天是有点桥\"", owner.Output);
            owner.Run("click Chat_1");
            var ownerRun = owner.Run("wait 0.5");
            Assert.Contains("{\"action\":\"emoji\",\"type\":\"Sound\",\"id\":\"" + voice + "1\"}", Sent(owner.Uid, "game.gameHandler.action"));
            Assert.Contains("[Sound] Audio_eqs_chat_01_" + (voice == "M" ? "M" : "W"), ownerRun);
            Assert.Contains("Seat0/Bubble/Text: \"准备好了\"", owner.Run("show"));
            // Picking a line also closes the chat window.
            Assert.DoesNotContain("window ChatWindow", owner.Output);
            Assert.Contains("[Sound] Audio_eqs_chat_01_", joiner.Run("wait 0.5"));
            Assert.Contains(ownerSeat + "/Bubble/Text: \"准备好了\"", joiner.Run("show"));

            // A bubble push from the server bypasses the chat window: datas holds the text, then
            // the clip name, and the joiner shows it on Seat0, which is its own seat.
            Game.Server.HandleInput("GameTable.OnAction {\"type\":\"bubble\",\"players\":[{\"uid\":" + joiner.Uid + ",\"datas\":[\"快点出牌\",\"Audio_eqs_chat_07_W\"]}]}");
            Assert.Contains("[Sound] Audio_eqs_chat_07_W", joiner.Run("wait 0.5"));
            Assert.Contains("Seat0/Bubble/Text: \"快点出牌\"", joiner.Run("show"));
        }
    }

    [Fact]
    public void J37_ChatButtonCoolsDownAfterALine()
    {
        using (var owner = Game.Owner())
        {
            owner.Run("click Chat");
            Assert.True(owner.WaitFor("window ChatWindow"), owner.Output);
            // After a line is sent, the chat button ignores clicks for a while: the click about
            // 0.5 s later opens nothing, while one about 3.5 s after the line opens the window
            // again.
            owner.Run("click Chat_2");
            owner.Run("wait 0.5");
            owner.Run("click Chat");
            owner.Run("wait 0.5");
            Assert.DoesNotContain("window ChatWindow", owner.Run("show"));
            owner.Run("wait 2.5");
            owner.Run("click Chat");
            Assert.True(owner.WaitFor("window ChatWindow"), owner.Output);
        }
    }

    [Fact]
    public void J38_ChatRoomTalkSendsClipAndClipsPlay()
    {
        using (var owner = Game.Owner())
        using (var joiner = Game.Joiner(owner))
        {
            var joinerSeat = SeatOf(owner, joiner.Uid);
            // Before the server assigns a chat room there is no talk button, and the busy button
            // only raises a toast.
            Assert.DoesNotContain("Voice/Talk", owner.Run("show"));
            owner.Run("click VoiceBusy");
            Assert.True(owner.WaitFor("Toast(Clone)/Content: \"语聊系统正忙，暂时无法使用！\""), owner.Output);

            // The chatRoom push carries the room number in values[0]; after room 7 is entered, the
            // talk button appears.
            Game.Server.HandleInput("GameTable.OnAction {\"type\":\"chatRoom\",\"values\":[7]}");
            Assert.Contains("[Gotye] EnterRoom 7", owner.Run("wait 0.3"));
            Assert.Contains("Voice/Talk", owner.Run("show"));

            // Holding talk for 1.5 s must log a stop between 1500 and 1999 ms, and the single
            // sendMessage body carries type 2 with that same duration range.
            var talk = owner.Run("hold Talk 1.5");
            Assert.Contains("[Gotye] StartTalk GotyeRoom 7", talk);
            Assert.Matches("\\[Gotye\\] StopTalk 1[5-9]\\d\\d ms", talk);
            var sent = owner.Run("wait 0.5");
            Assert.Matches("\\{\"type\":2,\"duration\":1[5-9]\\d\\d\\}", Sent(owner.Uid, "game.gameHandler.sendMessage").Single());
            Assert.Contains("[Gotye] SendMessage Audio", sent);
            Assert.Contains("[Gotye] PlayMessage Audio", sent);
            // The speaker label shows whole seconds, so a clip of 1.5xx s reads 1 and the 2500 ms
            // clip below reads 2.
            Assert.Contains("Seat0/Speaker/Duration: \"1\"\"", owner.Run("show"));

            owner.Run("wait 1.5");
            // Feeds in a 2500 ms clip attributed to the joiner's uid; the owner plays it and shows
            // its length on the joiner's seat.
            owner.Run("voice " + joiner.Uid + " 2500");
            Assert.Contains("[Gotye] PlayMessage Audio 2500 ms from GotyeUser 0 '" + joiner.Uid + "'", owner.Run("wait 0.3"));
            Assert.Contains(joinerSeat + "/Speaker/Duration: \"2\"\"", owner.Run("show"));
        }
    }

    [Fact]
    public void J38_TooShortTalkSendsNothing()
    {
        using (var owner = Game.Owner())
        {
            Game.Server.HandleInput("GameTable.OnAction {\"type\":\"chatRoom\",\"values\":[8]}");
            Assert.True(owner.WaitFor("Voice/Talk"), owner.Output);
            // A 0.3 s hold still stops recording, but it counts as too short: a toast appears and
            // nothing reaches sendMessage.
            Assert.Contains("[Gotye] StopTalk", owner.Run("hold Talk 0.3"));
            Assert.True(owner.WaitFor("Toast(Clone)/Content: \"录音时间过短！\""), owner.Output);
            Assert.Empty(Sent(owner.Uid, "game.gameHandler.sendMessage"));
        }
    }

    [Fact]
    public void J39_DissolveVoteAllYesSendsEveryoneToHall()
    {
        using (var owner = Game.Owner())
        using (var joiner = Game.Joiner(owner))
        {
            // Captured before the vote because the final check expects the server to have removed
            // this table id afterwards.
            var id = Game.TableOf(owner).Id;
            owner.Run("click Dissolve");
            Assert.True(owner.WaitFor("是否解散房间？"), owner.Output);
            owner.Run("click Btn0");
            owner.Run("wait 0.3");
            // The applicant's Btn0 first sends a bare vote action; then both players, applicant
            // included, get the vote dialog, and each answer goes out as vote true.
            Assert.Contains("{\"action\":\"vote\"}", Sent(owner.Uid, "game.gameHandler.action"));
            foreach (var client in new[] { owner, joiner })
            {
                Assert.True(client.WaitFor("申请解散房间，是否同意？"), client.Output);
                Assert.Contains("MessageBox(Clone)/Title: \"解散房间\"", client.Output);
                client.Run("click Btn0");
                client.Run("wait 0.3");
                Assert.Contains("\"vote\":true", Sent(client.Uid, "game.gameHandler.action").Last());
            }
            foreach (var client in new[] { owner, joiner })
                Assert.True(client.WaitFor("scene HallScene"), client.Output);
            Assert.False(Game.Server.State.Tables.ContainsKey(id));
        }
    }

    [Fact]
    public void J39_VoteAnsweredNoKeepsTheTable()
    {
        using (var owner = Game.Owner())
        using (var joiner = Game.Joiner(owner))
        {
            joiner.Run("click Dissolve");
            Assert.True(joiner.WaitFor("是否解散房间？"), joiner.Output);
            joiner.Run("click Btn0");
            joiner.Run("wait 0.3");
            // A single no from the owner keeps the table: the applicant is told, stays in
            // TableScene and keeps its seat.
            Assert.True(owner.WaitFor("申请解散房间，是否同意？"), owner.Output);
            owner.Run("click Btn1");
            owner.Run("wait 0.3");
            Assert.Contains("\"vote\":false", Sent(owner.Uid, "game.gameHandler.action").Last());
            Assert.True(joiner.WaitFor("不同意解散房间"), joiner.Output);
            Assert.Contains("scene TableScene", joiner.Output);
            Assert.Contains(joiner.Uid, Game.TableOf(owner).Seats);
        }
    }

    [Fact]
    public void J41_LocationShowsDistanceOfTheOtherTwo()
    {
        using (var owner = Game.Owner())
        using (var second = Game.Joiner(owner))
        using (var third = Game.Joiner(owner))
        {
            // Waits until the third player shows at the owner's table, so both other seats are
            // filled before locations are requested.
            SeatOf(owner, third.Uid);
            owner.Run("click Location");
            owner.Run("wait 0.3");
            // One click sends exactly one checkLocation action.
            Assert.Equal("{\"action\":\"checkLocation\"}", Sent(owner.Uid, "game.gameHandler.action").Single());
            Assert.True(owner.WaitFor("LocationUI(Clone)/Distance"), owner.Output);
            Assert.Contains("window LocationUI", owner.Output);
            Assert.Contains("UID：" + second.Uid, owner.Output);
            Assert.Contains("UID：" + third.Uid, owner.Output);
            Assert.Contains("Located1: sprite Location_On", owner.Output);
            Assert.Contains("Located2: sprite Location_On", owner.Output);
            // Each new account is placed 0.01° north and east of the one before: about 1.47 km.
            var metres = int.Parse(Regex.Match(owner.Output, "Distance: \"(\\d+)\"").Groups[1].Value);
            // The range scales with the uid gap: accounts one apart accept 1440 to 1500 m, and two
            // apart accept 2880 to 3000 m.
            Assert.InRange(metres, 1440 * (third.Uid - second.Uid), 1500 * (third.Uid - second.Uid));
        }
    }

    [Fact]
    public void J41_LocationWithAnEmptySeatShowsUnknown()
    {
        using (var owner = Game.Owner())
        using (var joiner = Game.Joiner(owner))
        {
            SeatOf(owner, joiner.Uid);
            // A location for a uid with no seat at this table is passed over.
            Game.Server.HandleInput("GameTable.OnAction {\"tableId\":\"" + Game.TableOf(owner).Id
                + "\",\"type\":\"location\",\"players\":[{\"uid\":1,\"doubles\":[104.06,30.67]}]}");
            // With the joiner located and the third seat empty, the panel shows the unknown text,
            // an off marker in slot 2 and no distance line at all.
            owner.Run("click Location");
            Assert.True(owner.WaitFor("LocationUI(Clone)/Unknown: \"无法获取距离\""), owner.Output);
            Assert.Contains("Unlocated2: sprite Location_Off", owner.Output);
            Assert.DoesNotContain("LocationUI(Clone)/Distance", owner.Output);
        }
    }

    [Fact]
    public void J42_FocusAndPauseAreReported()
    {
        using (var owner = Game.Owner())
        {
            // Losing focus, resuming and pausing each send a focus action, whose types must arrive
            // in this order: off, on, off.
            owner.Run("call GameTableViewModel.OnApplicationFocus false");
            owner.Run("call PlatformBridgeMessageHandler.OnResume");
            owner.Run("call PlatformBridgeMessageHandler.OnPause");
            owner.Run("wait 0.3");
            var focus = Sent(owner.Uid, "game.gameHandler.action").Where(b => b.Contains("focus"));
            Assert.Equal(new[] { "off", "on", "off" }, focus.Select(b => Regex.Match(b, "\"type\":\"(\\w+)\"").Groups[1].Value));
        }
    }

    [Fact]
    public void J44_TopBarClockBatteryNetworkSettingsAndFeedback()
    {
        using (var owner = Game.Owner())
        {
            // The shown clock may lag one minute behind the test's own clock, so either value
            // passes.
            var now = DateTime.Now;
            var time = Regex.Match(owner.Run("show"), "Title/Time: \"(\\d\\d:\\d\\d)\"").Groups[1].Value;
            Assert.Contains(time, new[] { now.ToString("HH:mm"), now.AddMinutes(-1).ToString("HH:mm") });
            Assert.Contains("Title/Net: sprite wifi", owner.Output);
            // Battery level 0.05 shows the lowest icon, and 0.8 shows 电池4.
            owner.Run("call PlatformBridgeMessageHandler.OnBatteryChanged 0.05");
            Assert.Contains("Title/Battery: sprite 电池1", owner.Run("show"));
            owner.Run("call PlatformBridgeMessageHandler.OnBatteryChanged 0.8");
            Assert.Contains("Title/Battery: sprite 电池4", owner.Run("show"));

            owner.Run("click Setting");
            Assert.True(owner.WaitFor("window SettingWindow"), owner.Output);
            owner.Run("click SettingWindow(Clone)/Close");
            owner.Run("wait 0.5");

            owner.Run("click Feedback");
            Assert.True(owner.WaitFor("FeedbackWindow(Clone)/Msg: \"牌桌问题反馈\""), owner.Output);
            owner.Run("input FeedbackWindow(Clone)/Input 出牌卡住了");
            owner.Run("click FeedbackWindow(Clone)/Submit");
            Assert.True(owner.WaitFor("Toast(Clone)/Content: \"感谢您的反馈！\""), owner.Output);
            // Feedback goes to the connector route rather than the game handler, with the typed
            // text and type table.
            Assert.Contains("{\"text\":\"出牌卡住了\",\"type\":\"table\"}", Sent(owner.Uid, "connector.gameHandler.onFeedback"));
        }
    }
}
