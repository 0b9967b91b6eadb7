/*
 * One entry in the recent-rooms list: SetInfo shows a title and room number and enables clicks,
 * and Clear blanks both and disables the collider. A click broadcasts OnClickHistoryRoom with the
 * stored room code as TargetKey, which UIJoinRoomWindow handles.
 */
using UnityEngine;

public class UIHistoryRoomButton : MonoBehaviour
{
	public UILabel Info;
	public UILabel RoomId;

	private string _code;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetInfo(string info, string id)
	{
		Info.text = info;
		RoomId.text = "房号：" + id;
		_code = id;
		GetComponent<BoxCollider>().enabled = true;
	}

	public void OnClick()
	{
		GameManager.SendGameMessage(new GameMessage("OnClickHistoryRoom")
		                            {
			                            TargetKey = _code,
		                            });
	}

    internal void Clear()
    {
        Info.text = string.Empty;
        RoomId.text = string.Empty;
        GetComponent<BoxCollider>().enabled = false;
    }
}
