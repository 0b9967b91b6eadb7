/*
 * Room-joining window that fills a fixed row of code labels from on-screen keys, keyboard digits
 * or a chosen recent room, then sends joinTable once every slot holds a digit. InputCode is the
 * one entry point: it handles the clear and back commands, advances _current, and submits when
 * _current reaches Code.Length. A failed join shakes the window, flashes the background red,
 * blocks input until the shake ends and removes the code from the cached history; a successful one
 * makes the room the newest entry, keeping at most five.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class UIJoinRoomWindow : MonoBehaviour
{
	public UILabel[] Code;

	public UISprite CodeBG;

	public UIGrid KeyBoard;

	public UIHistoryRoomButton[] HistoryRoom;

	/// <summary>
	/// Index of the next slot to fill; it equals Code.Length once the code is complete.
	/// </summary>
	private int _current;
	public string NullCode = " ";
	private List<UICustomKey> _keyboard = new List<UICustomKey>();

	// Use this for initialization
	void Start ()
	{
		var keys = KeyBoard.GetComponentsInChildren<UICustomKey>();
		foreach (var key in keys)
		{
			// Each on-screen key sends InputCode to this window's GameObject through SendMessage.
			key.Target = gameObject;
			_keyboard.Add(key);
		}

		SetRoom();
	}

	/// <summary>
	/// Turned off while the failure shake plays, so digits entered then are ignored.
	/// </summary>
	private bool isInputEnable = true;

	// Update is called once per frame
	void Update () {
		// Top-row and keypad digits give the same input; Backspace and Delete send the Back and
		// clear commands that InputCode recognises.
		if (Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.Keypad0))
		{
			InputCode("0");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
		{
			InputCode("1");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
		{
			InputCode("2");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
		{
			InputCode("3");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
		{
			InputCode("4");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
		{
			InputCode("5");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
		{
			InputCode("6");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7))
		{
			InputCode("7");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
		{
			InputCode("8");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
		{
			InputCode("9");
		}
		else if (Input.GetKeyDown(KeyCode.Backspace))
		{
			InputCode("Back");
		}
		else if (Input.GetKeyDown(KeyCode.Delete))
		{
			InputCode("重输");
		}
	}

	void ClearCode()
	{
		foreach (UILabel t in Code)
		{
		    t.text = NullCode;
		}
		_current = 0;
	}

	void InputBack()
	{
		if (_current > 0)
		{
			_current--;
		}
		// E.g. with four slots and _current at 4, it drops to 3 and slot 3 is blanked; at 0 it
		// stays 0 and the first slot is blanked again.
		_current = _current >= Code.Length ? Code.Length - 1 : _current;
		Code[_current].text = NullCode;
	}

	public void InputCode(string value)
	{
	    if (!isInputEnable)
	    {
	        return;
	    }
	    if (value == "重输")
	    {
	        ClearCode();
	    }
	    else if (value == "Back")
        {
            InputBack();
        }
	    else if (_current < Code.Length)
	    {
	        Code[_current].text = value;
	        _current++;
	    }
	    else
	    {
	        // All slots are filled and the code is already sent; a further digit is ignored.
	        return;
	    }

	    // Clear and back leave _current below Code.Length, so only a completing digit reaches the
	    // submit.
	    if (_current >= Code.Length)
	    {
	        StringBuilder builder = new StringBuilder();
	        foreach (var t in Code)
	        {
	            builder.Append(t.text);
	        }
	        Submit(builder.ToString());
	    }
	}

	void Submit(string code)
	{
		GameManager.Network
			.Request("connector.gameHandler.joinTable")
			.Add("code", code)
			.OnResponse((response, data) =>
			            {
			                if (!JsonObjectUtility.IsOK(data))
			                {
			                    // Input stays off until the one-second shake ends; its completion
			                    // turns input back on and clears the code through the normal
			                    // command path.
			                    isInputEnable = false;

			                    transform.DOPunchPosition(Vector3.left * 10f, 1f, 10, 1f).OnComplete(() =>
			                    {
			                        isInputEnable = true;
			                        InputCode("重输");
			                    });

			                    // The background tweens to red over half a second, then back to
			                    // white over another half.
			                    DOTweenHelper.DOColor(CodeBG, new Color(1.0f, 0.3f, 0.3f), 0.5f).OnComplete(() =>
			                    {
			                        DOTweenHelper.DOColor(CodeBG, Color.white, 0.5f);
			                    });

			                    if (GameSettingManager.VibrationEnable)
			                    {
			                        Handheld.Vibrate();
			                    }

			                    // The rejected code is taken out of the cached history and the
			                    // buttons are rebuilt, so that room is no longer offered.
			                    var list = CacheFileManager.ReadRoom();
			                    var failedRoom = list.Find(p => p.Id == code);
			                    list.Remove(failedRoom);
			                    CacheFileManager.SaveRoom(list);
			                    SetRoom();
			                }
			                else
                            {
                                var list = CacheFileManager.ReadRoom();
                                var room = list.Find(p => p.Id == code);
                                if (room != null)
                                {
                                    // On success the room becomes the newest entry; an unknown
                                    // code is added with the server's tableInfo as its title, and
                                    // the list is trimmed from the front to five.
                                    list.Remove(room);
                                    list.Add(room);
                                }
                                else
                                {
                                    var newRoom = new RoomHistoryData();
                                    newRoom.Title = JsonObjectUtility.Get<string>(data, "tableInfo");
                                    newRoom.Id = code;
                                    list.Add(newRoom);
                                    while (list.Count > 5)
                                    {
                                        list.RemoveAt(0);
                                    }
                                }
                                CacheFileManager.SaveRoom(list);
                            }
			            });
	}

	void OnClickHistoryRoom(GameMessage msg)
	{
		Debug.LogError("Submit:" + msg.TargetKey);
		if (!string.IsNullOrEmpty(msg.TargetKey))
		{
			char[] digits = msg.TargetKey.ToCharArray();
		    // Digits typed before are cleared; each character then goes through InputCode like a
		    // key press, so a full-length code submits itself.
		    ClearCode();
		    foreach (var t in digits)
		    {
		        InputCode(t.ToString());
		    }
		}
	}

	public void OnDisable()
	{
		GameManager.UnregisterGameMessage(this);
	}

	public void OnEnable()
	{
	    // The code starts empty each time the window is shown.
	    ClearCode();
		GameManager.RegisterGameMessage(this, "OnClickHistoryRoom", OnClickHistoryRoom);
	}

	void SetRoom()
	{
		var list = CacheFileManager.ReadRoom();
		if (list != null)
		{
			// The cache keeps the newest room last, so reversing it puts that room on the first
			// button; buttons past the end of the list are cleared.
			list.Reverse();
			for (int i = 0; i < HistoryRoom.Length; i++)
			{
				if (i < list.Count)
				{
					HistoryRoom[i].SetInfo(list[i].Title, list[i].Id);
				}
				else
				{
					HistoryRoom[i].Clear();
				}
			}
		}
		else
		{
			for (int i = 0; i < HistoryRoom.Length; i++)
			{
				HistoryRoom[i].Clear();
			}
		}
	}
}
