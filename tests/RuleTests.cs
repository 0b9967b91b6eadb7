/*
 * Unit-tests the card rules with no client or server involved. It covers building cards from
 * integer codes, parsing a meld into its type and point value, grouping a hand into columns, and
 * whether one card may be played from a hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

// J45: card codes, hand sorting, melds and their points, which card may be played.
public class RuleTests
{
    /// <summary>
    /// Builds a fresh Card for each code, so repeated codes give distinct objects; this lets the
    /// meld tests check with Assert.Same which exact object became the key card.
    /// </summary>
    static List<Card> Cards(params int[] codes)
    {
        return codes.Select(c => new Card(c)).ToList();
    }

    [Fact]
    public void CodeGivesNumberAndType()
    {
        var card = new Card(35);
        Assert.Equal(CardNumber.Three, card.Number);
        Assert.Equal(CardType.Big, card.Type);
        Assert.Equal("小10", new Card(104).ToString());
        // Codes 35 and 36 collapse to one set entry, so Card equality and hashing treat these two
        // codes as the same card.
        Assert.Single(new HashSet<Card> { new Card(35), new Card(36) });
        Assert.ThrowsAny<Exception>(() => new Card(39));
        Assert.ThrowsAny<Exception>(() => new Card(111));
    }

    [Theory]
    [InlineData(new[] { 55, 55, 55, 55 }, false, PlayCardsType.FourOfAKind, 12)]
    [InlineData(new[] { 51, 51, 51, 51 }, true, PlayCardsType.FourOfAKind, 6)]
    [InlineData(new[] { 55, 55, 55 }, false, PlayCardsType.ThreeOfAKind, 6)]
    [InlineData(new[] { 51, 51, 51 }, true, PlayCardsType.ThreeOfAKind, 1)]
    [InlineData(new[] { 101, 21, 71 }, true, PlayCardsType.TwoSevenTen, 3)]
    [InlineData(new[] { 25, 75, 105 }, false, PlayCardsType.TwoSevenTen, 6)]
    [InlineData(new[] { 31, 41, 51 }, true, PlayCardsType.Straight, 0)]
    [InlineData(new[] { 51, 51, 55 }, false, PlayCardsType.ThreeOfANumber, 0)]
    public void ParseCardsFindsMeldAndPoints(int[] codes, bool taken, PlayCardsType type, int points)
    {
        var cards = Cards(codes);
        // When taken is true, the last card is passed in as the key card; otherwise ParseCards
        // gets null and the meld's KeyCard must be null too.
        var key = taken ? cards[cards.Count - 1] : null;
        var meld = new SiChuanRule().ParseCards(cards, key);
        Assert.Equal(type, meld.Type);
        Assert.Equal(points, meld.Value);
        Assert.Same(key, meld.KeyCard);
        // Except for the three- and four-of-a-kind cases, a meld that has a key card must list
        // that exact object first.
        if (key != null && type != PlayCardsType.ThreeOfAKind && type != PlayCardsType.FourOfAKind)
            Assert.Same(key, meld.Cards[0]);
    }

    [Fact]
    public void ParseCardsRefusesNoMeld()
    {
        Assert.Null(new SiChuanRule().ParseCards(Cards(31, 41, 55)));
        Assert.Null(new SiChuanRule().ParseCards(Cards(91, 105, 15)));
    }

    [Fact]
    public void SortCardsMakesColumns()
    {
        // Thirteen cards come back as five columns; the expected strings fix both which cards
        // group together and their order inside and across columns.
        var hand = Cards(95, 63, 36, 102, 81, 22, 35, 85, 53, 72, 37, 43, 82);
        var groups = new SiChuanRule().SortCards(hand);
        var codes = groups.Select(g => string.Join(",", g.Select(c => c.Code))).ToList();
        Assert.Equal(new[] { "36,35,37", "22,72,102", "43,53,63", "81,82,85", "95" }, codes);
    }

    [Fact]
    public void CanPlayCardRefusesCardOfSet()
    {
        var rule = new SiChuanRule();
        // The hand holds 35, 36 and 37, which form one column in the sort test, so 36 is refused
        // while the lone 95 may be played.
        var context = new PlayContext { MyCards = Cards(35, 36, 37, 95, 61) };
        Assert.False(rule.CanPlayCard(new Card(36), context));
        Assert.True(rule.CanPlayCard(new Card(95), context));

        // Once MyPlayCards holds a meld, even 61, which is in no group of the hand, is refused.
        context.MyPlayCards = rule.ParseCards(Cards(31, 41, 51), new Card(31));
        Assert.False(rule.CanPlayCard(new Card(61), context));
    }
}
