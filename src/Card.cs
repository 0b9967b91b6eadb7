/*
 * Models a playing card decoded from an integer code, where the tens give its number and the units
 * say whether it is Little or Big. A card can also be built directly from a number and a type. It
 * can be compared, hashed and shown as a short label.
 */
using UnityEngine;

public class Card
{
    int _code;

    public Card(int code)
    {
        _code = code;
        Number = ParseNumber(code);
        Type = ParseType(code);
    }

    /// <summary>
    /// Code stays 0 for cards built this way.
    /// </summary>
    public Card(CardNumber number, CardType type)
    {
        Number = number;
        Type = type;
    }

    public int Code
    {
        get { return _code; }
    }

    public CardNumber Number { get; private set; }

    public CardType Type { get; private set; }

    /// <summary>
    /// Equality compares only Number and Type, never Code; GetHashCode follows it.
    /// </summary>
    public override bool Equals(object obj)
    {
        var e = obj as Card;
        // Anything that isn't a Card falls back to object's reference equality.
        if (e == null)
        {
            return base.Equals(obj);
        }

        if (Number == e.Number && Type == e.Type)
        {
            return true;
        }

        return false;

    }

    public override int GetHashCode()
    {
        return this.GetCardValueOfNumberFirst();
    }

    /// <summary>
    /// The tens give the number. Code 35 gives 3, so Three, and code 101 gives 10, so Ten. Any tens
    /// value outside 1 to 10 throws.
    /// </summary>
    CardNumber ParseNumber(int code)
    {
        switch (code / 10)
        {
            case 1: return CardNumber.One;
            case 2: return CardNumber.Two;
            case 3: return CardNumber.Three;
            case 4: return CardNumber.Four;
            case 5: return CardNumber.Five;
            case 6: return CardNumber.Six;
            case 7: return CardNumber.Seven;
            case 8: return CardNumber.Eight;
            case 9: return CardNumber.Nine;
            case 10: return CardNumber.Ten;
            default: throw new System.Exception("未知牌数。");
        }
    }

    /// <summary>
    /// Units 1 to 4 are Little and 5 to 8 are Big, so 35 is Big. A units digit of 0 or 9 throws.
    /// </summary>
    CardType ParseType(int code)
    {
        switch (code % 10)
        {
            case 1: case 2: case 3: case 4: return CardType.Little;
            case 5: case 6: case 7: case 8: return CardType.Big;
            default: throw new System.Exception("未知牌型。");
        }
    }

    public override string ToString()
    {
        // Assumes the number enum starts at 0.
        string t = Type == CardType.Little ? "小" : "大";
        int number = (int)Number + 1;
        return t + number;
    }


}
