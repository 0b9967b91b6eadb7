/*
 * Recognises four identical cards and scores them for the SiChuan rule set.
 */
using System.Collections.Generic;
using System.Linq;

public class SiChuanFourOfAKind : PlayCardsRule
{
    const int Length = 4;

    protected override PlayCardsType InitType()
    {
        return PlayCardsType.FourOfAKind;
    }

    public override PlayCards ParseCards(List<Card> cards, Card keyCard)
    {
        if (cards.Count != Length || !cards.IsSameCard())
            return null;

        return new PlayCards(cards, this.Type, this.GetPlayCardsValue(cards, keyCard), keyCard);
    }

    /// <summary>
    /// 获取价值。按同一数字的牌值大小分四种价值等级。
    /// </summary>
    /// <param name="orderedCards">顺序牌列表。</param>
    /// <param name="keyCard">关键牌，上家牌中的关键牌。</param>
    /// <returns>返回牌组的价值。</returns>
    protected override int GetPlayCardsValue(List<Card> orderedCards, Card keyCard)
    {
        // Starts at 6, adds 3 for Big cards and 3 when there is no key card, giving 6 or 9 for
        // Little and 9 or 12 for Big; e.g. four Big cards with no key card score 12.
        int value = 6;
        if (orderedCards.First().Type == CardType.Big)
            value += 3;

        if (keyCard == null)
            value += 3;

        return value;
    }
}
