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
	internal virtual void SetData(PlayerRecordData playerRecord)
	{
		Name.text = playerRecord.NickName;
		UID.text = "UID：" + playerRecord.UID;
		Score.text = "本局：" + playerRecord.Score;
		ScoreSum.text = "累计：" + playerRecord.TotalScore;
	}
}
