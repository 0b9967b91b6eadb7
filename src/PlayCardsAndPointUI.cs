/*
 * Fills one meld of a result: each card code is added to _cardsUI as a small card, any card whose
 * code equals the winning key card is highlighted, and the meld's point value is shown.
 */
using UnityEngine;

public class PlayCardsAndPointUI : MonoBehaviour
{
	public CardsUI _cardsUI;

	public UILabel _pointLabel;

	public void Init(ResultMeld resultMeld, int keyCardCodeOfWin)
	{
		foreach (var cardCode in resultMeld.CardCodes)
		{
			var cardUI = _cardsUI.Add(new Card(cardCode), CardUISizeType.Small, false);

			if (cardCode != keyCardCodeOfWin)
			{
				continue;
			}

			cardUI.IsHighlightingOfWin = true;
		}

		_pointLabel.text = resultMeld.Point.ToString();
	}
}
