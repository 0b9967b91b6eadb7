/*
 * Base for rules that turn a list of cards and a key card into a PlayCards, with each rule fixed
 * to one PlayCardsType. The default ordering sorts ascending by CardHelper.GetCardValueOfTypeFirst
 * into a new list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class PlayCardsRule
{

    /// <summary>
    /// InitType runs before any subclass constructor body, so it must not rely on fields that body
    /// sets.
    /// </summary>
    protected PlayCardsRule()
    {
        Type = InitType();
    }

    protected abstract PlayCardsType InitType();

    public PlayCardsType Type { get; private set; }

    public abstract PlayCards ParseCards(List<Card> cards, Card keyCard);

    protected virtual List<Card> OrderCards(List<Card> cards)
    {
        return cards.OrderBy(x => CardHelper.GetCardValueOfTypeFirst(x)).ToList();
    }

    protected virtual int GetPlayCardsValue(List<Card> orderedCards, Card keyCard)
    {
        return 0;
    }
}
