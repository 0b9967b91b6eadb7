/*
 * Base class for a game's card rules. SortCards splits a hand into display groups by running
 * greedy passes in a fixed order, each taking cards out of a shared dictionary of identical cards
 * or out of the leftover single and pair lists, so earlier passes win the cards. ParseCards asks
 * the rule objects supplied by InitPlayCardsRules to recognise a played combination. CanPlayCard
 * refuses cards that belong to a triple or quad in hand or that sit just beyond the ends of the
 * player's current straight, according to its key card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class Rule
{
    /// <summary>
    /// InitPlayCardsRules runs from this base constructor, before any subclass constructor body, so
    /// an override cannot rely on fields a subclass constructor sets.
    /// </summary>
    protected Rule()
    {
        this.PlayCardsRules = this.InitPlayCardsRules();
    }

    protected Dictionary<PlayCardsType, PlayCardsRule> PlayCardsRules { get; private set; }

    /// <summary>
    /// 给牌由小到大排序。
    /// </summary>
    /// <param name="cards">牌列表。</param>
    /// <returns>排序后的牌列表。</returns>
    public virtual List<Card> OrderCards(List<Card> cards)
    {
        return cards.OrderBy(x => x.GetCardValueOfTypeFirst()).ToList();
    }

    /// <summary>
    /// 划分牌。
    /// </summary>
    /// <param name="cards">牌列表。</param>
    /// <returns>划分后的牌，二维列表。</returns>
    public virtual List<List<Card>> SortCards(List<Card> cards)
    {
        var groups = new List<List<Card>>();

        // categorys maps each distinct card to its copies in the hand; the pass order below
        // decides priority, e.g. a little 2, 7 and 10 are grouped before they could be used in a
        // straight.
        var orderedCards = cards.OrderBy(x => x.GetCardValueOfTypeFirst()).ToList();
        var categorys = orderedCards.ClassifyCards();
        GroupsAddThreeOrFourOfAKind(groups, categorys);
        GroupsAddThreeCards(groups, categorys, CardHelper.LittleTwo, CardHelper.LittleSeven, CardHelper.LittleTen);
        GroupsAddThreeCards(groups, categorys, CardHelper.BigTwo, CardHelper.BigSeven, CardHelper.BigTen);
        GroupsAddStraight(groups, categorys);

        // Singles and pairs are captured only after the dictionary passes, and the later passes
        // work on these two lists alone.
        var cardsOf1 = categorys.Where(x => x.Value.Count == 1).Select(x => x.Value.First()).ToList();
        var categorysOf2 = categorys.Where(x => x.Value.Count == 2).ToList();
        GroupsAddThreeOfANumber(groups, categorys, cardsOf1, categorysOf2);
        GroupsAddPairWithNeighbour(groups, categorys, cardsOf1, categorysOf2);
        GroupsAddPair(groups, categorys, categorysOf2);
        GroupsAddOneWithSameNumberAndNeighbour(groups, cardsOf1);
        GroupsAddOne(groups, cardsOf1);

        return groups;
    }

    /// <summary>
    /// Moves every key with three or more copies into its own group; i stays put after a removal so
    /// the same position is read again.
    /// </summary>
    static void GroupsAddThreeOrFourOfAKind(List<List<Card>> groups, Dictionary<Card, List<Card>> categorys)
    {
        int i = 0;
        while (i < categorys.Count)
        {
            var key = categorys.Keys.ElementAt(i);
            if (categorys[key].Count < 3)
            {
                i++;
                continue;
            }
            groups.Add(categorys[key]);
            categorys.Remove(key);
        }
    }

    /// <summary>
    /// Each pass takes one copy of each of the three cards, so the loop repeats while all three
    /// keys remain; e.g. two of card1 with one each of card2 and card3 gives one group and leaves
    /// one card1.
    /// </summary>
    static void GroupsAddThreeCards(List<List<Card>> groups, Dictionary<Card, List<Card>> categorys, Card card1, Card card2, Card card3)
    {
        while (categorys.ContainsKey(card1) && categorys.ContainsKey(card2) && categorys.ContainsKey(card3))
        {
            var things = new List<Card>();
            var thing1 = categorys[card1].First();
            things.Add(thing1);
            CategorysRemoveCard(categorys, thing1);
            var thing2 = categorys[card2].First();
            things.Add(thing2);
            CategorysRemoveCard(categorys, thing2);
            var thing3 = categorys[card3].First();
            things.Add(thing3);
            CategorysRemoveCard(categorys, thing3);
            groups.Add(things);
        }
    }

    /// <summary>
    /// Slides a window over three consecutive keys and, on a straight, takes one copy of each
    /// without advancing i, so doubled cards can form a second straight in the same window; e.g.
    /// two copies each of three consecutive cards yield two straights.
    /// </summary>
    static void GroupsAddStraight(List<List<Card>> groups, Dictionary<Card, List<Card>> categorys)
    {
        int i = 0;
        while (i < categorys.Count - 2)
        {
            var things = new List<Card>
                             {
                                 categorys.ElementAt(i).Value.First(),
                                 categorys.ElementAt(i + 1).Value.First(),
                                 categorys.ElementAt(i + 2).Value.First(),
                             };
            if (!things.IsStraight())
            {
                i++;
                continue;
            }
            groups.Add(things);
            foreach (Card thing in things)
                CategorysRemoveCard(categorys, thing);
        }
    }

    /// <summary>
    /// Joins a pair with a single of the same number and opposite type; both lists shrink, and i is
    /// advanced only when no partner exists.
    /// </summary>
    static void GroupsAddThreeOfANumber(List<List<Card>> groups, Dictionary<Card, List<Card>> categorys, List<Card> cardsOf1, List<KeyValuePair<Card, List<Card>>> categorysOf2)
    {
        int i = 0;
        while (i < categorysOf2.Count)
        {
            var index = cardsOf1.IndexOfCard(categorysOf2[i].Key.GetStaticCardWhichIsSameNumberAndOppositeType());
            if (index == -1)
            {
                i++;
                continue;
            }
            var things = new List<Card>();
            things.AddRange(categorysOf2[i].Value);
            categorysOf2.RemoveAt(i);
            things.Add(cardsOf1[index]);
            cardsOf1.RemoveAt(index);
            groups.Add(things);
        }
    }

    /// <summary>
    /// A pair takes a single neighbour, trying the former card before the latter; a pair with
    /// neither stays for GroupsAddPair.
    /// </summary>
    static void GroupsAddPairWithNeighbour(List<List<Card>> groups, Dictionary<Card, List<Card>> categorys, List<Card> cardsOf1, List<KeyValuePair<Card, List<Card>>> categorysOf2)
    {
        int i = 0;
        while (i < categorysOf2.Count)
        {
            var pairCard = categorysOf2[i].Key;
            var formerCard = pairCard.GetStaticCardOfFormer();
            var indexOfFormerCard = cardsOf1.IndexOfCard(formerCard);
            if (indexOfFormerCard != -1)
            {
                var things = new List<Card>();
                things.AddRange(categorysOf2[i].Value);
                categorysOf2.RemoveAt(i);
                things.Add(cardsOf1[indexOfFormerCard]);
                cardsOf1.RemoveAt(indexOfFormerCard);
                groups.Add(things);
            }
            else
            {
                var latterCard = pairCard.GetStaticCardOfLatter();
                var indexOfLatterCard = cardsOf1.IndexOfCard(latterCard);
                if (indexOfLatterCard != -1)
                {
                    var things = new List<Card>();
                    things.AddRange(categorysOf2[i].Value);
                    categorysOf2.RemoveAt(i);
                    things.Add(cardsOf1[indexOfLatterCard]);
                    cardsOf1.RemoveAt(indexOfLatterCard);
                    groups.Add(things);
                }
                else
                {
                    i++;
                }
            }
        }
    }

    static void GroupsAddPair(List<List<Card>> groups, Dictionary<Card, List<Card>> categorys, List<KeyValuePair<Card, List<Card>>> categorysOf2)
    {
        while (categorysOf2.Count > 0)
        {
            groups.Add(categorysOf2[0].Value);
            categorysOf2.RemoveAt(0);
        }
    }

    /// <summary>
    /// Groups a single with its same-number opposite-type card, its latter card, or both; a card
    /// with neither (things holds only itself) is skipped by advancing i, otherwise all grouped
    /// cards leave the list and position i is read again.
    /// </summary>
    static void GroupsAddOneWithSameNumberAndNeighbour(List<List<Card>> groups, List<Card> cardsOf1)
    {
        int i = 0;
        while (i < cardsOf1.Count)
        {
            var things = new List<Card>();
            var card = cardsOf1[i];
            things.Add(card);
            var oppositeTypeCard = card.GetStaticCardWhichIsSameNumberAndOppositeType();
            var indexOfOppositeTypeCard = cardsOf1.IndexOfCard(oppositeTypeCard);
            var latterCard = card.GetStaticCardOfLatter();
            var indexOfLatterCard = cardsOf1.IndexOfCard(latterCard);
            if (indexOfOppositeTypeCard != -1)
                things.Add(cardsOf1[indexOfOppositeTypeCard]);
            if (indexOfLatterCard != -1)
                things.Add(cardsOf1[indexOfLatterCard]);
            if (things.Count < 2)
            {
                i++;
                continue;
            }
            groups.Add(things);
            foreach (var thing in things)
                cardsOf1.Remove(thing);
        }
    }

    /// <summary>
    /// Chunks the remaining singles in order into groups of three, the last possibly shorter; e.g.
    /// seven singles give groups of 3, 3 and 1, and none gives no group.
    /// </summary>
    static void GroupsAddOne(List<List<Card>> groups, List<Card> cardsOf1)
    {
        var current = new List<Card>();
        while (cardsOf1.Count > 0)
        {
            if (current.Count == 3)
            {
                groups.Add(current);
                current = new List<Card>();
            }
            current.Add(cardsOf1[0]);
            cardsOf1.RemoveAt(0);
        }
        if (current.Count == 0)
            return;
        groups.Add(current);
    }


    /// <summary>
    /// Removes one copy of the card, dropping the whole key when it was the last copy so the
    /// ContainsKey and Count checks in the passes see it gone.
    /// </summary>
    static void CategorysRemoveCard(Dictionary<Card, List<Card>> categorys, Card card)
    {
        var staticCard = card.GetStaticCard();
        if (categorys[staticCard].Count > 1)
            categorys[staticCard].Remove(card);
        else
            categorys.Remove(staticCard);
    }


    /// <summary>
    /// 解析牌组，判断是什么牌型。
    /// </summary>
    /// <param name="cards">牌列表。</param>
    /// <param name="keyCard">关键牌，上家牌中的关键牌。</param>
    /// <returns>返回解析后的牌组。</returns>
    public virtual PlayCards ParseCards(List<Card> cards, Card keyCard = null)
    {
        // The first rule whose ParseCards returns non-null decides the type, so the order of the
        // dictionary's values matters; null means no rule matched.
        foreach (var rule in this.PlayCardsRules.Values)
        {
            var parsedCards = rule.ParseCards(cards, keyCard);
            if (parsedCards != null)
                return parsedCards;
        }

        return null;
    }

    /// <summary>
    /// 可否出牌。
    /// </summary>
    /// <param name="card">要出的牌。</param>
    /// <param name="context">给牌上下文环境。</param>
    /// <returns>返回true表示可以出牌，返回false表示不可以出牌。</returns>
    public virtual bool CanPlayCard(Card card, PlayContext context)
    {
        if (IsCardFromThreeOrFourOfAKind(card, context))
            return false;

        if (IsRelevantCardToKeyCardOfEat(card, context))
            return false;

        return true;
    }

    static bool IsCardFromThreeOrFourOfAKind(Card card, PlayContext context)
    {
        return context.MyCards.IsCardFromThreeOrFourOfAKind(card);
    }

    /// <summary>
    /// Applies only when the player's current combination is a straight: with the key card first,
    /// the card after the last one is refused; with it last, the card before the first; a middle
    /// key refuses nothing, and a key not found in the straight (index -1) throws.
    /// </summary>
    static bool IsRelevantCardToKeyCardOfEat(Card card, PlayContext context)
    {
        if (context.MyPlayCards == null)
            return false;
        if (context.MyPlayCards.Type != PlayCardsType.Straight)
            return false;

        var keyCardIndex = context.MyPlayCards.Cards.IndexOfCard(context.MyPlayCards.KeyCard);
        switch (keyCardIndex)
        {
            case 0:
                return card.Equals(context.MyPlayCards.Cards.Last().GetStaticCardOfLatter());
            case 1:
                return false;
            case 2:
                return card.Equals(context.MyPlayCards.Cards.First().GetStaticCardOfFormer());
            default:
                throw new Exception("吃的那张牌不在顺子里？");
        }
    }

    protected abstract Dictionary<PlayCardsType, PlayCardsRule> InitPlayCardsRules();
}
