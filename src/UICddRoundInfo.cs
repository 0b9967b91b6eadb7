/*
 * Fills one history row from a BhpkRoomRecordData: table ID, type and step, date, a win or lose
 * sprite for the local player, and one score item per recorded player. The check-card button is
 * shown only when the record carries a RecordID.
 */
using UnityEngine;

public class UICddRoundInfo : MonoBehaviour
{
    public UILabel RoomID;
    public UISprite IsWin;
    public UILabel Round;
    public UILabel Date;
    public GameObject Button;
    public UIPlayerScoreItem[] Players;
    BhpkRoomRecordData _data;
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(BhpkRoomRecordData data)
    {
        _data = data;
        RoomID.text = data.TableID;
        Round.text = string.Format("{0} 第{1}局",_data.Type, _data.Step);
        Date.text = _data.Date;
        // The win sprite needs the local player's score to be strictly above zero, so a score of 0
        // shows the lose sprite.
        IsWin.spriteName = _data.Players.Find(p => p.UID == GameManager.MyProfile.UID).Score>0?"Hall_W":"Hall_L";

        // Players must have at least as many slots as the record has players, because each record
        // player is written to the slot with the same index.
        for (int i = 0; i < _data.Players.Count; i++)
        {
            Players[i].SetData(_data.Players[i]);
            
        }

        if (string.IsNullOrEmpty(_data.RecordID))
        {
            Button.SetActive(false);
        }
        else
        {
            Button.SetActive(true);
        }
    }

    public void OnClickCheckCard()
    {
    }
}
