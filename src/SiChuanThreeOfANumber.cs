/*
 * Recognises three cards of one number that are not all identical, returned ordered with the key
 * card first.
 */
using System.Collections.Generic;

public class SiChuanThreeOfANumber : PlayCardsRule
{
    const int Length = 3;

    protected override PlayCardsType InitType()
    {
        return PlayCardsType.ThreeOfANumber;
    }

    public override PlayCards ParseCards(List<Card> cards, Card keyCard)
    {
        // Excluding IsSameCard leaves identical triples to SiChuanThreeOfAKind.
        if (cards.Count != Length || cards.IsSameCard() || !cards.IsSameNumberCard())
            return null;

        var orderedCards = this.OrderCards(cards);
        return new PlayCards(orderedCards.PreposeKeyCard(keyCard), this.Type, this.GetPlayCardsValue(orderedCards, keyCard), keyCard);
    }
}
