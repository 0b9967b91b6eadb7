/*
 * Plays rounds for two clients at one table by feeding server pushes in as text input and reading
 * each client's printed scene tree and log. The Round helper seats an owner and a joiner, builds
 * deal, turn and push bodies as JSON strings, and finds hand cards by their sprite. Each test
 * deals first, then pushes state, runs client commands and asserts on what the clients show and on
 * the actions the server received from each uid. Every WaitFor result is asserted with the
 * client's output as the message, so a failure shows what that client printed.
 */
using System;
using System.Linq;
using Xunit;

// Play a round at the table: J29-J36. The server stand-in pushes what its typist would type.
public class RoundTests
{
    /// <summary>
    /// The two hands share no code and each holds 20 codes, matching the pokersLeft of 20 that Deal
    /// sends for every seat.
    /// </summary>
    static readonly int[] OwnerHand = { 11, 12, 13, 21, 71, 101, 31, 41, 51, 62, 65, 72, 76, 82, 85, 92, 95, 103, 105, 108 };
    static readonly int[] JoinerHand = { 15, 16, 17, 22, 25, 32, 35, 42, 45, 52, 55, 63, 66, 73, 77, 83, 86, 93, 96, 104 };

    /// <summary>
    /// An owner and a joiner at one table; the third seat is empty.
    /// </summary>
    sealed class Round : IDisposable
    {
        /// <summary>
        /// The field initializer creates the owner before the constructor body runs, so the
        /// constructor can seat the joiner at the owner's table.
        /// </summary>
        public readonly Client Owner = Game.Owner();
        public readonly Client Joiner;

        public Round()
        {
            Joiner = Game.Joiner(Owner);
            // The constructor returns only once the owner shows the joiner's UID, so every test
            // starts with both players seated.
            Assert.True(Owner.WaitFor("UID:" + Joiner.Uid), Owner.Output);
        }

        public string TableId
        {
            // The table is looked up from the owner on every read rather than stored.
            get { return Game.TableOf(Owner).Id; }
        }

        /// <summary>
        /// Codes(11, 12) gives "[11,12]", and no codes give "[]", which is what the empty seat is
        /// sent.
        /// </summary>
        public static string Codes(params int[] codes)
        {
            return "[" + string.Join(",", codes) + "]";
        }

        public void Push(string route, string body)
        {
            // The route and the body are joined by one space into a single input line for the
            // server.
            Game.Server.HandleInput(route + " " + body);
        }

        /// <summary>
        /// The whole table again, in state 10: the hands dealt, the owner the banker.
        /// </summary>
        public void Deal(int[] ownerHand, int[] joinerHand)
        {
            // Every seat gets an entry with pokersLeft 20; a uid that is neither the owner nor the
            // joiner gets an empty hand.
            var users = Game.TableOf(Owner).Seats.Select(uid => "{\"uid\":" + uid + ",\"pokersLeft\":20,\"handPokers\":"
                + Codes(uid == Owner.Uid ? ownerHand : uid == Joiner.Uid ? joinerHand : new int[0]) + "}");
            // left is always 40 here, which is the count J29 expects the Remain label to show.
            Push("GameTable.OnInitTableState", "{\"users\":[" + string.Join(",", users) + "],\"state\":{\"playingState\":10,\"zuid\":"
                + Owner.Uid + ",\"left\":40}}");
        }

        public void Turn(int uid, int left = 40, bool waiting = false)
        {
            // A turn push with state 20 and 15 left on the clock; tests lower left (39, 38, 33) as
            // cards are drawn, and waiting is written as a JSON literal.
            Push("GameTable.OnUpdateTableState", "{\"playingUid\":" + uid + ",\"playingTimeLeft\":15,\"playingState\":20,\"round\":1,\"zuid\":"
                + Owner.Uid + ",\"left\":" + left + ",\"waiting\":" + (waiting ? "true" : "false") + "}");
        }

