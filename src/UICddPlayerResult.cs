/*
 * Shows one player's result for a round. SetData stores the record, shows the room-owner sign when
 * the player's UID matches the current table's owner, asks the sibling UIPlayerInfoSetter for that
 * UID's profile, and writes the signed score. OnSetPlayerInfo then fills the avatar, nickname and
 * "UID:" label from the PlayerInfoData it receives.
 */
using UnityEngine;

using DG.Tweening;

public class UICddPlayerResult : MonoBehaviour
{
    public UITexture Avatar;
    public UILabel Name;
    public UILabel UID;
    public GameObject RoomOnwerSign;
    public CardView[] Cards;
    public UILabel CardsCount;
    public UISprite Times;
    public UILabel Score;

    public GameObject WinSign;

    UIPlayerInfoSetter _setter;
    /// <summary>
    /// Looks up the UIPlayerInfoSetter on this object on first access and reuses the cached
    /// reference afterwards.
    /// </summary>
    public UIPlayerInfoSetter Setter
    {
        get
        {
            if (_setter == null)
            {
                _setter = GetComponent<UIPlayerInfoSetter>();
            }
            return _setter;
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

    public PlayerResultData DataContext
    {
        get;
        private set;
    }

    internal void SetData(PlayerResultData data)
    {
        DataContext = data;
        if (DataContext != null)
        {
            RoomOnwerSign.SetActive(DataContext.UID == GameManager.GameTable.Current.OwnerUid);
            Setter.SetPlayerInfo(DataContext.UID);
            // Only positive scores get an explicit plus sign: 5 shows "+5", 0 shows "0", and -3
            // shows "-3" from its own minus.
            Score.text = DataContext.Score > 0 ? "+" + DataContext.Score : DataContext.Score.ToString();
        }
    }

    void OnSetPlayerInfo(PlayerInfoData data)
    {
        CacheFileManager.SetImage(data.AvatarUrl, Avatar);
        Name.text = data.NickName;
        UID.text = "UID:" + data.UID.ToString();
    }
}
