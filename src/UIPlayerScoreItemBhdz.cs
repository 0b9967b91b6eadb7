/*
 * Player score row that adds card icons to the base row according to GroupCode: 0 hides every
 * card, 1 or 2 shows only the first card as Pub_Card1 or Pub_Card2, and 3 shows all cards named by
 * position (Pub_Card1, Pub_Card2, …). Other codes leave the icons as they were.
 */
using UnityEngine;

public class UIPlayerScoreItemBhdz : UIPlayerScoreItem
{
    public UISprite[] Cards;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    internal override void SetData(PlayerRecordData playerRecord)
    {
        base.SetData(playerRecord);
        switch (playerRecord.GroupCode)
        {
            case 0:
                for (int i = 0; i < Cards.Length; i++)
                {
                    Cards[i].gameObject.SetActive(false);
                }
                break;
            case 1:
                // Cases 1 and 2 index Cards[0] and Cards[1], so the array needs at least two
                // entries.
                Cards[0].gameObject.SetActive(true);
                Cards[0].spriteName = "Pub_Card1";
                Cards[1].gameObject.SetActive(false);
                break;
            case 2:
                Cards[0].gameObject.SetActive(true);
                Cards[0].spriteName = "Pub_Card2";
                Cards[1].gameObject.SetActive(false);
                break;
            case 3:
                for (int i = 0; i < Cards.Length; i++)
                {
                    Cards[i].gameObject.SetActive(true);
                    Cards[i].spriteName = "Pub_Card" + (i + 1);
                }
                break;
            default:
                break;
        }
    }
}