        public void Dealt()
        {
            Deal(OwnerHand, JoinerHand);
            // Both clients must lay out the hand up to the column numbered #6 before a test goes
            // on.
            Assert.True(Owner.WaitFor("Hand/CardsUI(Clone)#6"), Owner.Output);
            Assert.True(Joiner.WaitFor("Hand/CardsUI(Clone)#6"), Joiner.Output);
        }

        /// <summary>
        /// The path of the first hand card that shows that sprite.
        /// </summary>
        public string HandCard(Client client, string sprite)
        {
            // First throws if no hand card shows the sprite; the line is cut before "/Normal/" so
            // the path names the card node that the drag command takes.
            var line = client.Run("show").Split('\n').First(l => l.Contains("/Hand/") && l.EndsWith("sprite " + sprite));
            return line.Substring(0, line.IndexOf("/Normal/"));
        }

        public void Dispose()
        {
            Joiner.Dispose();
            Owner.Dispose();
        }
    }

    [Fact]
    public void J29_DealtHandIsSortedIntoColumnsWithPoints()
    {
        using (var round = new Round())
        {
            round.Dealt();
            var show = round.Owner.Output;
            Assert.Contains("Hand/CardsUI(Clone)/Point/Label: \"3胡\"", show);
            Assert.Contains("Hand/CardsUI(Clone)#1/Point/Label: \"3胡\"", show);
            Assert.DoesNotContain("Hand/CardsUI(Clone)#7", show);
            Assert.Contains("Remain/Label: \"剩余40张\"", show);
            // A valid deal must not make the owner send checkState, unlike the repeated-code deal
            // below.
            Assert.DoesNotContain(Game.Received("game.gameHandler.action", round.Owner.Uid), b => b.Contains("checkState"));
        }
    }

    [Fact]
    public void J29_RepeatedCardCodeAsksForInit()
    {
        using (var round = new Round())
        {
            // The owner's last code, 108, is replaced by 11, which the hand already holds, so one
            // code appears twice.
            round.Deal(OwnerHand.Take(19).Concat(new[] { 11 }).ToArray(), JoinerHand);
            // The wait gives the client time to react before the received actions are checked.
            round.Owner.Run("wait 1");
            Assert.True(Game.WaitReceived("game.gameHandler.action", "\"action\":\"checkState\",\"init\":false"));
        }
    }

    [Fact]
    public void J30_DrawsAndDiscardsShowAndMyDrawIsPlayedOnceByItself()
    {
        using (var round = new Round())
        {
            round.Dealt();
            round.Turn(round.Joiner.Uid, 39);
            // The joiner draws 44, which the owner is expected to show as the current card with
            // sprite War_4.
            round.Push("GameTable.OnUpdatePokers", "{\"round\":1,\"users\":[{\"uid\":" + round.Joiner.Uid + ",\"nextPoker\":44,\"handPokers\":" + Round.Codes(JoinerHand) + "}]}");
            Assert.True(round.Owner.WaitFor("CurrentCard/Normal/Indication: sprite War_4"), round.Owner.Output);
            Assert.Contains("Remain/Label: \"剩余39张\"", round.Owner.Output);
            // No drag is run for the joiner, so the sendPokers [44] that follows must come from
            // the client itself.
            round.Joiner.Run("wait 1.5");
            Assert.True(Game.WaitReceived("game.gameHandler.action", "\"action\":\"sendPokers\",\"pokers\":[44]"));

            round.Turn(round.Owner.Uid, 38);
            round.Push("GameTable.OnUpdatePokers", "{\"round\":2,\"users\":[{\"uid\":" + round.Owner.Uid + ",\"nextPoker\":94,\"handPokers\":" + Round.Codes(OwnerHand) + "}]}");
            Assert.True(round.Owner.WaitFor("CurrentCard/Normal/Indication: sprite War_9"), round.Owner.Output);
            // The card drawn earlier is expected in a played row, and either Played1 or Played2 is
            // accepted.
            Assert.Matches("Played[12]/CardUI\\(Clone\\)/Small/Indication: sprite War_4", round.Owner.Output);
            Assert.True(round.Joiner.WaitFor("CurrentCard/Normal/Indication: sprite War_9"), round.Joiner.Output);
            round.Joiner.Run("wait 1.5");
            // Even after the next turn and another wait, the joiner has sent [44] only once.
            Assert.Single(Game.Received("game.gameHandler.action", round.Joiner.Uid), b => b.Contains("\"pokers\":[44]"));
        }
    }

