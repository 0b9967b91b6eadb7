/*
 * Provides lookups over a fixed set of twenty card values (ten numbers in each of two types) and
 * list predicates for a card game. The first group of methods maps any Card onto one of the shared
 * static fields: its own, the same number in the other type, or the neighbour one number below or
 * above. Any number and type pair outside these combinations raises an exception. The list helpers
 * build on those lookups: ClassifyCards groups cards under their shared instance, and the sorting
 * helpers order cards by a numeric key derived from the enum values before checking straights and
 * 2-7-10 sets.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

// 牌助手
public static class CardHelper {

	/// <summary>
	/// Each card value has exactly one shared instance here, so lookups and dictionary keys built
	/// from these fields always return the same object for equal cards.
	/// </summary>
	// 小物
	public static Card LittleOne = new Card(CardNumber.One, CardType.Little);
	public static Card LittleTwo = new Card(CardNumber.Two, CardType.Little);
	public static Card LittleThree = new Card(CardNumber.Three, CardType.Little);
	public static Card LittleFour = new Card(CardNumber.Four, CardType.Little);
	public static Card LittleFive = new Card(CardNumber.Five, CardType.Little);
	public static Card LittleSix = new Card(CardNumber.Six, CardType.Little);
	public static Card LittleSeven = new Card(CardNumber.Seven, CardType.Little);
	public static Card LittleEight = new Card(CardNumber.Eight, CardType.Little);
	public static Card LittleNine = new Card(CardNumber.Nine, CardType.Little);
	public static Card LittleTen = new Card(CardNumber.Ten, CardType.Little);
	// 大物
	public static Card BigOne = new Card(CardNumber.One, CardType.Big);
	public static Card BigTwo = new Card(CardNumber.Two, CardType.Big);
	public static Card BigThree = new Card(CardNumber.Three, CardType.Big);
	public static Card BigFour = new Card(CardNumber.Four, CardType.Big);
	public static Card BigFive = new Card(CardNumber.Five, CardType.Big);
	public static Card BigSix = new Card(CardNumber.Six, CardType.Big);
	public static Card BigSeven = new Card(CardNumber.Seven, CardType.Big);
	public static Card BigEight = new Card(CardNumber.Eight, CardType.Big);
	public static Card BigNine = new Card(CardNumber.Nine, CardType.Big);
	public static Card BigTen = new Card(CardNumber.Ten, CardType.Big);

	// 获得静态牌
	public static Card GetStaticCard(this Card card) {
		// 小物
		if (card.Number == CardNumber.One && card.Type == CardType.Little) {
			// A separately constructed Card maps to the shared field with the same Number and
			// Type, so callers can compare results by reference or use them as dictionary keys.
			return LittleOne;
		} else if (card.Number == CardNumber.Two && card.Type == CardType.Little) {
			return LittleTwo;
		} else if (card.Number == CardNumber.Three && card.Type == CardType.Little) {
			return LittleThree;
		} else if (card.Number == CardNumber.Four && card.Type == CardType.Little) {
			return LittleFour;
		} else if (card.Number == CardNumber.Five && card.Type == CardType.Little) {
			return LittleFive;
		} else if (card.Number == CardNumber.Six && card.Type == CardType.Little) {
			return LittleSix;
		} else if (card.Number == CardNumber.Seven && card.Type == CardType.Little) {
			return LittleSeven;
		} else if (card.Number == CardNumber.Eight && card.Type == CardType.Little) {
			return LittleEight;
		} else if (card.Number == CardNumber.Nine && card.Type == CardType.Little) {
			return LittleNine;
		} else if (card.Number == CardNumber.Ten && card.Type == CardType.Little) {
			return LittleTen;
		}
		// 大物
		else if (card.Number == CardNumber.One && card.Type == CardType.Big) {
			return BigOne;
		} else if (card.Number == CardNumber.Two && card.Type == CardType.Big) {
			return BigTwo;
		} else if (card.Number == CardNumber.Three && card.Type == CardType.Big) {
			return BigThree;
		} else if (card.Number == CardNumber.Four && card.Type == CardType.Big) {
			return BigFour;
		} else if (card.Number == CardNumber.Five && card.Type == CardType.Big) {
			return BigFive;
		} else if (card.Number == CardNumber.Six && card.Type == CardType.Big) {
			return BigSix;
		} else if (card.Number == CardNumber.Seven && card.Type == CardType.Big) {
			return BigSeven;
		} else if (card.Number == CardNumber.Eight && card.Type == CardType.Big) {
			return BigEight;
		} else if (card.Number == CardNumber.Nine && card.Type == CardType.Big) {
			return BigNine;
		} else if (card.Number == CardNumber.Ten && card.Type == CardType.Big) {
			return BigTen;
		} else {
			// Reached for any Number and Type pair not matched above; a null card fails earlier,
			// with NullReferenceException on card.Number.
			throw new Exception("未知牌。");
		}
	}

	/// <summary>
	/// Flips the type and keeps the number, e.g. LittleSeven gives BigSeven and BigSeven gives
	/// LittleSeven; applying it twice returns the shared instance of the original card.
	/// </summary>
	public static Card GetStaticCardWhichIsSameNumberAndOppositeType(this Card card) {
		if (card.Number == CardNumber.One && card.Type == CardType.Little) {
			return BigOne;
		} else if (card.Number == CardNumber.Two && card.Type == CardType.Little) {
			return BigTwo;
		} else if (card.Number == CardNumber.Three && card.Type == CardType.Little) {
			return BigThree;
		} else if (card.Number == CardNumber.Four && card.Type == CardType.Little) {
			return BigFour;
		} else if (card.Number == CardNumber.Five && card.Type == CardType.Little) {
			return BigFive;
		} else if (card.Number == CardNumber.Six && card.Type == CardType.Little) {
			return BigSix;
		} else if (card.Number == CardNumber.Seven && card.Type == CardType.Little) {
			return BigSeven;
		} else if (card.Number == CardNumber.Eight && card.Type == CardType.Little) {
			return BigEight;
		} else if (card.Number == CardNumber.Nine && card.Type == CardType.Little) {
			return BigNine;
		} else if (card.Number == CardNumber.Ten && card.Type == CardType.Little) {
			return BigTen;
		} else if (card.Number == CardNumber.One && card.Type == CardType.Big) {
			return LittleOne;
		} else if (card.Number == CardNumber.Two && card.Type == CardType.Big) {
			return LittleTwo;
		} else if (card.Number == CardNumber.Three && card.Type == CardType.Big) {
			return LittleThree;
		} else if (card.Number == CardNumber.Four && card.Type == CardType.Big) {
			return LittleFour;
		} else if (card.Number == CardNumber.Five && card.Type == CardType.Big) {
			return LittleFive;
		} else if (card.Number == CardNumber.Six && card.Type == CardType.Big) {
			return LittleSix;
		} else if (card.Number == CardNumber.Seven && card.Type == CardType.Big) {
			return LittleSeven;
		} else if (card.Number == CardNumber.Eight && card.Type == CardType.Big) {
			return LittleEight;
		} else if (card.Number == CardNumber.Nine && card.Type == CardType.Big) {
			return LittleNine;
		} else if (card.Number == CardNumber.Ten && card.Type == CardType.Big) {
			return LittleTen;
		} else {
			throw new Exception("未知牌。");
		}
	}

	/// <summary>
	/// Steps one number down within the same type, e.g. LittleFive gives LittleFour; One has no
	/// predecessor, so LittleOne and BigOne both yield null, which callers must check before use.
	/// </summary>
	public static Card GetStaticCardOfFormer(this Card card) {
		// 小物
		if (card.Number == CardNumber.One && card.Type == CardType.Little) {
			return null;
		} else if (card.Number == CardNumber.Two && card.Type == CardType.Little) {
			return LittleOne;
		} else if (card.Number == CardNumber.Three && card.Type == CardType.Little) {
			return LittleTwo;
		} else if (card.Number == CardNumber.Four && card.Type == CardType.Little) {
			return LittleThree;
		} else if (card.Number == CardNumber.Five && card.Type == CardType.Little) {
			return LittleFour;
		} else if (card.Number == CardNumber.Six && card.Type == CardType.Little) {
			return LittleFive;
		} else if (card.Number == CardNumber.Seven && card.Type == CardType.Little) {
			return LittleSix;
		} else if (card.Number == CardNumber.Eight && card.Type == CardType.Little) {
			return LittleSeven;
		} else if (card.Number == CardNumber.Nine && card.Type == CardType.Little) {
			return LittleEight;
		} else if (card.Number == CardNumber.Ten && card.Type == CardType.Little) {
			return LittleNine;
		}
		// 大物
		else if (card.Number == CardNumber.One && card.Type == CardType.Big) {
			return null;
		} else if (card.Number == CardNumber.Two && card.Type == CardType.Big) {
			return BigOne;
		} else if (card.Number == CardNumber.Three && card.Type == CardType.Big) {
			return BigTwo;
		} else if (card.Number == CardNumber.Four && card.Type == CardType.Big) {
			return BigThree;
		} else if (card.Number == CardNumber.Five && card.Type == CardType.Big) {
			return BigFour;
		} else if (card.Number == CardNumber.Six && card.Type == CardType.Big) {
			return BigFive;
		} else if (card.Number == CardNumber.Seven && card.Type == CardType.Big) {
			return BigSix;
		} else if (card.Number == CardNumber.Eight && card.Type == CardType.Big) {
			return BigSeven;
		} else if (card.Number == CardNumber.Nine && card.Type == CardType.Big) {
			return BigEight;
		} else if (card.Number == CardNumber.Ten && card.Type == CardType.Big) {
			return BigNine;
		} else {
			throw new Exception("未知牌。");
		}
	}

	/// <summary>
	/// Steps one number up within the same type, e.g. BigNine gives BigTen; Ten ends the run and
	/// yields null rather than wrapping to One.
	/// </summary>
	public static Card GetStaticCardOfLatter(this Card card) {
		// 小物
		if (card.Number == CardNumber.One && card.Type == CardType.Little) {
			return LittleTwo;
		} else if (card.Number == CardNumber.Two && card.Type == CardType.Little) {
			return LittleThree;
		} else if (card.Number == CardNumber.Three && card.Type == CardType.Little) {
			return LittleFour;
		} else if (card.Number == CardNumber.Four && card.Type == CardType.Little) {
			return LittleFive;
		} else if (card.Number == CardNumber.Five && card.Type == CardType.Little) {
			return LittleSix;
		} else if (card.Number == CardNumber.Six && card.Type == CardType.Little) {
			return LittleSeven;
		} else if (card.Number == CardNumber.Seven && card.Type == CardType.Little) {
			return LittleEight;
		} else if (card.Number == CardNumber.Eight && card.Type == CardType.Little) {
			return LittleNine;
		} else if (card.Number == CardNumber.Nine && card.Type == CardType.Little) {
			return LittleTen;
		} else if (card.Number == CardNumber.Ten && card.Type == CardType.Little) {
			return null;
		}
		// 大物
		else if (card.Number == CardNumber.One && card.Type == CardType.Big) {
			return BigTwo;
		} else if (card.Number == CardNumber.Two && card.Type == CardType.Big) {
			return BigThree;
		} else if (card.Number == CardNumber.Three && card.Type == CardType.Big) {
			return BigFour;
		} else if (card.Number == CardNumber.Four && card.Type == CardType.Big) {
			return BigFive;
		} else if (card.Number == CardNumber.Five && card.Type == CardType.Big) {
			return BigSix;
		} else if (card.Number == CardNumber.Six && card.Type == CardType.Big) {
			return BigSeven;
		} else if (card.Number == CardNumber.Seven && card.Type == CardType.Big) {
			return BigEight;
		} else if (card.Number == CardNumber.Eight && card.Type == CardType.Big) {
			return BigNine;
		} else if (card.Number == CardNumber.Nine && card.Type == CardType.Big) {
			return BigTen;
		} else if (card.Number == CardNumber.Ten && card.Type == CardType.Big) {
			return null;
		} else {
			throw new Exception("未知牌。");
		}
	}

	// 是否是相同单张牌的集合
	public static bool IsSameCard(this List<Card> cards) {
		// An empty list counts as not uniform, so callers get false instead of an exception from
		// First().
		if (cards.Count <= 0) {
			return false;
		}
		
		var x = cards.First();
		// Every card is compared with the first through Card.Equals, so the result follows how
		// Card defines equality rather than reference identity.
		return cards.All(c => c.Equals(x));
	}

	// 是否是相同数字牌的集合
	public static bool IsSameNumberCard(this List<Card> cards) {
		if (cards.Count <= 0) {
			return false;
		}
		
		var x = cards.First();
		// Only Number is compared, so mixed types pass, e.g. LittleSix, BigSix, LittleSix gives
		// true.
		return cards.All(c => c.Number == x.Number);
	}

	// 是否是3个的2-7-10
	public static bool IsTwoSevenTen(this List<Card> cards) {
		// True when the three cards are all Little 2, 7, 10 or all Big 2, 7, 10; a mixed set such
		// as LittleTwo, LittleSeven, BigTen fails both checks.
		return IsTwoSevenTenOfLittle(cards) || IsTwoSevenTenOfBig(cards);
	}

	// 是否是小物3个的2-7-10
	public static bool IsTwoSevenTenOfLittle(this List<Card> cards) {
		if (cards.Count != 3) {
			return false;
		}

		// Sorting by the type-first key makes input order irrelevant, so Ten, Two, Seven is
		// checked as Two, Seven, Ten; this relies on the CardNumber values rising from Two to
		// Seven to Ten.
		var t = cards.OrderBy(x => GetCardValueOfTypeFirst(x)).ToList();
		return t[0].Equals(LittleTwo) && t[1].Equals(LittleSeven) && t[2].Equals(LittleTen);
	}

	// 是否是大物3个的2-7-10
	public static bool IsTwoSevenTenOfBig(this List<Card> cards) {
		if (cards.Count != 3) {
			return false;
		}

		var t = cards.OrderBy(x => GetCardValueOfTypeFirst(x)).ToList();
		return t[0].Equals(BigTwo) && t[1].Equals(BigSeven) && t[2].Equals(BigTen);
	}

	// 将拿到的牌按照出牌原则分类
	public static Dictionary<Card, List<Card>> ClassifyCards(this List<Card> cards) {
		// Keys are always the shared instance from GetStaticCard, so cards with equal number and
		// type land in one list, while each list keeps the original card objects in input order; a
		// card outside the twenty values throws.
		var dic = new Dictionary<Card, List<Card>>();
			
		foreach	(var card in cards) {
			if (!dic.ContainsKey(card.GetStaticCard())) {
				dic.Add(card.GetStaticCard(), new List<Card>() { card });
			} else {
				dic[card.GetStaticCard()].Add(card);
			}
		}
		
		return dic;
	}

	public static int GetCardNumberValue(this CardNumber number) {
		return (int)number;
	}

	public static int GetCardTypeValue(this CardType type) {
		return (int)type;
	}

	// 先比较数字再比较类型得到的值
	public static int GetCardValueOfNumberFirst(this Card card) {
		// Multiplies the number by the count of CardType names so the type only breaks ties; for
		// instance, with two type names, Number 3 and Type 1 give 3 × 2 + 1 = 7. Keys stay unique
		// only while Type values are below that count.
		return (int)card.Number * Enum.GetNames(typeof(CardType)).Length + (int)card.Type;
	}

	// 先比较类型再比较数字得到的值
	public static int GetCardValueOfTypeFirst(this Card card) {
		// Weights the type by the count of CardNumber names, so every card of one type sorts
		// before every card of the next; for instance, with ten number names, Number 3 and Type 1
		// give 3 + 1 × 10 = 13. IsStraight and the 2-7-10 checks depend on this grouping.
		return (int)card.Number + (int)card.Type * Enum.GetNames(typeof(CardNumber)).Length;
	}

	// 是否含有此牌
	public static bool ContainsCard(this List<Card> cards, Card card) {
		// An empty list short-circuits to false; otherwise a match uses Card.Equals, not reference
		// identity.
		if (cards.Count == 0) {
			return false;
		}

		return cards.Any(x => x.Equals(card));
	}

	// 牌在对应牌堆中的位置
	public static int IndexOfCard(this List<Card> cards, Card card) {
		// Returns the first position whose card equals the given one under Card.Equals, or -1 when
		// none does.
		for (var i = 0; i < cards.Count; ++i) {
			if	(cards[i].Equals(card)) {
				return i;
			}
		}

		return -1;
	}

	// 是否是顺儿
	public static bool IsStraight(this List<Card> cards) {
		// Only three-card sets can be straights; longer runs return false.
		if	(cards.Count != 3) {
			return false;
		}

		// After sorting, each adjacent pair must share a type and differ by exactly one number.
		// LittleFour, LittleThree, LittleFive sorts to Three, Four, Five and passes. LittleThree,
		// BigFour, LittleFive sorts to LittleThree, LittleFive, BigFour and fails on the first
		// pair.
		var t = cards.OrderBy(x => GetCardValueOfTypeFirst(x)).ToList();
		for (var i = 0; i < t.Count - 1; ++i) {
			if	(!IsNeighbourCardOfStraight(t[i], t[i + 1])) {
				return false;
			}
		}

		return true;
	}

	// 判断两张牌是否属于顺儿的相邻牌
	static bool IsNeighbourCardOfStraight(Card former, Card latter) {
		// Different types never chain, even when their numbers are consecutive.
		if	(former.Type != latter.Type) {
			return false;
		}

		// Uses the raw enum values, so the order of CardNumber members defines what counts as
		// consecutive; a repeated number gives 0 and fails.
		return (int)latter.Number - (int)former.Number == 1;
	}

	// 是否是3张或4张的普通牌
	// 其实IsSameCard就可实现，此方法只是为了标示调用特定逻辑而设，提高可读性
	public static bool IsThreeOrFourOfAKind(this List<Card> cards) {
		// Four identical cards pass as well as three; two or five do not, even when identical.
		return (cards.Count == 3 || cards.Count == 4) && IsSameCard(cards);
	}

	public static bool IsCardFromThreeOrFourOfAKind(this List<Card> cards, Card card) {
		// Groups the whole list and reads the group of the given card, so the list must hold a
		// card with the same number and type; otherwise the dictionary indexer throws
		// KeyNotFoundException.
		var t = cards.ClassifyCards();
		return t[card.GetStaticCard()].Count >= 3;
	}

	public static List<Card> PreposeKeyCard(this List<Card> cards, Card keyCard) {
		// A null key returns the input list itself, not a copy, so changes to the result also
		// change the caller's list; every other call builds a new list.
		if (keyCard == null) {
			return cards;
		}

		var result = new List<Card>() { };
		foreach (var card in cards) {
			// The object cast forces a reference comparison, so only the exact keyCard object
			// moves to the front; equal-valued cards keep their relative order. If that object
			// appears twice, the later occurrence ends up first.
			if ((object)card == (object)keyCard) {
				result.Insert(0, card);
			} else {
				result.Add(card);
			}
		}
		return result;
	}
}
