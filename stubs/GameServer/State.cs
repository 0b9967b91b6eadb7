// Stand-in for the game's server (gate and connector): what it keeps in memory (accounts, tables,
// feedback, votes) and the plain data it reads from data.json beside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GameServer
{
    /// <summary>
    /// Reading helpers for JsonObject values, tolerant of missing keys and of numbers boxed as
    /// Int32, Int64 or Double.
    /// </summary>
    static class J
    {
        public static object Get(JsonObject o, string key)
        {
            object value;
            return o != null && o.TryGetValue(key, out value) ? value : null;
        }

        public static string Str(JsonObject o, string key)
        {
            var value = Get(o, key);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static int Int(JsonObject o, string key, int fallback)
        {
            var value = Get(o, key);
            if (value == null || value is string && string.IsNullOrEmpty((string)value))
            {
                return fallback;
            }
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            try
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return fallback;
            }
        }

        public static double Dbl(JsonObject o, string key, double fallback)
        {
            var value = Get(o, key);
            return value == null ? fallback : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public static bool Bool(JsonObject o, string key)
        {
            var value = Get(o, key);
            if (value is bool)
            {
                return (bool)value;
            }
            return value != null && !(value is string) && Convert.ToInt32(value, CultureInfo.InvariantCulture) != 0;
        }

        public static JsonObject Obj(JsonObject o, string key)
        {
            return Get(o, key) as JsonObject;
        }

        public static JsonArray Arr(JsonObject o, string key)
        {
            return Get(o, key) as JsonArray;
        }

        /// <summary>
        /// A deep copy (through the text form, so numbers keep their boxing).
        /// </summary>
        public static JsonObject Copy(JsonObject o)
        {
            return JsonObject.Parse(o.ToString());
        }

        public static JsonObject Of(params object[] pairs)
        {
            var o = new JsonObject();
            for (var i = 0; i + 1 < pairs.Length; i += 2)
            {
                o[(string)pairs[i]] = pairs[i + 1];
            }
            return o;
        }

        public static JsonArray List(IEnumerable<object> items)
        {
            var array = new JsonArray();
            array.AddRange(items);
            return array;
        }

        public static long NowMs()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }

    public class CardKind
    {
        public string Type;
        public int Cost;
        public int Round;
        public int Start;
    }

    /// <summary>
    /// The data file, data.json, read from the server's base directory.
    /// </summary>
    public class GameData
    {
        public List<CardKind> CardKinds = new List<CardKind>();
        public long StartMoney;
        public int ConnectorPort;
        public int AgreementVer;
        public string AgreementText;
        public int NewsVer;
        public string Notice;
        public string HelpFile;
        public string AvatarFile;
        public string TableScene;
        public string GotyeId;
        public double Latitude;
        public double Longitude;
        public double LocationStep;
        internal JsonObject News;
        internal JsonObject Prefs;
        internal JsonObject PayInfo;
        internal JsonObject Records;
        internal JsonObject TableTypes;
        internal JsonObject TableConfig;

        public static GameData Load(string path)
        {
            var root = JsonObject.Parse(File.ReadAllText(path));
            var data = new GameData();
            var kinds = J.Arr(root, "roomCards") ?? new JsonArray();
            foreach (JsonObject kind in kinds)
            {
                data.CardKinds.Add(new CardKind
                {
                    Type = J.Str(kind, "type"),
                    Cost = J.Int(kind, "cost", 0),
                    Round = J.Int(kind, "round", 0),
                    Start = J.Int(kind, "start", 0)
                });
            }
            data.StartMoney = J.Int(root, "startMoney", 0);
            data.ConnectorPort = J.Int(root, "connectorPort", 3010);
            var agreement = J.Obj(root, "agreement");
            data.AgreementVer = J.Int(agreement, "ver", 0);
            data.AgreementText = J.Str(agreement, "text") ?? "";
            data.NewsVer = J.Int(root, "newsVer", 0);
            data.News = J.Obj(root, "news") ?? new JsonObject();
            data.Notice = J.Str(root, "notice") ?? "";
            data.HelpFile = J.Str(root, "helpFile") ?? "help.txt";
            data.AvatarFile = J.Str(root, "avatarFile") ?? "blank.png";
            data.Prefs = J.Obj(root, "prefs") ?? new JsonObject();
            data.PayInfo = J.Obj(root, "payInfo") ?? new JsonObject();
            data.Records = J.Obj(root, "records") ?? new JsonObject();
            data.TableScene = J.Str(root, "tableScene") ?? "TableScene";
            data.TableTypes = J.Obj(root, "tableTypes") ?? new JsonObject();
            data.TableConfig = J.Obj(root, "tableConfig") ?? new JsonObject();
            data.GotyeId = J.Str(root, "gotyeId") ?? "";
            var location = J.Obj(root, "location");
            data.Latitude = J.Dbl(location, "latitude", 0);
            data.Longitude = J.Dbl(location, "longitude", 0);
            data.LocationStep = J.Dbl(location, "step", 0);
            return data;
        }

        public CardKind Kind(string type)
        {
            return CardKinds.FirstOrDefault(k => k.Type == type);
        }
    }

    public class Account
    {
        public int Uid;
        public string NickName;
        public string AvatarUrl;
        public int Level;
        public bool IsMale;
        public long Money;
        public string Ip;
        public double Latitude;
        public double Longitude;
        public string Token;
        public int ParentId;
        /// <summary>
        /// Room cards owned per card kind.
        /// </summary>
        public Dictionary<string, int> Cards = new Dictionary<string, int>();

        /// <summary>
        /// The camelCase of the client's PlayerInfoData.
        /// </summary>
        internal JsonObject ToJson(GameData data)
        {
            var cards = new JsonArray();
            foreach (var kind in data.CardKinds)
            {
                int count;
                Cards.TryGetValue(kind.Type, out count);
                cards.Add(J.Of("cardType", kind.Type, "cost", kind.Cost, "round", kind.Round, "value", count));
            }
            return J.Of("uid", Uid, "nickName", NickName, "avatarUrl", AvatarUrl, "level", Level, "isMale", IsMale,
                "money", Money, "ip", Ip ?? "", "latitude", Latitude, "longitude", Longitude, "cards", cards);
        }

        /// <summary>
        /// What an empty seat holds.
        /// </summary>
        internal static JsonObject EmptyJson()
        {
            return J.Of("uid", 0, "nickName", "", "avatarUrl", "", "level", 0, "isMale", false, "money", 0,
                "ip", "", "latitude", 0.0, "longitude", 0.0, "cards", new JsonArray());
        }
    }

    /// <summary>
    /// A table of three seats. Users (GameInfoData per seat) and State (GameTableStateData) are
    /// kept in their push form; bodies typed on the input update them, so a player who enters
    /// later gets the table as it stands.
    /// </summary>
    public class Table
    {
        public const int SeatCount = 3;

        public string Id;
        public string Type;
        public string CardType;
        public int MaxStep;
        public int Step;
        public int OwnerUid;
        public string Info;
        /// <summary>
        /// The last pushCount given out.
        /// </summary>
        public int PushCount;
        /// <summary>
        /// The uid in each seat (0 = empty), in the server's seat order.
        /// </summary>
        public int[] Seats = new int[SeatCount];
        public string VoteToken;
        public Dictionary<int, bool> Votes = new Dictionary<int, bool>();
        internal JsonObject[] Users = new JsonObject[SeatCount];
        internal JsonObject State;
        internal JsonObject Config;

        public int SeatOf(int uid)
        {
            return Array.IndexOf(Seats, uid);
        }

        public bool IsEmpty
        {
            get
            {
                return Seats.All(uid => uid == 0);
            }
        }

        internal static JsonObject EmptyUser(int uid)
        {
            return J.Of("uid", uid, "score", 0, "handPokers", new JsonArray(), "lastPokers", new JsonArray(),
                "sentPokers", new JsonArray(), "nextPoker", 0, "fixedPokers", new JsonArray(), "hasReady", false,
                "isOffline", false, "pokersLeft", 0, "finishedIndex", 0, "group", 0, "wineMode", 0);
        }
    }

    public class State
    {
        public readonly GameData Data;
        public readonly List<Account> Accounts = new List<Account>();
        public readonly Dictionary<string, Table> Tables = new Dictionary<string, Table>();
        /// <summary>
        /// Feedback texts as "uid: text".
        /// </summary>
        public readonly List<string> Feedbacks = new List<string>();
        /// <summary>
        /// Votes as "token uid yes|no".
        /// </summary>
        public readonly List<string> VoteLog = new List<string>();
        readonly Dictionary<string, Account> _byDevice = new Dictionary<string, Account>();
        readonly Dictionary<string, Account> _byWx = new Dictionary<string, Account>();
        readonly Random _random = new Random();
        int _nextUid = 1001;
        int _nextVote = 1;

        public State(GameData data)
        {
            Data = data;
        }

        public Account Find(int uid)
        {
            return Accounts.FirstOrDefault(a => a.Uid == uid);
        }

        public Account ByToken(string token)
        {
            return string.IsNullOrEmpty(token) ? null : Accounts.FirstOrDefault(a => a.Token == token);
        }

        public Account Guest(string deviceId)
        {
            return FindOrAdd(_byDevice, deviceId, "游客");
        }

        public Account Wx(string code)
        {
            return FindOrAdd(_byWx, code, "微信");
        }

        /// <summary>
        /// The account kept under that key, or a new one with that name prefix.
        /// </summary>
        Account FindOrAdd(Dictionary<string, Account> accounts, string key, string prefix)
        {
            Account account;
            if (!accounts.TryGetValue(key, out account))
            {
                account = NewAccount(prefix);
                accounts.Add(key, account);
            }
            return account;
        }

        Account NewAccount(string prefix)
        {
            var uid = _nextUid++;
            var account = new Account
            {
                Uid = uid,
                NickName = prefix + uid,
                AvatarUrl = Data.AvatarFile,
                Level = 1,
                IsMale = uid % 2 == 1,
                Money = Data.StartMoney,
                Latitude = Data.Latitude + (uid - 1001) * Data.LocationStep,
                Longitude = Data.Longitude + (uid - 1001) * Data.LocationStep,
                Token = "token-" + uid + "-" + Guid.NewGuid().ToString("N").Substring(0, 12)
            };
            foreach (var kind in Data.CardKinds)
            {
                account.Cards[kind.Type] = kind.Start;
            }
            Accounts.Add(account);
            return account;
        }

        /// <summary>
        /// The table where the player holds a seat, or null.
        /// </summary>
        public Table TableOf(int uid)
        {
            return Tables.Values.FirstOrDefault(t => t.SeatOf(uid) >= 0);
        }

        public Table NewTable(Account owner, CardKind kind, string type)
        {
            string id;
            do
            {
                id = _random.Next(100000, 1000000).ToString(CultureInfo.InvariantCulture);
            }
            while (Tables.ContainsKey(id));
            var table = new Table
            {
                Id = id,
                Type = type,
                CardType = kind.Type,
                MaxStep = kind.Round,
                Step = 1,
                OwnerUid = owner.Uid
            };
            var title = J.Str(Data.TableConfig, "title") ?? "";
            var typeName = J.Str(Data.TableTypes, type) ?? type;
            table.Info = title + " " + typeName + " " + kind.Round + "局";
            for (var i = 0; i < Table.SeatCount; i++)
            {
                table.Users[i] = Table.EmptyUser(0);
            }
            table.State = J.Of("playingUid", 0, "playingTimeLeft", 0, "updateTime", 0L, "playingState", 0, "round", 0,
                "serverTime", 0L, "ownerUid", owner.Uid, "zuid", owner.Uid, "zCard", 0, "left", 0, "waiting", false);
            table.Config = J.Of("title", title, "baseRatio", J.Int(Data.TableConfig, "baseRatio", 1),
                "baseTimer", J.Dbl(Data.TableConfig, "baseTimer", 15), "tableInfo", table.Info,
                "feedback", J.Str(Data.TableConfig, "feedback") ?? "", "dice", J.Int(Data.TableConfig, "dice", 0));
            Tables.Add(id, table);
            return table;
        }

        /// <summary>
        /// Puts the player in the first empty seat; false when the table is full.
        /// </summary>
        public bool Sit(Table table, int uid)
        {
            if (table.SeatOf(uid) >= 0)
            {
                return true;
            }
            var seat = table.SeatOf(0);
            if (seat < 0)
            {
                return false;
            }
            table.Seats[seat] = uid;
            table.Users[seat] = Table.EmptyUser(uid);
            return true;
        }

        /// <summary>
        /// Frees the player's seat; the table is dropped when no seat is held.
        /// </summary>
        public void Stand(Table table, int uid)
        {
            var seat = table.SeatOf(uid);
            if (seat >= 0)
            {
                table.Seats[seat] = 0;
                table.Users[seat] = Table.EmptyUser(0);
            }
            if (table.IsEmpty)
            {
                Tables.Remove(table.Id);
            }
        }

        public string NewVoteToken(Table table)
        {
            return "vote-" + table.Id + "-" + _nextVote++;
        }

        /// <summary>
        /// The player's records: those of the data file under "all" (where uid 0 stands for the
        /// player) and those under the player's uid.
        /// </summary>
        internal List<JsonObject> RecordsOf(Account account)
        {
            var list = new List<JsonObject>();
            foreach (var key in new[] { "all", account.Uid.ToString(CultureInfo.InvariantCulture) })
            {
                var records = J.Arr(Data.Records, key);
                if (records == null)
                {
                    continue;
                }
                foreach (JsonObject record in records)
                {
                    var copy = J.Copy(record);
                    if (J.Int(copy, "owner", -1) == 0)
                    {
                        copy["owner"] = account.Uid;
                    }
                    var results = J.Arr(copy, "results") ?? new JsonArray();
                    foreach (JsonObject result in results)
                    {
                        if (J.Int(result, "uid", -1) == 0)
                        {
                            result["uid"] = account.Uid;
                            result["nickName"] = account.NickName;
                            result["avatar"] = account.AvatarUrl;
                        }
                    }
                    list.Add(copy);
                }
            }
            return list;
        }
    }
}