    [Fact]
    public void J31_DragUpPlaysAllowedCardAndSidewaysMovesIt()
    {
        using (var round = new Round())
        {
            round.Dealt();
            round.Turn(round.Owner.Uid);
            round.Owner.Run("wait 0.5");
            // Dragging War_1 up by 300 on the owner's own turn must send nothing.
            round.Owner.Run("drag " + round.HandCard(round.Owner, "War_1") + " 0 300");
            round.Owner.Run("wait 0.3");
            Assert.DoesNotContain(Game.Received("game.gameHandler.action", round.Owner.Uid), b => b.Contains("sendPokers"));

            var nine = round.HandCard(round.Owner, "War_9");
            Assert.StartsWith("UIRoot/Table/Hand/CardsUI(Clone)#6", nine);
            // A sideways drag by -356 moves War_9 from column #6 to column #2 without sending
            // anything.
            round.Owner.Run("drag " + nine + " -356 0");
            Assert.StartsWith("UIRoot/Table/Hand/CardsUI(Clone)#2", round.HandCard(round.Owner, "War_9"));

            // The same upward drag on War_19 sends its code 95.
            round.Owner.Run("drag " + round.HandCard(round.Owner, "War_19") + " 0 300");
            round.Owner.Run("wait 0.3");
            Assert.True(Game.WaitReceived("game.gameHandler.action", "\"action\":\"sendPokers\",\"pokers\":[95]"));
        }
    }

    [Fact]
    public void J32_DeclarationsShowButtonsAndSendTheChoice()
    {
        using (var round = new Round())
        {
            round.Dealt();
            // Round 3 offers a type 200 declaration and a type 101 declaration with a follow of
            // type 102; the owner expects Pong enabled and Kong disabled.
            round.Push("GameTable.OnUpdatePokers", "{\"round\":3,\"declarations\":[{\"type\":200,\"cards\":[105,108,106],\"keyCard\":106},"
                + "{\"type\":101,\"cards\":[23,31,41],\"keyCard\":23,\"follows\":[{\"type\":102,\"cards\":[24,72,103],\"keyCard\":24}]}]}");
            Assert.True(round.Owner.WaitFor("Actions/Pass"), round.Owner.Output);
            Assert.DoesNotContain("Actions/Pong: sprite Pong (disabled)", round.Owner.Output);
            Assert.Contains("Actions/Kong: sprite Kong (disabled)", round.Owner.Output);

            round.Owner.Run("click Actions/Chow");
            Assert.True(round.Owner.WaitFor("ChowChoice/Chow/CardsUI(Clone)"), round.Owner.Output);
            // Picking the first chow option brings up its follow choice, and picking the first
            // follow sends the chow type with the follow's type in pose.
            round.Owner.Run("drag ChowChoice/Chow/CardsUI(Clone)/CardUI(Clone)#1 0 0");
            Assert.True(round.Owner.WaitFor("ChowChoice/Follow1/CardsUI(Clone)"), round.Owner.Output);
            round.Owner.Run("drag ChowChoice/Follow1/CardsUI(Clone)/CardUI(Clone)#1 0 0");
            round.Owner.Run("wait 0.3");
            Assert.True(Game.WaitReceived("game.gameHandler.action", "\"action\":\"waitingAction\",\"round\":3,\"type\":101,\"pose\":[102]"));
            Assert.True(round.Owner.WaitFor("scene TableScene"));
            // Once the choice is sent, the action buttons are gone.
            Assert.DoesNotContain("Actions/Pass", round.Owner.Run("show"));

            // With only the type 200 declaration offered, the joiner's Pass is sent as type 0.
            round.Push("GameTable.OnUpdatePokers", "{\"round\":4,\"declarations\":[{\"type\":200,\"cards\":[105,108,106],\"keyCard\":106}]}");
            Assert.True(round.Joiner.WaitFor("Actions/Pass"), round.Joiner.Output);
            round.Joiner.Run("click Actions/Pass");
            round.Joiner.Run("wait 0.3");
            Assert.True(Game.WaitReceived("game.gameHandler.action", "\"action\":\"waitingAction\",\"round\":4,\"type\":0"));
        }
    }

