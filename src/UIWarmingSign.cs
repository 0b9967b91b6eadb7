/*
 * Watches the cards left for the player shown by the sibling UIGameTableUser. Each frame it shows
 * Sign while the count is positive and at or below WarmingCount. It plays a male or female voice
 * clip when the count changes to 2 or to 1. _lastLeft holds the last count seen, so clips play
 * only on a change, and it resets to 0 when there is no game info.
 */
using UnityEngine;

[RequireComponent(typeof(UIGameTableUser))]
public class UIWarmingSign : MonoBehaviour
{
    public UISprite Sign;
    /// <summary>
    /// With 3, the sign shows at 3, 2 and 1 cards left. With the default of 0, it never shows.
    /// </summary>
    public int WarmingCount = 0;

    int _lastLeft = 0;
    internal GameInfoData GameInfo
    {
        get
        {
            // Looked up on each access; RequireComponent keeps UIGameTableUser present on this
            // object.
            return GetComponent<UIGameTableUser>().GameInfo;
        }
    }

    internal PlayerInfoData BaseInfo
    {
        get
        {
            return GetComponent<UIGameTableUser>().BaseInfo;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (GameInfo != null)
        {
            if (GameInfo.PokersLeft > 0)
            {
                // SetActive is called only when the wanted state differs from the current one.
                if (Sign.gameObject.activeSelf !=
                   (GameInfo.PokersLeft <= WarmingCount))
                {
                    Sign.gameObject.SetActive
                   (GameInfo.PokersLeft <= WarmingCount);
                }
            }
            else
            {
                // Zero cards left always hides the sign.
                Sign.gameObject.SetActive(false);
            }

            if (_lastLeft != GameInfo.PokersLeft)
            {
                _lastLeft = GameInfo.PokersLeft;
                // Example: going from 3 to 2 plays the "last2" clip once; staying at 2 on later
                // frames plays nothing.
                if (GameInfo.PokersLeft == 2)
                {

                    DarkTonic.MasterAudio.MasterAudio.PlaySound(BaseInfo.IsMale ? "m_last2" : "f_last2");
                }
                else if (GameInfo.PokersLeft == 1)
                {
                    DarkTonic.MasterAudio.MasterAudio.PlaySound(BaseInfo.IsMale ? "m_last1" : "f_last1");

                }

            }


        }
        else
        {
            Sign.gameObject.SetActive(false);
            // Resetting to 0 lets the next game's counts of 2 and 1 trigger their clips again.
            _lastLeft = 0;
        }

    }
}
