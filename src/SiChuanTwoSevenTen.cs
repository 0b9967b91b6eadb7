/*
 * Recognises the three-card 2, 7, 10 combination as judged by IsTwoSevenTen, returned ordered with
 * the key card first.
 */
using System.Collections.Generic;
using System.Linq;

public class SiChuanTwoSevenTen : PlayCardsRule
{
    const int Length = 3;

    protected override PlayCardsType InitType()
    {
        return PlayCardsType.TwoSevenTen;
    }

    public override PlayCards ParseCards(List<Card> cards, Card keyCard)
    {
        if (cards.Count != Length || !cards.IsTwoSevenTen())
            return null;

        var orderedCards = this.OrderCards(cards);
        return new PlayCards(orderedCards.PreposeKeyCard(keyCard), this.Type, this.GetPlayCardsValue(orderedCards, keyCard), keyCard);
    }

    /// <summary>
    /// 获取价值。按是大的还是小的分两种价值等级。
    /// </summary>
    /// <param name="orderedCards"></param>
    /// <param name="keyCard">关键牌。</param>
    /// <returns>返回牌组的价值。</returns>
    protected override int GetPlayCardsValue(List<Card> orderedCards, Card keyCard)
    {
        // The value depends only on the first card's type, 3 for Little and 6 for Big; the key
        // card has no effect, unlike in the triple and quad rules.
        return orderedCards.First().Type == CardType.Little ? 3 : 6;
    }
}