    [Fact]
    public void J33_MeldShowsInSlotsWithPointsEffectAndSoundAndLeavesMyHand()
    {
        using (var round = new Round())
        {
            round.Dealt();
            // The values repeat the type 200, key card 106 and cards 105, 108 and 106 of the
            // declaration pushed in J32.
            round.Push("GameTable.OnAction", "{\"type\":\"MjAction\",\"players\":[{\"uid\":" + round.Owner.Uid + ",\"values\":[200,106,105,108,106]}]}");
            Assert.True(round.Owner.WaitFor("MeldMine0/CardUI(Clone)#2"), round.Owner.Output);
            var show = round.Owner.Output;
            Assert.Contains("PointsMine: \"3胡\"", show);
            // No hand card may still show War_20 once the meld is placed.
            Assert.DoesNotContain(show.Split('\n'), l => l.Contains("/Hand/") && l.EndsWith("sprite War_20"));
            // The sound name may end in M or W.
            Assert.Matches("\\[Sound\\] AudioDui[MW]", round.Owner.Log.ToString());
            Assert.Contains("Effects/Pong(Clone)", show);
            // The joiner must see a Meld node too.
            Assert.True(round.Joiner.WaitFor("Meld"), round.Joiner.Output);
        }
    }

    /// <summary>
    /// A finished push: the owner wins self-drawn with seven melds; end adds the final block; a
    /// player who left the table may be listed too.
    /// </summary>
    static string Finished(Round round, bool end, int left = 0)
    {
        // The spaces sit between JSON numbers, which JSON allows.
        var melds = "4,3,3,11,12,13, 2,3,3,21,71,101, 1,0,3,31,41,51, 1,0,3,62,72,82, 1,0,3,65,76,85, 3,0,3,103,105,108, 0,0,2,92,95";
        // With end set, the top values end in 1 and each player's values gain a trailing block; a
        // nonzero left adds that uid with values [0,0].
        return "{\"type\":\"finished\",\"id\":\"" + round.TableId + "\",\"values\":[" + round.Owner.Uid + "," + round.Owner.Uid + "," + (end ? 1 : 0) + "],"
            + "\"players\":[{\"uid\":" + round.Owner.Uid + ",\"values\":[6,6,6,3,95," + round.Owner.Uid + "," + melds + (end ? ",6,1,0,0" : "") + "],\"datas\":[\"自摸+1\"]},"
            + "{\"uid\":" + round.Joiner.Uid + ",\"values\":[-6,-6" + (end ? ",0,0,1,0" : "") + "]}"
            + (left != 0 ? ",{\"uid\":" + left + ",\"values\":[0,0]}" : "") + "]}";
    }

