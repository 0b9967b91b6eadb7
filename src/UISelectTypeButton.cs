/*
 * A card-type button that shows whether it is available and, when clicked while available, posts
 * PopSelectedCardsType carrying its PlayCardsType.
 */
using UnityEngine;

public class UISelectTypeButton : MonoBehaviour
{
    public PlayCardsType PlayCardsType;
    public GameObject ActiveView;
	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
	
	public void SetButtonActive(bool value)
	{ 
		ActiveView.SetActive(value);
		// Inactive buttons are tinted grey at 60% brightness.
		GetComponent<UISprite>().color = ActiveView.activeSelf? Color.white : new Color(0.6f,0.6f,0.6f,1);
	}
	
	public void OnClick()
	{
		if(ActiveView.activeSelf)
			GameManager.SendGameMessage(new GameMessage("PopSelectedCardsType"){ ContextData = PlayCardsType});
	 }
}
