/*
 * Holds one play: its cards, PlayCardsType, value and optional key card, all set when it is
 * constructed.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayCards
{
    public PlayCards(List<Card> cards, PlayCardsType type, int value, Card keyCard = null)
    {
        Cards = cards;
        Type = type;
        Value = value;
        KeyCard = keyCard;
    }

    public List<Card> Cards { get; private set; }

    public PlayCardsType Type { get; private set; }

    public int Value { get; private set; }

    public Card KeyCard { get; private set; }

    /// <summary>
    /// Two plays are equal when their type, value and key card match and their cards match pair by
    /// pair in order, so the same cards in a different order are not equal. object.Equals lets a
    /// null key card match only another null.
    /// </summary>
    public override bool Equals(object obj)
    {
        var c = obj as PlayCards;
        if (c == null)
        {
            return base.Equals(obj);
        }

        if (this.Type != c.Type) { return false; }
        if (this.Value != c.Value) { return false; }
        if (!object.Equals(this.KeyCard, c.KeyCard)) { return false; }
        if (this.Cards.Count != c.Cards.Count) { return false; }
        for (int i = 0; i < this.Cards.Count; i++)
        {
            if (!Cards[i].Equals(c.Cards[i]))
            {
                return false;
            }
        }
        return true;
    }
}
