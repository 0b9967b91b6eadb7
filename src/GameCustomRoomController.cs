/*
 * Holds the settings of one custom room: password, base, bomb and spring scores, owner, definition
 * id and the uids of the players currently in it. LoadDatas copies these from a server JSON
 * object. Id is not set there and must be assigned separately.
 */
using System.Collections.Generic;
using LitJson;

public class GameCustomRoomController
{
    private int _id;
    private string _roomDefId;
    private string _passWord;
    private int _baseScore;
    private int _bombScore;
    private int _springScore;
    private int _ownerUid;
    
    public GameCustomRoomController()
    {
        CurrentPlayerUids = new List<int>();
    }
    
    public int Id
    {
        get { return _id; }
        set { _id = value; }
    }

    public string RoomDefId
    {
        get { return _roomDefId; }
        set { _roomDefId = value; }
    }

    public string Password
    {
        get { return _passWord; }
        set { _passWord = value; }
    }

    public int BaseScore
    {
        get { return _baseScore; }
        set { _baseScore = value; }
    }
    
    public int BombScore
    {
        get { return _bombScore; }
        set { _bombScore = value; }
    }
    
    public int SpringScore
    {
        get { return _springScore; }
        set { _springScore = value; }
    }

    public int OwnerUid
    {
        get { return _ownerUid; }
        set { _ownerUid = value; }
    }
    
    public List<int> CurrentPlayerUids { get; set; }

    /// <summary>
    /// Uids are appended without clearing the list, so loading twice duplicates them.
    /// GameManager.ClearGameCustomRooms swaps in a fresh controller instead.
    /// </summary>
    internal void LoadDatas(JsonObject data)
    {
        Password = JsonObjectUtility.Get<string>(data, "password");
        BaseScore = JsonObjectUtility.Get<int>(data, "baseScore");
        BombScore = JsonObjectUtility.Get<int>(data, "bombScore");
        SpringScore = JsonObjectUtility.Get<int>(data, "springScore");
        OwnerUid = JsonObjectUtility.Get<int>(data, "ownerUid");
        RoomDefId = JsonObjectUtility.Get<string>(data, "roomDefId");
        
        var playerUids = JsonObjectUtility.GetArray(data, "playerUids");
        // A missing "playerUids" array leaves the list as it was; each element is cast to int
        // while iterating.
        if (playerUids != null)
        {
            foreach (int uid in playerUids)
            {
                CurrentPlayerUids.Add(uid);
            }
        }
    }
}
