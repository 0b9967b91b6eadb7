/*
 * Checks entering and using a table from the client side: creating and resuming a room, joining by
 * typed keys, keypad or room history, the title bar, filling seats, readiness, the turn countdown,
 * leaving and kicking. Each test compares the client's rendered output with the server's table
 * from Game.TableOf. Seat names are read from output lines as their third slash-separated part.
 */
using System.IO;
using System.Linq;
using Xunit;

// Enter a table: J7-J9, J25-J28, J40, J43.
public class TableTests
{
    [Fact]
    public void J7_CreateRoomSeatsOwnerAndKeepsItInHistory()
    {
        using (var owner = Game.Owner())
        {
            var table = Game.TableOf(owner);
            // The creator is the table's owner and sees itself at Seat0 with the owner mark.
            Assert.Equal(owner.Uid, table.OwnerUid);
            Assert.Contains("Seat0/Info/UID: \"UID:" + owner.Uid + "\"", owner.Output);
            Assert.Contains("Seat0/Owner", owner.Output);
            // After the room is created, the owner's card8 entry in server state is 1.
            Assert.Equal(1, Game.Server.State.Accounts.First(a => a.Uid == owner.Uid).Cards["card8"]);
            // The room id is also written to the RoomHistory file in the client's folder, prefixed
            // with @.
            Assert.Contains("@" + table.Id, File.ReadAllText(Path.Combine(owner.Folder, "RoomHistory")));
        }
    }

    [Fact]
    public void J8_OwnerResumesOwnRoomFromHall()
    {
        using (var owner = Game.Owner())
        {
            // Leaving for now with Btn0 returns to the hall, where the create button switches to
            // sprite Hall_Bt2-1 and leads back into the same room.
            owner.Run("click Return");
            Assert.True(owner.WaitFor("是否暂时离开房间？"), owner.Output);
            owner.Run("click Btn0");
            Assert.True(owner.WaitFor("CreateRoom: sprite Hall_Bt2-1"), owner.Output);
            owner.Run("click CreateRoom");
            Assert.True(owner.WaitFor("Seat0/Info/Name"), owner.Output);
            Assert.Contains("Title/RoomId: \"" + Game.TableOf(owner).Id + "\"", owner.Output);
        }
    }

    [Fact]
    public void J9_JoinByKeypadKeyboardAndHistory()
    {
        using (var owner = Game.Owner())
        using (var joiner = Game.InHall())
        {
            var id = Game.TableOf(owner).Id;
            joiner.Run("click JoinRoom");
            joiner.Run("wait 0.3");
            // Six zeros typed on the keyboard show in the code boxes and are blank again after 1.5
            // s, as Code0 shows.
            foreach (var digit in "000000")
                joiner.Run("key Alpha" + digit);
            Assert.True(joiner.WaitFor("Code0: \"0\""), joiner.Output);
            joiner.Run("wait 1.5");
            Assert.Contains("Code0: \" \"", joiner.Run("show"));

            // Clicking the keypad digits of the real id joins the table.
            foreach (var digit in id)
                joiner.Run("click Key" + digit);
            Assert.True(joiner.WaitFor("Seat0/Info/Name"), joiner.Output);
            joiner.Run("click Return");
            joiner.Run("wait 0.5");
            joiner.Run("click Btn0");
            Assert.True(joiner.WaitFor("scene HallScene"), joiner.Output);

            // After leaving, the room appears as the first history entry in the join window, and
            // clicking Room0 joins it even after Key1 was pressed.
            joiner.Run("click JoinRoom");
            Assert.True(joiner.WaitFor("Room0/RoomId: \"房号：" + id + "\""), joiner.Output);
            joiner.Run("click Key1");
            joiner.Run("click Room0");
            Assert.True(joiner.WaitFor("Seat0/Info/Name"), joiner.Output);
        }
    }

    [Fact]
    public void J25_TableShowsRoomRoundAndType()
    {
        using (var owner = Game.Owner())
        {
            var show = owner.Run("show");
            Assert.Contains("Title/RoomId: \"" + Game.TableOf(owner).Id + "\"", show);
            // A fresh table shows round 1 of 8 and its type label.
            Assert.Contains("Title/Step: \"第1/8局\"", show);
            Assert.Contains("Table/Type: \"吃瞟\"", show);
        }
    }

