using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Reading and writing helpers for the server's JSON messages.
/// </summary>
public static class JsonObjectUtility
{
    /// <summary>
    /// A missing key, a null object or a value that does not convert gives default(T); numbers are
    /// converted to the asked numeric type.
    /// </summary>
    public static T Get<T>(this JsonObject obj, string key)
    {
        object value;
        if (obj == null || !obj.TryGetValue(key, out value) || value == null)
        {
            return default(T);
        }
        if (value is T)
        {
            return (T)value;
        }
        try
        {
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
        catch
        {
            return default(T);
        }
    }

    /// <summary>
    /// Null when the key is missing or holds no array.
    /// </summary>
    public static JsonArray GetArray(this JsonObject obj, string key)
    {
        return obj.Get<JsonArray>(key);
    }

    /// <summary>
    /// Null when the key is missing or holds no object.
    /// </summary>
    public static JsonObject GetJsonObject(this JsonObject obj, string key)
    {
        return obj.Get<JsonObject>(key);
    }

    /// <summary>
    /// The sub-object's fields are the camelCase names of PlayerInfoData's properties; "cards" is a
    /// list of {cardType, cost, round, value}. Null when the key is missing.
    /// </summary>
    public static PlayerInfoData GetPlayerInfoData(this JsonObject obj, string key)
    {
        var player = obj.GetJsonObject(key);
        return player == null ? null : ToPlayerInfoData(player);
    }

    internal static PlayerInfoData ToPlayerInfoData(JsonObject player)
    {
        var info = new PlayerInfoData(player.Get<int>("uid"))
        {
            NickName = player.Get<string>("nickName"),
            AvatarUrl = player.Get<string>("avatarUrl"),
            Level = player.Get<int>("level"),
            IsMale = player.Get<bool>("isMale"),
            Money = player.Get<long>("money"),
            IP = player.Get<string>("ip"),
            Latitude = player.Get<double>("latitude"),
            Longitude = player.Get<double>("longitude"),
        };
        var cards = player.GetArray("cards");
        if (cards != null)
        {
            foreach (JsonObject card in cards)
            {
                info.Cards.Add(new RoomCardData
                {
                    CardType = card.Get<string>("cardType"),
                    Cost = card.Get<int>("cost"),
                    Round = card.Get<int>("round"),
                    Value = card.Get<int>("value"),
                });
            }
        }
        return info;
    }

    /// <summary>
    /// A reply is OK when its "code" is 200.
    /// </summary>
    public static bool IsOK(this JsonObject obj)
    {
        return obj.IsOK(200);
    }

    public static bool IsOK(this JsonObject obj, int code)
    {
        return obj != null && obj.Get<int>("code") == code;
    }

    /// <summary>
    /// A new object holding the one pair.
    /// </summary>
    public static JsonObject Append(string key, object value)
    {
        return new JsonObject { { key, value } };
    }

    public static JsonArray ToJsonArray<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
    {
        var array = new JsonArray();
        array.AddRange(source.Select(x => (object)selector(x)));
        return array;
    }
}
