/*
 * Handles table events pushed by the server for one game type. GameTableAction reads the event's
 * type string and dispatches to a handler. The handler either updates per-player state on the
 * current table and broadcasts a named GameMessage (OnReady, OnShowResult, OnRestart,
 * OnShowPokers), or acts directly (chat playback, vote dialog, chat room id). Players are matched
 * by uid in GameManager.GameTable.Current.GameInfo, and their values arrive as positional arrays
 * whose order each handler relies on.
 */
using System.Collections.Generic;
using System.Linq;
using gotye;
using UnityEngine;

class GameBhdzTable : GameTableBase
{
    static Dictionary<string, int> PokerOrder;

    public GameBhdzTable(string id) : base(id)
    {
    }
    public GameBhdzTable(string id, GameTableConfigData config) : base(id, config)
    {
    }

    /// <summary>
    /// Type values without a case skip dispatch and only get the clearing step below.
    /// </summary>
    public override void GameTableAction(JsonObject data)
    {
        var type = JsonObjectUtility.Get<string>(data, "type");
        switch (type)
        {
            case "show":
                OnGameAction_Show(data);
                break;
            case "restart":
                OnGameAction_Restart(data);
                break;
            case "finished":
                OnGameAction_Finished(data);
                break;
            case "ready":
                OnGameAction_Ready(data);
                break;
            case "emoji":
                OnGameAction_Emoji(data);
                break;
            case "vote":
                OnGameAction_Vote(data);
                break;
            case "chatRoom":
                OnGameAction_ChatRoom(data);
                break;
        }
        
        // Clears the stored current network data after every event except startHu and MjAction,
        // which keep it.
        if (type != "startHu" && type != "MjAction")
        {
            GameManager.TableNetworkDatas.CurrentNetworkData = null;
        }
    }


    /// <summary>
    /// Only the first entry of values is used, as the chat room id, and it must be an int.
    /// </summary>
    private void OnGameAction_ChatRoom(JsonObject data)
    {
        var chatRoom = data.GetArray("values");
        if (chatRoom != null)
        {
            GotyeAPI.GetInstance();
            int chatId = (int)chatRoom[0];
            Debug.Log("id:" + chatId);
            GameManager.ChatRoomId = chatId;
        }
    }


    /// <summary>
    /// "datas" is [token, remark, title], with remark shown as the message and title as the
    /// heading. The first button notifies game.gameHandler.action with vote true and the second
    /// with vote false, both with the same token.
    /// </summary>
    private void OnGameAction_Vote(JsonObject data)
    {
        var values = data.GetArray("datas");
        if (values != null)
        {
            var token = (string)values[0];
            var remark = (string)values[1];
            var title = (string)values[2];
            UIMessageBox.ShowMessageBox(remark, title, new MessageBoxButtonData("确定", (b) =>
            {
                GameManager.Network.Notify("game.gameHandler.action")
                .Add("action", "vote")
                .Add("token", token)
                .Add("vote", true);
            }), new MessageBoxButtonData("取消", (b) =>
            {
                GameManager.Network.Notify("game.gameHandler.action")
                .Add("action", "vote")
                .Add("token", token)
                .Add("vote", false);
            }));
        }
    }

    /// <summary>
    /// Each player's "datas" is [type, content], passed with the uid to GameChat.Play; players
    /// without datas are skipped.
    /// </summary>
    private void OnGameAction_Emoji(JsonObject data)
    {
        var players = data.GetArray("players");
        if (players != null)
        {
            foreach (JsonObject player in players)
            {
                var uid = JsonObjectUtility.Get<int>(player, "uid");
                var values = player.GetArray("datas");
                if (values != null)
                {
                    string stype = (string)values[0];
                    string scontent = (string)values[1];
                    GameManager.GameChat.Play(uid, stype, scontent);
                }
            }
        }
    }
    /// <summary>
    /// Each entry of a player's "values" overwrites HasReady, so only the last one counts; e.g. [1,
    /// 0] leaves the player not ready. Unknown uids are skipped, and OnReady is sent even when
    /// players is missing.
    /// </summary>
    private void OnGameAction_Ready(JsonObject data)
    {
        var players = data.GetArray("players");
        if (players != null)
        {
            foreach (JsonObject player in players)
            {
                var uid = JsonObjectUtility.Get<int>(player, "uid");
                var gameInfo = GameManager.GameTable.Current.GameInfo.FirstOrDefault(p => p.UID == uid);
                if (gameInfo != null)
                {
                    var values = player.GetArray("values");
                    if (values != null)
                    {
                        foreach (int value in values)
                        {
                            if (value == 1)
                            {
                                gameInfo.HasReady = true;
                            }
                            else
                            {
                                gameInfo.HasReady = false;
                            }

                        }
                    }
                }
            }
        }

        GameMessage message = new GameMessage("OnReady");
        GameManager.SendGameMessage(message);
    }

