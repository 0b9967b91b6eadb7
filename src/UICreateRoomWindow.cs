/*
 * Room-creation window: it shows money and card counts from GameManager.MyProfile, offers one
 * round toggle per card entry, and sends createTable with the selected card type, the
 * auto-exchange flag and a game mode. Create, card top-up and profile refresh all read
 * _currentCardData, which OnClickRound sets when a round toggle turns on. A successful create
 * records the room in the cached room history that the join window also reads.
 */
using System;
using UnityEngine;
using System.Linq;

public class UICreateRoomWindow : MonoBehaviour
{
	public UILabel MoneyValue;
	public UILabel CardValue;

	public UIGrid ButtonContainer;

	public UIToggle[] RoundButtons;

	public UIToggle AutoExchange;

    public UIToggle Mode;
    public UILabel ChangeText;
	public GameObject AddMoneyButton;

    public RoomCardData _currentCardData;

	// Use this for initialization
	void Start ()
	{
		Init();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void Init()
	{
		MoneyValue.text = GameManager.MyProfile.Money.ToString();

	    var cards = GameManager.MyProfile.Cards;
		// Toggle i stands for Cards[i], the index OnClickRound relies on; extra toggles are
		// hidden, e.g. with 5 toggles and 3 cards, toggles 3 and 4 are hidden.
		for (int i = 0; i < RoundButtons.Length; i++)
		{
		    if (i < cards.Count)
		    {
		        RoundButtons[i].gameObject.SetActive(true);
		        RoundButtons[i].GetComponentInChildren<UILabel>().text = cards[i].Round + "局";
		    }
		    else
		    {
                RoundButtons[i].gameObject.SetActive(false);
		    }
		}
		RoundButtons[0].Set(true);

		// Auto exchange defaults to on when nothing is saved; OnClickAutoExchange writes the
		// choice back.
		AutoExchange.value = PlayerPrefs.GetInt("AutoExchange", 1) == 1;

		string activatePayment = PlayerPrefs.GetString("ActivatePayment");
		// The top-up button appears only when an ActivatePayment value is stored; AddMoney invokes
		// that same value.
		AddMoneyButton.SetActive(!string.IsNullOrEmpty(activatePayment));
	}

	public void OnClickAutoExchange()
	{
		PlayerPrefs.SetInt("AutoExchange", AutoExchange.value ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void OnClickRound(UIToggle toggle)
	{
		for (int i = 0; i < RoundButtons.Length; i++)
		{
			if (toggle == RoundButtons[i])
			{
				if (toggle.value)
				{
					_currentCardData = GameManager.MyProfile.Cards[i];
                    ChangeText.text = _currentCardData.Cost+ "龙币 = 1房卡，每张房卡可玩" + _currentCardData.Round + "局";
					CardValue.text = _currentCardData.Value.ToString();
				}
				// The loop stops at the matching toggle; turning a toggle off leaves the earlier
				// card selected.
				break;
			}
		}
	}

	public void OnClickCreate()
	{
        var config=new JsonObject();
        config.Add("type", this.Mode.value ? "cp" : "jwf");
		GameManager.Network
			.Request("connector.gameHandler.createTable")
			.Add("autoCard", AutoExchange.value)
			.Add("cardType", _currentCardData.CardType)
		    .Add("config",config)
			.OnResponse((response, data) =>
			            {
			                if (JsonObjectUtility.IsOK(data))
			                {
			                    var roomID = JsonObjectUtility.Get<string>(data, "tableId");
			                    if (!string.IsNullOrEmpty(roomID))
			                    {
			                        PlayerPrefs.SetString("myCreateTableId", roomID);
			                        PlayerPrefs.Save();
			                    }

			                    var list = CacheFileManager.ReadRoom();

			                    var room = new RoomHistoryData();
			                    room.Title = JsonObjectUtility.Get<string>(data, "tableInfo");
			                    room.Id = JsonObjectUtility.Get<string>(data, "tableId");
			                    // A known room is moved to the end, the newest position; a new one
			                    // is appended and the oldest entries at the front are dropped to
			                    // keep at most five, e.g. a sixth room removes index 0.
			                    var old = list.Find(p => p.Id == room.Id);
			                    if (old != null)
			                    {
			                        list.Remove(old);
			                        list.Add(old);
			                    }
			                    else
			                    {
			                        list.Add(room);
			                        while (list.Count > 5)
			                        {
			                            list.RemoveAt(0);
			                        }
			                    }
			                    CacheFileManager.SaveRoom(list);
			                }
			            });
	}

	public void AddMoney()
	{
		GameActionManager.Invoke(PlayerPrefs.GetString("ActivatePayment"));
	}

	public void AddCard()
	{
        UIWindowController.CreateWindow("ChangeCardWindow", UIWindowState.Show, _currentCardData);
	}

	void OnRefreshMyProfile(GameMessage obj)
	{
		MoneyValue.text = GameManager.MyProfile.Money.ToString();
        // Shows the count for the selected card type, looked up again in the refreshed profile.
        CardValue.text = GameManager.MyProfile.Cards.FirstOrDefault(p => p.CardType == _currentCardData.CardType).Value.ToString();
	}

	public void OnDisable()
	{
		GameManager.UnregisterGameMessage(this);
	}

	public void OnEnable()
	{
		GameManager.RegisterGameMessage(this, "OnRefreshMyProfile", OnRefreshMyProfile);
	}
}
