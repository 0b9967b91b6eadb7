/*
 * Recognises three identical cards and scores them by their type and by whether a key card came
 * with them.
 */
using System.Collections.Generic;
using System.Linq;

public class SiChuanThreeOfAKind : PlayCardsRule
{
    const int Length = 3;

    protected override PlayCardsType InitType()
    {
        return PlayCardsType.ThreeOfAKind;
    }

    public override PlayCards ParseCards(List<Card> cards, Card keyCard)
    {
        if (cards.Count != Length || !cards.IsSameCard())
            return null;

        return new PlayCards(cards, this.Type, this.GetPlayCardsValue(cards, keyCard), keyCard);
    }

    /// <summary>
    /// 获取价值。按同一数字的牌值大小(1分)和是否上家的牌(2分)，分六种价值等级。
    /// </summary>
    /// <param name="orderedCards">顺序牌列表。</param>
    /// <param name="keyCard">关键牌，上家牌中的关键牌。</param>
    /// <returns>返回牌组的价值。</returns>
    protected override int GetPlayCardsValue(List<Card> orderedCards, Card keyCard)
    {
        // Little starts at 1 and Big at 3; with no key card Little gains 2 and Big 3, so the four
        // results are 1, 3, 3 and 6.
        int value = orderedCards.First().Type == CardType.Little ? 1 : 3;
        if (keyCard == null)
            value += orderedCards.First().Type == CardType.Little ? 2 : 3;

        return value;
    }
}