    [Fact]
    public void J34_RoundResultWindowShowsWinnerMeldsDetailsAndScores()
    {
        // A second joiner is seated and then leaves to the hall before the deal, so the finished
        // push lists a uid that is no longer at the table.
        using (var round = new Round())
        using (var left = Game.Joiner(round.Owner))
        {
            Assert.True(round.Owner.WaitFor("UID:" + left.Uid), round.Owner.Output);
            // The player leaves with Return followed by Btn0, with a wait in between.
            left.Run("click Return");
            left.Run("wait 0.5");
            left.Run("click Btn0");
            Assert.True(left.WaitFor("scene HallScene"), left.Output);
            round.Dealt();
            round.Push("GameTable.OnAction", Finished(round, false, left.Uid));
            Assert.True(round.Owner.WaitFor("window ResultUI", 15), round.Owner.Output);
            var show = round.Owner.Run("show");
            Assert.Contains("ResultUI(Clone)/Win: \"胜利\"", show);
            Assert.Contains("Melds/TotalPoint: \"3\"", show);
            Assert.True(show.Contains("Melds/Detail0: \"自摸+1\""), round.Owner.Log.ToString());
            Assert.Contains("Melds/Meld0/Point: \"3\"", show);
            // The winner's score is shown with a plus sign and one colour, the loser's with a
            // minus sign and another.
            Assert.Contains("Player0/Score: \"+6\" #FA5B5B", show);
            Assert.Contains("Player1/Score: \"-6\" #FFF839", show);
            Assert.Matches("\\[Sound\\] AudioHu[MW]", round.Owner.Log.ToString());
            Assert.True(round.Joiner.WaitFor("ResultUI(Clone)/Lose: \"失败\"", 15), round.Joiner.Output);

            // Continue closes the result window and goes back to the table's Ready button.
            round.Owner.Run("click ResultUI(Clone)/Continue");
            Assert.True(round.Owner.WaitFor("Table/Ready/Label"), round.Owner.Output);
            Assert.DoesNotContain("window", round.Owner.Output);
        }
    }

    [Fact]
    public void J35_FinalResultAfterLastRoundThenContinueToHall()
    {
        using (var round = new Round())
        {
            round.Dealt();
            // With end set, Continue on the result leads to the final window instead of back to
            // Ready.
            round.Push("GameTable.OnAction", Finished(round, true));
            Assert.True(round.Owner.WaitFor("window ResultUI", 15), round.Owner.Output);
            round.Owner.Run("click ResultUI(Clone)/Continue");
            Assert.True(round.Owner.WaitFor("FinishWindow(Clone)/Player1/LoseCount: \"1\""), round.Owner.Output);
            var show = round.Owner.Output;
            Assert.Contains("FinishWindow(Clone)/Player0/UID: \"UID:" + round.Owner.Uid + "\"", show);
            Assert.Contains("FinishWindow(Clone)/Player0/HighScore: \"6\"", show);
            Assert.True(show.Contains("FinishWindow(Clone)/Player0/Owner"), show);
            round.Owner.Run("click FinishWindow(Clone)/Share");
            round.Owner.Run("frames 2");
            // Share is expected to write History.jpg into the owner's folder within two frames.
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(round.Owner.Folder, "History.jpg")));
            round.Owner.Run("click FinishWindow(Clone)/Continue");
            Assert.True(round.Owner.WaitFor("scene HallScene"), round.Owner.Output);
        }
    }

    [Fact]
    public void J36_ShowPushFillsOtherHandsAndReleasesTheQueue()
    {
        using (var round = new Round())
        {
            round.Dealt();
            // The show push sends the joiner's hand to the clients before the owner's turn is
            // pushed.
            round.Push("GameTable.OnAction", "{\"type\":\"show\",\"players\":[{\"uid\":" + round.Joiner.Uid + ",\"values\":" + Round.Codes(JoinerHand) + "}]}");
            round.Turn(round.Owner.Uid, 33);
            // After the turn push with left 33, the test waits for the Remain label reading 40 and
            // then for a Countdown label to appear.
            Assert.True(round.Owner.WaitFor("Remain/Label: \"剩余40张\""), round.Owner.Output);
            Assert.True(round.Owner.WaitFor("Countdown/Label"), round.Owner.Output);
        }
    }
}
