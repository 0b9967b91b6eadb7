/*
 * Fills one player's final totals. SetData asks the sibling UIPlayerInfoSetter for that UID's
 * profile, shows the room-owner marker for the table owner, and writes the UID, top score, win and
 * loss counts, total and prize. OnSetPlayerInfo later fills only the avatar and nickname from the
 * returned profile.
 */
using UnityEngine;
using DG.Tweening;

public class UIPlayerFinalResultPanelCdd : MonoBehaviour
{
    public UITexture Avatar;
    public UILabel Name;
    public UILabel UID;
    public UILabel HighScore;
    public UILabel WinCount;
    public UILabel LoseCount;
    public UILabel TotalScore;
    public UILabel Money;
    public GameObject RoomOwner;
    public GameObject Award;

    UIPlayerInfoSetter _setter;
    /// <summary>
    /// Looks up the component on every access rather than caching it.
    /// </summary>
    public UIPlayerInfoSetter Setter
    {
        get
        {
            return GetComponent<UIPlayerInfoSetter>();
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
    internal void SetData(FinalResultData data)
    {
        Setter.SetPlayerInfo(data.UID);
        RoomOwner.SetActive(data.UID == GameManager.GameTable.Current.OwnerUid);
        UID.text = "UID:" + data.UID.ToString();
        HighScore.text = data.MaxScore.ToString();
        WinCount.text = data.WinCount.ToString();
        LoseCount.text = data.LoseCount.ToString();
        TotalScore.text = data.TotalScore.ToString();
        // The award marker needs a positive prize. The prize label is written in every case, so 0
        // or a negative value still shows.
        Award.SetActive(data.Prize > 0);
        Money.text = data.Prize.ToString();
    }

    void OnSetPlayerInfo(PlayerInfoData data)
    {
        CacheFileManager.SetImage(data.AvatarUrl, Avatar);
        Name.text = data.NickName;
    }
}
