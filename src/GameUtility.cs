/*
 * Extension helpers for card sequences. Shuffle copies the input to an array and, on each pass,
 * swaps every position with a random index from GameManager.Rnd. A times value of zero or less
 * returns the copy unshuffled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

static class GameUtility
{
    public static IEnumerable<Card> CreatePokers(bool hasJokers, int numOfPacks)
    {
        return CreatePokers(hasJokers, numOfPacks, null);
    }

    public static IEnumerable<Card> CreatePokers(bool hasJokers, int numOfPacks, Func<Card, bool> filter)
    {
        return null;
    }
    public static IEnumerable<Card> Shuffle(this IEnumerable<Card> pokers)
    {
        return Shuffle(pokers, 1);
    }
    public static IEnumerable<Card> Shuffle(this IEnumerable<Card> pokers, int times)
    {
        var result = pokers.ToArray();
        if (times <= 0)
        {
            return result;
        }
        int count = result.Length;
        for (int i = 0; i < times; i++)
        {
            for (int j = 0; j < count; j++)
            {
                // Next(0, count) never returns count, so idx stays in range.
                int idx = GameManager.Rnd.Next(0, count);
                Card card = result[j];
                result[j] = result[idx];
                result[idx] = card;
            }
        }
        return result;
    }
}
