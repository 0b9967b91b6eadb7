/*
 * Final settlement window. SetWindowData titles the window with the table's type name and fills
 * one panel per result, in list order. If the local player owns the table, it also deletes the
 * stored "myCreateTableId" preference. Share sends a "History" screenshot game message and then
 * passes that message's text to the platform share call. Continue returns to HallScene.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;

public class UIFinishWindowCdd : MonoBehaviour
{
    public UILabel _type;
    public UIPlayerFinalResultPanelCdd[] Players;

    public void SetWindowData(List<FinalResultData> datas)
    {
        _type.text = string.Format("牌局结算（{0}）", GameManager.GameTable.Current.GetTypeName());
        // Players needs at least as many panels as there are results, since the result and the
        // panel share an index.
        for (var i = 0; i < datas.Count; i++)
        {
            Players[i].SetData(datas[i]);
        }
        if (GameManager.GameTable.Current.OwnerUid == GameManager.MyProfile.UID)
        {
            PlayerPrefs.DeleteKey("myCreateTableId");

        }

    }

    public void OnClickShare()
    {
        GameScreenShotMessage msg = new GameScreenShotMessage("History");
        GameManager.SendGameMessage(msg);
        PlatformManager.Current.Share(null, null, null, msg.Message);
    }

    public void OnClickContinue()
    {
        UISceneController.LoadScene("HallScene");
    }
}
