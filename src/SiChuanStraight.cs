/*
 * Recognises three cards forming a straight and returns them ordered with the key card moved to
 * the front.
 */
using System.Collections.Generic;

public class SiChuanStraight : PlayCardsRule
{
    const int Length = 3;

    protected override PlayCardsType InitType()
    {
        return PlayCardsType.Straight;
    }

    public override PlayCards ParseCards(List<Card> cards, Card keyCard)
    {
        if (cards.Count != Length || !cards.IsStraight())
            return null;

        // The value comes from the ordered list before PreposeKeyCard rearranges it.
        var orderedCards = this.OrderCards(cards);
        return new PlayCards(orderedCards.PreposeKeyCard(keyCard), this.Type, this.GetPlayCardsValue(orderedCards, keyCard), keyCard);
    }
}
