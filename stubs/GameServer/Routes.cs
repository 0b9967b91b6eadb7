// Stand-in for the game's server (gate and connector): the route handlers. Each answers from the
// state in memory and the data file; billing always answers unpaid. What only a real game server
// decides (deals, draws, declarations, results) is typed on the input instead.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class Server
    {
        static JsonObject Ok()
        {
            return J.Of("code", 200);
        }

        static JsonObject Fail(string message)
        {
            return J.Of("code", 500, "message", message);
        }

        /// <summary>
        /// Runs after the reply of the current request is sent.
        /// </summary>
        void AfterReply(Action action)
        {
            _afterReply.Add(action);
        }

        JsonObject Request(Session session, string route, JsonObject body)
        {
            switch (route)
            {
                case "gate.gateHandler.entry":
                    return J.Of("code", 200, "ip", "127.0.0.1", "port", ConnectorPort, "tag", _tag);
                case "connector.gameHandler.init":
                    return Ok();
                case "connector.gameHandler.entry":
                    return Entry(session, body);
                case "connector.gameHandler.getUserAgreement":
                    return J.Of("code", 200, "ver", Data.AgreementVer, "text", Data.AgreementText);
                case "connector.gameHandler.getPlayerInfo":
                    return GetPlayerInfo(body);
                case "connector.gameHandler.getGameNews":
                    return GetGameNews();
                case "connector.gameHandler.buyRoomCard":
                    return BuyRoomCard(session, body);
                case "connector.gameHandler.getRecords":
                    return GetRecords(session, body);
                case "connector.gameHandler.bindParentId":
                    return BindParentId(session, body);
                case "connector.gameHandler.onFeedback":
                    return OnFeedback(session, body);
                case "connector.payHandler.getPayInfo":
                    return GetPayInfo(body);
                case "connector.payHandler.pay":
                    return J.Of("code", 500, "payId", J.Str(body, "payId") ?? "", "message", "未支付：支付由替身服务应答，不会付款");
                case "connector.gameHandler.createTable":
                    return CreateTable(session, body);
                case "connector.gameHandler.joinTable":
                    return JoinTable(session, body);
                case "connector.gameHandler.resumeTable":
                    return ResumeTable(session, body);
                case "connector.gameHandler.leaveTable":
                    return LeaveTable(session);
                case "game.gameHandler.action":
                    return GameAction(session, body);
                default:
                    // game.gameHandler.sendMessage and any other route: the client waits for a reply.
                    return Ok();
            }
        }

        void Notify(Session session, string route, JsonObject body)
        {
            // connector.gameHandler.handleOpenURL, onSession and onAdv are only recorded and printed.
            if (route == "game.gameHandler.action")
            {
                GameAction(session, body);
            }
        }

        Account Me(Session session)
        {
            return session.Uid != 0 ? State.Find(session.Uid) : null;
        }

        JsonObject Entry(Session session, JsonObject body)
        {
            var token = J.Str(body, "token") ?? "";
            Account account;
            if (token.StartsWith("guest:", StringComparison.Ordinal) && token.Length > 6)
            {
                account = State.Guest(token.Substring(6));
            }
            else if (token.StartsWith("wx:", StringComparison.Ordinal) && token.Length > 3)
            {
                // The WeChat sign-in does not read the reply's action: the hall comes as a push.
                account = State.Wx(token.Substring(3));
                AfterReply(() => Push(session, "OnGameActions", Acts(GotoAction("HallScene"))));
            }
            else
            {
                account = State.ByToken(token);
            }
            if (account == null)
            {
                return Fail("unknown token");
            }

            Session old;
            if (_byUid.TryGetValue(account.Uid, out old) && old != session)
            {
                old.Uid = 0;
                old.TableId = null;
            }
            session.Uid = account.Uid;
            session.TableId = null;
            _byUid[account.Uid] = session;
            account.Ip = session.Ip;

            Push(session, "OnGameActions", J.Of("acts", J.List(new object[] { PrefsAction(account) })));

            var cardsDef = new JsonArray();
            foreach (var kind in Data.CardKinds)
            {
                cardsDef.Add(J.Of("type", kind.Type, "cost", kind.Cost, "round", kind.Round));
            }
            var reply = J.Of("code", 200,
                "action", Actions.Make("goto", J.Of("scene", "HallScene")),
                "player", account.ToJson(Data),
                "cardsDef", cardsDef,
                "env", Actions.Make("env", J.Of("baseUrl", BaseUrl)),
                "newsVer", Data.NewsVer,
                "token", account.Token,
                "bindId", account.ParentId,
                "gotyeId", Data.GotyeId);
            var table = State.TableOf(account.Uid);
            if (table != null)
            {
                reply["tableId"] = table.Id;
            }
            return reply;
        }

        /// <summary>
        /// The prefs set at sign-in: Notice, scEqsHelp (the help text's URL), then the data file's
        /// prefs; parentId is the bound id once there is one.
        /// </summary>
        JsonObject PrefsAction(Account account)
        {
            var prefs = new JsonObject();
            prefs["Notice"] = Data.Notice;
            prefs["scEqsHelp"] = BaseUrl + Data.HelpFile;
            foreach (var pair in Data.Prefs)
            {
                prefs[pair.Key] = pair.Value;
            }
            if (account.ParentId != 0)
            {
                prefs["parentId"] = account.ParentId.ToString();
            }
            return PrefsAction(prefs);
        }

        static JsonObject PrefsAction(JsonObject prefs)
        {
            var data = J.Of("__type", "add", "__keys", J.List(prefs.Keys));
            foreach (var pair in prefs)
            {
                data[pair.Key] = pair.Value;
            }
            return Actions.Make("playerprefs", data);
        }

        static JsonObject GotoAction(string scene)
        {
            return Actions.Make("goto", J.Of("scene", scene));
        }

        static JsonObject ToastAction(string text)
        {
            return Actions.Make("toast", J.Of("title", text, "duration", 3000));
        }

        static JsonObject Acts(params JsonObject[] acts)
        {
            return J.Of("acts", J.List(acts));
        }

        JsonObject GetPlayerInfo(JsonObject body)
        {
            var account = State.Find(J.Int(body, "uid", 0));
            if (account == null)
            {
                return Fail("unknown uid");
            }
            return J.Of("code", 200, "player", account.ToJson(Data));
        }

        JsonObject GetGameNews()
        {
            var reply = J.Copy(Data.News);
            reply["code"] = 200;
            return reply;
        }

        JsonObject BuyRoomCard(Session session, JsonObject body)
        {
            var account = Me(session);
            if (account == null)
            {
                return Fail("not signed in");
            }
            var kind = Data.Kind(J.Str(body, "cardType"));
            var amount = J.Int(body, "amount", 0);
            if (kind == null || amount <= 0)
            {
                return Fail("bad card type or amount");
            }
            var price = (long)amount * kind.Cost;
            if (account.Money < price)
            {
                return Fail("金币不足");
            }
            account.Money -= price;
            account.Cards[kind.Type] += amount;
            return J.Of("code", 200, "money", account.Money, "cardType", kind.Type, "cards", account.Cards[kind.Type]);
        }

        JsonObject GetRecords(Session session, JsonObject body)
        {
            var account = Me(session);
            if (account == null)
            {
                return Fail("not signed in");
            }
            var records = State.RecordsOf(account);
            var total = 0;
            foreach (var record in records)
            {
                var results = J.Arr(record, "results") ?? new JsonArray();
                foreach (var result in results.OfType<JsonObject>().Where(r => J.Int(r, "uid", 0) == account.Uid))
                {
                    total += J.Int(result, "win", 0);
                }
            }
            var skip = Math.Max(0, J.Int(body, "skip", 0));
            var page = J.List(records.Skip(skip).Take(10));
            return J.Of("code", 200, "totalScore", total, "results", page);
        }

        JsonObject BindParentId(Session session, JsonObject body)
        {
            var account = Me(session);
            if (account == null)
            {
                return Fail("not signed in");
            }
            int id;
            if (!int.TryParse(J.Str(body, "id"), out id) || id == account.Uid || State.Find(id) == null)
            {
                return Fail("unknown id");
            }
            account.ParentId = id;
            var prefs = new JsonObject();
            prefs["parentId"] = id.ToString();
            AfterReply(() => Push(session, "OnGameActions", Acts(PrefsAction(prefs))));
            return J.Of("code", 200, "bindId", id);
        }

        JsonObject OnFeedback(Session session, JsonObject body)
        {
            var text = J.Str(body, "text") ?? "";
            State.Feedbacks.Add(session.Uid + ": " + text);
            Log("feedback " + session.Uid + ": " + text);
            return J.Of("code", 200, "action", ToastAction("感谢您的反馈！"));
        }

        JsonObject GetPayInfo(JsonObject body)
        {
            var payId = J.Str(body, "payId") ?? "";
            var info = J.Obj(Data.PayInfo, payId);
            if (info == null)
            {
                return Fail("unknown payId");
            }
            var reply = J.Copy(info);
            reply["code"] = 200;
            reply["payId"] = payId;
            return reply;
        }

        JsonObject CreateTable(Session session, JsonObject body)
        {
            var account = Me(session);
            if (account == null)
            {
                return Fail("not signed in");
            }
            var open = State.TableOf(account.Uid);
            if (open != null)
            {
                var refused = Fail("已有房间");
                refused["tableId"] = open.Id;
                return refused;
            }
            var kind = Data.Kind(J.Str(body, "cardType"));
            if (kind == null)
            {
                return Fail("unknown card type");
            }
            var type = J.Str(J.Obj(body, "config"), "type");
            if (type != "jwf")
            {
                type = "cp";
            }
            if (account.Cards[kind.Type] > 0)
            {
                account.Cards[kind.Type]--;
            }
            else if (J.Bool(body, "autoCard") && account.Money >= kind.Cost)
            {
                account.Money -= kind.Cost;
            }
            else
            {
                return Fail("房卡不足");
            }
            var table = State.NewTable(account, kind, type);
            State.Sit(table, account.Uid);
            AfterReply(() =>
            {
                // The client reads its changed cards or coins again.
                Push(session, "OnGameActions", Acts(Actions.Make("ruid", J.Of("uid", account.Uid.ToString()))));
                Enter(session, table);
            });
            return J.Of("code", 200, "tableId", table.Id, "tableInfo", table.Info);
        }

        JsonObject JoinTable(Session session, JsonObject body)
        {
            var account = Me(session);
            if (account == null)
            {
                return Fail("not signed in");
            }
            Table table;
            if (!State.Tables.TryGetValue(J.Str(body, "code") ?? "", out table))
            {
                return Fail("房间不存在");
            }
            var open = State.TableOf(account.Uid);
            if (open != null && open != table)
            {
                return Fail("已在其他房间");
            }
            if (!State.Sit(table, account.Uid))
            {
                return Fail("房间已满");
            }
            AfterReply(() => Enter(session, table));
            return J.Of("code", 200, "tableId", table.Id, "tableInfo", table.Info);
        }

        JsonObject ResumeTable(Session session, JsonObject body)
        {
            var account = Me(session);
            if (account == null)
            {
                return Fail("not signed in");
            }
            var table = State.TableOf(account.Uid);
            if (table == null || table.Id != J.Str(body, "tableId"))
            {
                return Fail("没有这个房间");
            }
            AfterReply(() => Enter(session, table));
            return J.Of("code", 200, "tableId", table.Id, "tableInfo", table.Info);
        }

        /// <summary>
        /// The owner keeps the seat (a leave for now, resumed from the hall); anyone else gives it
        /// up. The player goes back to the hall.
        /// </summary>
        JsonObject LeaveTable(Session session)
        {
            var account = Me(session);
            if (account == null)
            {
                return Fail("not signed in");
            }
            var table = State.TableOf(account.Uid);
            session.TableId = null;
            if (table != null)
            {
                if (account.Uid == table.OwnerUid)
                {
                    table.Users[table.SeatOf(account.Uid)]["isOffline"] = true;
                }
                else
                {
                    State.Stand(table, account.Uid);
                }
                if (State.Tables.ContainsKey(table.Id))
                {
                    PushPlayers(table);
                }
            }
            AfterReply(() => Push(session, "OnGameActions", Acts(GotoAction("HallScene"))));
            return Ok();
        }

        /// <summary>
        /// The client enters the table it is seated at: the table scene, the whole table, then the
        /// seats to everyone there. The init push carries the table's current pushCount (the next
        /// table push gets the one after).
        /// </summary>
        void Enter(Session session, Table table)
        {
            if (session.Closed || !State.Tables.ContainsKey(table.Id))
            {
                return;
            }
            var seat = table.SeatOf(session.Uid);
            if (seat < 0)
            {
                return;
            }
            table.Users[seat]["isOffline"] = false;
            session.TableId = table.Id;
            Push(session, "OnGameActions", Acts(GotoAction(Data.TableScene)));
            var body = InitTableState(table);
            body["pushCount"] = table.PushCount;
            Push(session, "GameTable.OnInitTableState", body);
            PushPlayers(table);
        }

        JsonObject InitTableState(Table table)
        {
            var players = new JsonArray();
            foreach (var uid in table.Seats)
            {
                var account = uid != 0 ? State.Find(uid) : null;
                players.Add(account != null ? account.ToJson(Data) : Account.EmptyJson());
            }
            var state = J.Copy(table.State);
            state["updateTime"] = J.NowMs();
            state["serverTime"] = J.NowMs();
            state["ownerUid"] = table.OwnerUid;
            return J.Of("id", table.Id, "type", table.Type, "step", table.Step, "maxStep", table.MaxStep,
                "players", players, "users", J.List(table.Users.Select(u => J.Copy(u))),
                "config", J.Copy(table.Config), "state", state);
        }

        /// <summary>
        /// GameTable.OnUpdatePlayers to everyone at the table: the seats in order, uid 0 for an empty
        /// one. It carries the current pushCount without raising it (the client does not queue it).
        /// </summary>
        void PushPlayers(Table table)
        {
            var players = new JsonArray();
            for (var i = 0; i < Table.SeatCount; i++)
            {
                var uid = table.Seats[i];
                var account = uid != 0 ? State.Find(uid) : null;
                var offline = uid != 0 && (J.Bool(table.Users[i], "isOffline") || !_byUid.ContainsKey(uid));
                players.Add(J.Of("uid", uid, "ip", account != null ? account.Ip ?? "" : "",
                    "score", J.Int(table.Users[i], "score", 0), "offline", offline ? 1 : 0));
            }
            PushTable(table, "GameTable.OnUpdatePlayers", J.Of("id", table.Id, "players", players), false);
        }

        /// <summary>
        /// A player's connection went: the seat is kept and shown offline.
        /// </summary>
        void OnOffline(Session session)
        {
            var table = State.TableOf(session.Uid);
            session.TableId = null;
            if (table != null)
            {
                table.Users[table.SeatOf(session.Uid)]["isOffline"] = true;
                PushPlayers(table);
            }
        }

        JsonObject GameAction(Session session, JsonObject body)
        {
            var account = Me(session);
            Table table;
            if (account == null || session.TableId == null || !State.Tables.TryGetValue(session.TableId, out table))
            {
                return Fail("not at a table");
            }
            var action = J.Str(body, "action") ?? "";
            switch (action)
            {
                case "kick":
                    return Kick(account, table, J.Int(body, "target", 0));
                case "ready":
                    {
                        var on = J.Str(body, "type") != "off";
                        table.Users[table.SeatOf(account.Uid)]["hasReady"] = on;
                        var player = J.Of("uid", account.Uid, "values", J.List(new object[] { on ? 1 : 0 }));
                        PushTable(table, "GameTable.OnAction", J.Of("type", "ready", "players", J.List(new object[] { player })), true);
                        return Ok();
                    }
                case "vote":
                    return Vote(account, table, body);
                case "checkLocation":
                    {
                        var players = new JsonArray();
                        foreach (var uid in table.Seats.Where(u => u != 0))
                        {
                            var seated = State.Find(uid);
                            players.Add(J.Of("uid", uid, "doubles", J.List(new object[] { seated.Longitude, seated.Latitude })));
                        }
                        PushTable(table, "GameTable.OnAction", J.Of("type", "location", "players", players), true);
                        return Ok();
                    }
                case "emoji":
                    {
                        var datas = J.List(new object[] { J.Str(body, "type") ?? "", J.Str(body, "id") ?? "" });
                        var player = J.Of("uid", account.Uid, "datas", datas);
                        PushTable(table, "GameTable.OnAction", J.Of("type", "emoji", "players", J.List(new object[] { player })), true);
                        return Ok();
                    }
                default:
                    // focus, checkState, waitingAction, sendPokers: recorded and printed; what
                    // follows them is typed on the input.
                    return Ok();
            }
        }

        JsonObject Kick(Account account, Table table, int target)
        {
            if (account.Uid != table.OwnerUid || target == account.Uid || table.SeatOf(target) < 0 || target == 0)
            {
                return Fail("不能踢出该玩家");
            }
            State.Stand(table, target);
            Session kicked;
            if (_byUid.TryGetValue(target, out kicked))
            {
                kicked.TableId = null;
                Push(kicked, "OnGameActions", Acts(GotoAction("HallScene"), ToastAction("您已被房主请出房间")));
            }
            PushPlayers(table);
            return Ok();
        }

        /// <summary>
        /// No token starts a dissolve vote; an answer is recorded. All seated players who are at
        /// the table answering yes dissolve it (everyone back to the hall); one no ends the vote.
        /// </summary>
        JsonObject Vote(Account account, Table table, JsonObject body)
        {
            var token = J.Str(body, "token");
            if (string.IsNullOrEmpty(token))
            {
                table.VoteToken = State.NewVoteToken(table);
                table.Votes.Clear();
                var datas = J.List(new object[] { table.VoteToken, "解散房间", account.NickName + " 申请解散房间，是否同意？" });
                PushTable(table, "GameTable.OnAction", J.Of("type", "vote", "datas", datas), true);
                return Ok();
            }
            var yes = J.Bool(body, "vote");
            State.VoteLog.Add(token + " " + account.Uid + " " + (yes ? "yes" : "no"));
            Log("vote " + token + " " + account.Uid + " " + (yes ? "yes" : "no"));
            if (token != table.VoteToken)
            {
                return Ok();
            }
            table.Votes[account.Uid] = yes;
            var sessions = AtTable(table);
            if (!yes)
            {
                table.VoteToken = null;
                foreach (var session in sessions)
                {
                    Push(session, "OnGameActions", Acts(ToastAction(account.NickName + " 不同意解散房间")));
                }
            }
            else if (sessions.All(s => table.Votes.ContainsKey(s.Uid) && table.Votes[s.Uid]))
            {
                State.Tables.Remove(table.Id);
                foreach (var session in sessions)
                {
                    session.TableId = null;
                    Push(session, "OnGameActions", Acts(GotoAction("HallScene"), ToastAction("房间已解散")));
                }
                Log("table " + table.Id + " dissolved");
            }
            return Ok();
        }
    }
}
