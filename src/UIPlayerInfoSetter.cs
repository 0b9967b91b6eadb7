/*
 * Sends a player's info to Target through SendMessage("OnSetPlayerInfo"). A player found locally
 * is sent at once. Otherwise a server fetch is started, and the local cache is polled for up to 10
 * seconds; nothing is sent if the player never arrives.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIPlayerInfoSetter : MonoBehaviour {

    public GameObject Target;

    public void Awake()
    {
        // Without an assigned Target, the message goes to this component's own GameObject.
        if (Target == null)
        {
            Target = gameObject;
        }
    }

    public void  SetPlayerInfo(int uid)
    {
        StartCoroutine(BeginSetPlayerInfo(uid));
    }

    IEnumerator BeginSetPlayerInfo(int uid)
    {

        var player = GameManager.Players.GetPlayerInfoLocal(uid);
        var time = DateTime.Now;

        if (player != null)
        {
            Target.SendMessage("OnSetPlayerInfo", player);
        }
        else
        {
            GameManager.Players.GetPlayerInfoFromServer(uid);

            while (DateTime.Now - time < TimeSpan.FromSeconds(10))
            {
                // Yielding a plain value waits one frame, so the local cache is checked once per
                // frame until the player appears or 10 seconds pass.
                yield return 10;

                player = GameManager.Players.GetPlayerInfoLocal(uid);
                if (player != null)
                {
                    Target.SendMessage("OnSetPlayerInfo", player);
                    break;
                }
            }
        }
    }


}
