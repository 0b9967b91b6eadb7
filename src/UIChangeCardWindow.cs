/*
 * Shows a room-card purchase form: the player picks a card count, sees the money left after
 * paying, and submits the purchase to the server. The CurrentValue setter is the single place that
 * keeps the count field and the remaining-money label in step, and the input handler and the add
 * and subtract buttons all go through it. The card's cost and type come from DataContext, so it
 * must be set before these handlers run. A successful purchase updates the shared profile,
 * broadcasts OnRefreshMyProfile and hides the window.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;

public class UIChangeCardWindow : MonoBehaviour
{

	public UILabel Money;
	public UILabel MoneyAfterChange;
	public UIInput ChangeCount;
	public UILabel Label;
	private int _currentValue;

	private RoomCardData DataContext { get; set; }

	/// <summary>
	/// Writes the count into the input and recomputes the balance; with Money 500 and Cost 100, a
	/// value of 3 shows 200, and with no DataContext the cost counts as 0, so the full balance
	/// shows.
	/// </summary>
	public int CurrentValue
	{
		get { return _currentValue; }
		set
		{
			_currentValue = value;
			ChangeCount.value = _currentValue.ToString();
			MoneyAfterChange.text = (GameManager.MyProfile.Money - CurrentValue * (DataContext == null ? 0 : DataContext.Cost)).ToString();
		}
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}


	private void SetWindowData(RoomCardData data)
	{
		DataContext = data;
		if (DataContext != null)
		{
			Label.text = "1张房卡 = [ffff00]" + DataContext.Cost +
			             "龙币[-]";
			Money.text = GameManager.MyProfile.Money.ToString();
			MoneyAfterChange.text = (GameManager.MyProfile.Money - CurrentValue * DataContext.Cost).ToString();
			// Setting the count again after the label write makes the displayed balance reflect a
			// count of 1.
			CurrentValue = 1;
		}
	}


	public void Input(UIInput inputCount)
	{
		if (string.IsNullOrEmpty(inputCount.value))
			return;
		// Counts are capped at what the balance can pay and floored at 1, but when even one card
		// is unaffordable the cap gives 0.
		int value = int.Parse(inputCount.value);
		if ((value * DataContext.Cost) > GameManager.MyProfile.Money)
		{
			// The cast binds to Money before integer division, so Money 250 and Cost 100 caps the
			// count at 2.
			CurrentValue = (int)GameManager.MyProfile.Money / DataContext.Cost;
		}
		else
		{
			if (value < 1)
			{
				CurrentValue = 1;
			}
			else
			{
				CurrentValue = value;
			}
		}
	}

	public void OnClickAdd()
	{
		// Only a step the balance can cover is taken, and the click sound plays only when the
		// count changes.
		if ((CurrentValue + 1) * DataContext.Cost <= GameManager.MyProfile.Money)
		{
			CurrentValue += 1;
			MasterAudio.PlaySound(GameConstants.ButtonClickSoundName);
		}
	}

	public void OnClickSub()
	{
		if (CurrentValue > 1)
		{
			CurrentValue -= 1;
		}
	}

	public void OnClickSubmit()
	{
		GameManager.Network.Request("connector.gameHandler.buyRoomCard")
			.Add("amount", CurrentValue)
			.Add("cardType", DataContext.CardType)
			.OnResponse((response, data) =>
			{
				if (data.IsOK())
				{
					GameManager.MyProfile.Money = data.Get<int>("money");
					string cardType = data.Get<string>("cardType");
					var card = GameManager.MyProfile.Cards.FirstOrDefault(p => p.CardType == cardType);
					if (card != null)
					{
						// The server's money and card totals replace the local ones rather than
						// being added to them.
						card.Value = data.Get<int>("cards");
					}
					var message = new GameMessage("OnRefreshMyProfile");
					GameManager.SendGameMessage(message);
					// The window key is the object's name without its last seven characters, so
					// the name must be at least seven long.
					UIWindowController.SetWindowState(name.Substring(0, name.Length - 7), UIWindowState.Hide, null);
				}
			});
	}

	public void OnDisable()
	{
		GameManager.UnregisterGameMessage(this);
	}
}