    /// <summary>
    /// Refreshes the local player's info from the server first, even for another table's result; a
    /// result whose id is not the current table's is then ignored.
    /// </summary>
    private void OnGameAction_Finished(JsonObject data)
    {
        GameManager.Players.GetPlayerInfoFromServer(GameManager.MyProfile.UID);
        if (JsonObjectUtility.Get<string>(data, "id") != GameManager.GameTable.Current.Id)
        {
            return;
        }
        BhdzResultData results = new BhdzResultData();
        // values is [winnerUid, endFlag]; any non-zero flag marks the final round, which adds
        // extra per-player fields below.
        var values = data.GetArray("values");
        if (values != null)
        {
            results.WinnerUid = (int)values[0];
            results.End = (int)values[1] == 0 ? false : true;
        }


        var players = data.GetArray("players");
        if (players != null)
        {
            foreach (JsonObject player in players)
            {
                PlayerBhdzResultData result = new PlayerBhdzResultData();
                result.UID = JsonObjectUtility.Get<int>(player, "uid");
                // Read with a running index: pokerLeft, that many card bytes, score, totalScore,
                // cardsIndex, finishedIndex, and on the final round maxScore, winCount, loseCount,
                // final totalScore and prize. E.g. with pokerLeft 2, the cards are at positions 1
                // and 2 and score is at 3.
                var playerValues = player.GetArray("values");
                if (playerValues != null)
                {
                    var index = 0;
                    var pokerLeft = (int)playerValues[index++];
                    result.PokerLeft = pokerLeft;
                    while (pokerLeft > 0)
                    {
                        result.HandPokers.Add(new Card((byte)(int)playerValues[index++]));
                        pokerLeft--;
                    }
                    result.Score = (int)playerValues[index++];
                    result.TotalScore = (int)playerValues[index++];
                    // The player's GameInfo score takes totalScore here; on the final round it is
                    // replaced by the final total below.
                    GetGameInfo(result.UID).Score = result.TotalScore;
                    result.CardsIndex = (int)playerValues[index++];
                    result.FinishedIndex =(int)playerValues[index++];
                    results.PlayerResults.Add(result);
                    if (results.End)
                    {
                        result.FinalData.UID = result.UID;
                        result.FinalData.MaxScore = (int)playerValues[index++];
                        result.FinalData.WinCount = (int)playerValues[index++];
                        result.FinalData.LoseCount = (int)playerValues[index++];
                        result.FinalData.TotalScore = (int)playerValues[index++];
                        GetGameInfo(result.UID).Score = result.FinalData.TotalScore;
                        result.FinalData.Prize = (int)playerValues[index++];
                    }
                }
            }
        }
        // The result is kept on GameManager and also sent in the message's ContextData.
        GameManager.GameResult = results;
        GameMessage message = new GameMessage("OnShowResult");
        message.ContextData = results;
        GameManager.SendGameMessage(message);
    }
    private void OnGameAction_Restart(JsonObject data)
    {
        GameMessage message = new GameMessage("OnRestart");
        GameManager.SendGameMessage(message);
    }
    /// <summary>
    /// For every listed player other than the local one, replaces HandPokers with the cards in
    /// "values", each int cast to a byte. OnShowPokers is sent for every listed player, including
    /// the local one, with the uid in IntValue.
    /// </summary>
    private void OnGameAction_Show(JsonObject data)
    {
        var players = data.GetArray("players");
        if (players != null)
        {
            foreach (JsonObject player in players)
            {
                var uid = JsonObjectUtility.Get<int>(player, "uid");
                if (uid != GameManager.MyProfile.UID)
                {
                    var gameInfo = GameManager.GameTable.Current.GameInfo.FirstOrDefault(p => p.UID == uid);
                    if (gameInfo != null)
                    {
                        // A new list is assigned, so earlier cards are dropped even when values is
                        // missing.
                        gameInfo.HandPokers = new List<Card>();
                        var values = player.GetArray("values");
                        if (values != null)
                        {
                            foreach (int value in values)
                            {
                                gameInfo.HandPokers.Add(new Card((byte)value));
                            }
                        }
                    }
                }
                GameMessage message = new GameMessage("OnShowPokers");
                message.IntValue = uid;
                GameManager.SendGameMessage(message);
            }
        }
    }
}
