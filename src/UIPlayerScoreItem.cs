using UnityEngine;

public class UIPlayerScoreItem : MonoBehaviour
{
	public UILabel Name;
	public UILabel UID;
	public UILabel Score;
	public UILabel ScoreSum;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Each label gets a fixed prefix in front of the record value.
	/// </summary>
	internal virtual void SetData(PlayerRecordData playerMjRecord)
	{
		Name.text = playerMjRecord.NickName;
		UID.text = "UID：" + playerMjRecord.UID;
		Score.text = "本局：" + playerMjRecord.Score;
		ScoreSum.text = "累计：" + playerMjRecord.TotalScore;
	}
}