    [Fact]
    public void J26_SeatsFillWithNamesAndOfflineSignAndInviteUntilFull()
    {
        using (var owner = Game.Owner())
        {
            // The invite button shows while seats are free and is gone once two others have
            // joined; a player who quits is then shown with the Offline sprite.
            Assert.Contains("Table/Invite", owner.Output);
            using (var second = Game.Joiner(owner))
            using (var third = Game.Joiner(owner))
            {
                Assert.True(owner.WaitFor("UID:" + third.Uid), owner.Output);
                Assert.Contains("UID:" + second.Uid, owner.Output);
                Assert.DoesNotContain("Table/Invite", owner.Output);
                third.Run("quit");
                Assert.True(owner.WaitFor("/Offline: sprite Offline"), owner.Output);
            }
        }
    }

    [Fact]
    public void J27_ReadyShowsIconAndHidesButton()
    {
        using (var owner = Game.Owner())
        using (var joiner = Game.Joiner(owner))
        {
            Assert.Contains("Table/Ready/Label: \"准备\"", joiner.Output);
            // After the joiner clicks ready, its own Seat0 shows Ready and its button hides; the
            // owner sees a Ready sprite but keeps its own button.
            joiner.Run("click Table/Ready");
            Assert.True(joiner.WaitFor("Seat0/Ready: sprite Ready"), joiner.Output);
            Assert.DoesNotContain("Table/Ready/Label", joiner.Output);
            Assert.True(owner.WaitFor("/Ready: sprite Ready"), owner.Output);
            Assert.Contains("Table/Ready/Label", owner.Output);
        }
    }

    [Fact]
    public void J28_StatePushShowsTurnAndCountdown()
    {
        using (var owner = Game.Owner())
        {
            // A state push with playingUid set to the owner marks the owner's seat as on turn and
            // starts the countdown at playingTimeLeft; 2 s later 15 has become 13.
            Game.Server.HandleInput("GameTable.OnUpdateTableState {\"playingUid\":" + owner.Uid + ",\"playingTimeLeft\":15,\"playingState\":20,\"round\":1,\"zuid\":" + owner.Uid + ",\"left\":40}");
            Assert.True(owner.WaitFor("Seat0/Turn"), owner.Output);
            Assert.Contains("Countdown/Label: \"15\"", owner.Output);
            owner.Run("wait 2");
            Assert.Contains("Countdown/Label: \"13\"", owner.Run("show"));
        }
    }

    [Fact]
    public void J40_LeaveAfterConfirmGoesToHall()
    {
        using (var owner = Game.Owner())
        using (var joiner = Game.Joiner(owner))
        {
            joiner.Run("click Return");
            Assert.True(joiner.WaitFor("是否暂时离开房间？"), joiner.Output);
            // Btn1 cancels and keeps the joiner at the table; Btn0 on the second try leaves, and
            // the server then no longer lists the joiner among the seats.
            joiner.Run("click Btn1");
            joiner.Run("wait 0.5");
            Assert.Contains("scene TableScene", joiner.Run("show"));
            joiner.Run("click Return");
            joiner.Run("wait 0.5");
            joiner.Run("click Btn0");
            Assert.True(joiner.WaitFor("scene HallScene"), joiner.Output);
            Assert.DoesNotContain(joiner.Uid, Game.TableOf(owner).Seats);
        }
    }

    [Fact]
    public void J43_PlayerCardAndOwnersKick()
    {
        using (var owner = Game.Owner())
        using (var joiner = Game.Joiner(owner))
        {
            Assert.True(joiner.WaitFor("UID:" + owner.Uid), joiner.Output);
            // Same seat lookup as elsewhere: the third slash-separated part of the first line
            // naming the owner's uid.
            var ownerSeat = joiner.Output.Split('\n').First(l => l.Contains("UID:" + owner.Uid)).Split('/')[2];
            joiner.Run("click " + ownerSeat + "/Avatar");
            Assert.True(joiner.WaitFor("UserInfoWindow(Clone)/UID: \"UID:" + owner.Uid + "\""), joiner.Output);
            joiner.Run("click Kick");
            joiner.Run("wait 0.5");
            // A kick from a player who does not own the table has no effect: the owner keeps its
            // seat.
            Assert.Contains(owner.Uid, Game.TableOf(owner).Seats);

            Assert.True(owner.WaitFor("UID:" + joiner.Uid), owner.Output);
            var joinerSeat = owner.Output.Split('\n').First(l => l.Contains("UID:" + joiner.Uid)).Split('/')[2];
            owner.Run("click " + joinerSeat + "/Avatar");
            Assert.True(owner.WaitFor("UserInfoWindow(Clone)/IP"), owner.Output);
            owner.Run("click Kick");
            owner.Run("wait 0.3");
            // The owner's kick sends the joiner back to the hall.
            Assert.True(joiner.WaitFor("scene HallScene"), joiner.Output);
        }
    }
}
