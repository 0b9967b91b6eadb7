/*
 * Turns table action messages from the server into client state and UI events. GameTableAction
 * reads the "type" field and passes the payload to a matching handler. Each handler reads the
 * players, values or datas arrays, updates the seat data on GameManager.GameTable.Current or this
 * instance, and posts a named GameMessage through GameManager.SendGameMessage for the UI. Values
 * arrive as flat positional lists, so the MJ and finished handlers read fields with a running
 * index and depend on the server's field order. After dispatch, the stored current network data is
 * cleared except for the "startHu" and "MjAction" types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

class GameCddTable : GameTableBase
{
    public GameCddTable(string id)
        : base(id)
    { }

    public GameCddTable(string id, GameTableConfigData config)
        : base(id, config)
    { }

    /// <summary>
    /// A type string that matches no case runs no handler and falls straight through to the network
    /// data clearing below.
    /// </summary>
    public override void GameTableAction(JsonObject data)
    {
        string type = data.Get<string>("type");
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
            case "MjAction":
                OnGameAction_MJ(data);
                break;
            case "bubble":
                OnGameAction_Bubble(data);
                break;
            case "location":
                OnGameAction_Location(data);
                break;
        }

        // The pending network data is kept for "startHu" and "MjAction" and cleared for every
        // other type, including unknown ones and ones with no case above.
        if (type != "startHu" && type != "MjAction")
        {
            GameManager.TableNetworkDatas.CurrentNetworkData = null;
        }
    }

    private void OnGameAction_Location(JsonObject data)
    {
        // Each entry's "doubles" array holds longitude at index 0 and latitude at index 1; an
        // empty array leaves that player's stored position unchanged.
        foreach (JsonObject player in data.GetArray("players"))
        {
            int uid = player.Get<int>("uid");
            var values = player.GetArray("doubles");
            if (values.Count == 0)
            {
                continue;
            }
            // The player info comes from the seat list; a uid that is not seated is skipped.
            var p = GameManager.GameTable.Current.GetPlayerInfo(uid);
            if (p == null)
            {
                continue;
            }
            p.Longitude = (double)values[0];
            p.Latitude = (double)values[1];

        }
        // OnLocation is sent once after the loop, even when no player was updated.
        GameManager.SendGameMessage("OnLocation");

    }

    /// <summary>
    /// Sends one OnBubble message per player. IntValue is the uid, the first datas entry becomes
    /// Message and the second becomes TargetKey; later entries are ignored, and without datas the
    /// message carries only the uid.
    /// </summary>
    private void OnGameAction_Bubble(JsonObject data)
    {
        
        var players = data.GetArray("players");
        if (players != null)
        {
           
            foreach (JsonObject player in players)
            {
                GameMessage message = new GameMessage("OnBubble");
                message.IntValue = player.Get<int>("uid");
                var bubble = player.GetArray("datas");
                if (bubble != null)
                {
                    for (int i = 0; i < bubble.Count; i++)
                    {
                        if(i == 0){
                            message.Message = (string)bubble[i];                        
                        }else if (i == 1){
                            message.TargetKey = (string)bubble[i];
                        }
                       
                    }
                }
                GameManager.SendGameMessage(message);
                
            }
        }

    }

    /// <summary>
    /// Reads a flat values list from the first player only: act, key card code, the group's cards
    /// (4 when act is 300, otherwise 3), then an optional bar count followed by that many triples
    /// of card codes. Example: [300, 5, 5, 5, 5, 5, 1, 7, 8, 9] gives a four-card group anchored on
    /// a code-5 card, then one bar group 7, 8, 9 anchored on its first card.
    /// </summary>
    private void OnGameAction_MJ(JsonObject data)
    {
        List<PlayCards> cards = new List<PlayCards>();
        JsonObject player0 = data.GetArray("players")[0] as JsonObject;
        var values = player0.GetArray("values");
        int act = (int)values[0];
        int keyCard = (int)values[1];
        int count = act == 300 ? 4 : 3;
        int idx = 2;
        List<Card> group = new List<Card>();
        Card anchorCard = null;
        for (int i = idx; i < (idx + count); ++i)
        {
            Card c1 = new Card((int)values[i]);
            group.Add(c1);
            // When several cards share the key code, the last one becomes the anchor; if none
            // matches, ParseCards receives a null anchor.
            if (c1.Code == keyCard)
            {
                anchorCard = c1;
            }
        }
        cards.Add(GameManager.Rule.ParseCards(group, anchorCard));
        // The bar section is optional and is read only when at least one more value follows the
        // main group.
        int barCountIdx = idx + count;
        if (values.Count >= barCountIdx + 1)
        {
            int bars = (int)values[barCountIdx];
            int firstBarIdx = barCountIdx + 1;
            for (int i = 0; i < bars; ++i)
            {
                int startIdx = firstBarIdx + i * 3;
                Card c1 = new Card((int)values[startIdx]);
                Card c2 = new Card((int)values[startIdx + 1]);
                Card c3 = new Card((int)values[startIdx + 2]);
                List<Card> barGroup = new List<Card>() { c1, c2, c3 };
                cards.Add(GameManager.Rule.ParseCards(barGroup, c1));
            }
        }
        GameManager.SendGameMessage(new GameMessage("OnAction")
        {
            IntValue = player0.Get<int>("uid"),
            ContextData = cards
        });
    }

    /// <summary>
    /// GetInstance is called before the first value is stored as GameManager.ChatRoomId; its return
    /// value is not kept.
    /// </summary>
    private void OnGameAction_ChatRoom(JsonObject data)
    {
        var values = data.GetArray("values");
        if (values != null)
        {
            gotye.GotyeAPI.GetInstance();

            int chatRoomId = (int)values[0];

            Debug.Log("id:" + chatRoomId);
            GameManager.ChatRoomId = chatRoomId;
        }

    }

    /// <summary>
    /// datas carries token, title and message in that order. The token is captured by both button
    /// callbacks, so either answer refers to the same vote.
    /// </summary>
    private void OnGameAction_Vote(JsonObject data)
    {
        var datas = data.GetArray("datas");
        if (datas != null)
        {
            string token = (string)datas[0];
            string title = (string)datas[1];
            string message = (string)datas[2];
            // The first button notifies the server with vote true and the second with vote false;
            // both use the game.gameHandler.action route.
            UIMessageBox.ShowMessageBox(title, message, new MessageBoxButtonData[] {
                new MessageBoxButtonData("确定", b => {

                    GameManager.Network.Notify("game.gameHandler.action").
                        Add("action", "vote").
                        Add("token", token).
                        Add("vote", true);
                }),
                new MessageBoxButtonData("取消", b => {
                     GameManager.Network.Notify("game.gameHandler.action").
                        Add("action", "vote").
                         Add("token", token).
                        Add("vote", false);
                })
            });

        }
    }


    /// <summary>
    /// Each player's datas holds an emoji type at index 0 and content at index 1, passed with the
    /// uid to GameChat.Play; players without datas are skipped.
    /// </summary>
    private void OnGameAction_Emoji(JsonObject data)
    {
        var players = data.GetArray("players");
        if (players != null)
        {
            foreach (JsonObject player in players)
            {
                int uid = player.Get<int>("uid");
                var emojis = player.GetArray("datas");
                if (emojis != null)
                {
                    string type = (string)emojis[0];
                    string content = (string)emojis[1];
                    GameManager.GameChat.Play(uid, type, content);
                }
            }

        }

    }


    /// <summary>
    /// Marks seated players ready. HasReady is overwritten on each loop pass, so only the last
    /// value in a player's list counts: [0, 1] means ready and [1, 0] means not ready.
    /// </summary>
    private void OnGameAction_Ready(JsonObject data)
    {
        var players = data.GetArray("players");
        if (players != null)
        {
            foreach (JsonObject player in players)
            {
                int uid = player.Get<int>("uid");

                GameInfoData info = GameManager.GameTable.Current.GameInfo.FirstOrDefault(p => p.UID == uid);
                if (info != null)
                {
                    var values = player.GetArray("values");
                    if (values != null)
                    {
                        foreach (int v in values)
                        {
                            info.HasReady = (v == 1);

                        }
                    }
                }

            }
        }

        // OnReady is posted even when the players array is absent.
        GameMessage message = new GameMessage("OnReady");
        GameManager.SendGameMessage(message);

    }


    /// <summary>
    /// Builds a ResultData from the round-end message. The player info refresh for the local
    /// profile runs before the table id check, so it happens even when the message names another
    /// table.
    /// </summary>
    private void OnGameAction_Finished(JsonObject data)
    {
        GameManager.Players.GetPlayerInfoFromServer(GameManager.MyProfile.UID);

        string tableId = data.Get<string>("id");
        if (tableId != GameManager.GameTable.Current.Id)
        {
            return;
        }
        var result = new ResultData();
        // The table-level values are winner uid, banker uid and an end flag, where any nonzero
        // flag means the whole match is over.
        var ds = data.GetArray("values").Select(x => (int)x).ToList();
        result.WinnerUid = ds[0];
        result.BankerUid = ds[1];
        result.End = ds[2] == 0 ? false : true;
        result.PlayerResults = new List<PlayerResultData>();
        //玩家
        foreach (JsonObject player in data.GetArray("players"))
        {
            PlayerResultData pd = new PlayerResultData();
            pd.UID = player.Get<int>("uid");
            pd.Host = pd.UID == GameManager.GameTable.Current.OwnerUid;

            // Each player's values start with round score and total score. The winner's extra
            // fields and then the final-summary fields follow, read through the shared vIdx
            // cursor.
            var playerValues = player.GetArray("values").Select(x => (int)x).ToList();
            int vIdx = 0;
            pd.Score = playerValues[vIdx++];
            pd.TotalScore = playerValues[vIdx++];
            // GetGameInfo returns null for a uid that is not seated; only a seat keeps the score.
            var gameInfo = GetGameInfo(pd.UID);
            if (gameInfo != null)
            {
                // The seat's shown score becomes the running total, not the round score.
                gameInfo.Score = pd.TotalScore;
            }


            if (pd.UID == result.WinnerUid)
            {
                //赢家单局积分
                pd.SingleScore = playerValues[vIdx++];
                //赢家得分系数
                pd.TotalPoint = playerValues[vIdx++];
                //最后胡牌
                pd.KeyCardCodeOfWin = playerValues[vIdx++];
                //点炮玩家
                pd.LoserUID = playerValues[vIdx++];
                //胡牌组合
                pd.Melds = new List<ResultMeld>();
                // The winner block holds exactly seven melds, each encoded as type, point, card
                // count, then that many card codes. For example 2, 10, 3, 11, 12, 13 is type 2
                // worth 10 with cards 11, 12 and 13.
                for (int i = 0; i < 7; ++i)
                {
                    ResultMeld rd = new ResultMeld();
                    rd.Type = playerValues[vIdx++];
                    rd.Point = playerValues[vIdx++];
                    int cardLength = playerValues[vIdx++];
                    rd.CardCodes = new List<int>();
                    for (int j = 0; j < cardLength; ++j)
                    {
                        rd.CardCodes.Add(playerValues[vIdx++]);
                    }
                    pd.Melds.Add(rd);
                }

                //加分细节
                pd.ScoreDetails = new List<string>();
                foreach (string details in player.GetArray("datas"))
                {
                    pd.ScoreDetails.Add(details);
                }

            }

            //总结算
            if (result.End == true)
            {
                // Final fields are read only at match end. For a non-winner they follow the two
                // scores directly; for the winner they follow the seven melds, so the cursor
                // position differs per player.
                pd.FinalData = new FinalResultData();
                pd.FinalData.UID = pd.UID;
                pd.FinalData.MaxScore = playerValues[vIdx++];
                pd.FinalData.WinCount = playerValues[vIdx++];
                pd.FinalData.LoseCount = playerValues[vIdx++];
                pd.FinalData.TotalScore = pd.TotalScore;
                pd.FinalData.Prize = playerValues[vIdx++];
            }

            result.PlayerResults.Add(pd);
        }





        // The result is stored on GameManager before OnShowResult is posted and is also passed as
        // the message context.
        GameManager.GameResult = result;
        GameMessage message = new GameMessage("OnShowResult") { ContextData = result };
        GameManager.SendGameMessage(message);
    }

    /// <summary>
    /// Only forwards an OnRestart message; the payload is not read.
    /// </summary>
    private void OnGameAction_Restart(JsonObject data)
    {
        GameMessage message = new GameMessage("OnRestart");
        GameManager.SendGameMessage(message);
    }

    /// <summary>
    /// Rebuilds the shown hand of every other seated player from the codes in values, each cast to
    /// byte before building the Card. The local player's entry changes no data but still posts
    /// OnShowPokers with that uid.
    /// </summary>
    private void OnGameAction_Show(JsonObject data)
    {
        var players = data.GetArray("players");
        if (players != null)
        {
            foreach (JsonObject player in players)
            {
                int uid = player.Get<int>("uid");
                if (uid != GameManager.MyProfile.UID)
                {
                    GameInfoData info = GameManager.GameTable.Current.GameInfo.FirstOrDefault(p => p.UID == uid);
                    if (info != null)
                    {
                        info.HandPokers = new List<Card>();
                        var cards = player.GetArray("values");
                        if (cards != null)
                        {
                            foreach (int code in cards)
                            {
                              
                                info.HandPokers.Add(new Card((byte)code));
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
