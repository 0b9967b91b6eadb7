/*
 * Plays an announcement for the given PlayerResultData. A sound plays, then the background slides
 * in from 100 units to the right while fading in, and after that the sign fades in while shrinking
 * from 1.5x. About 2.3 s later the background is hidden and StartHuWindow opens with the data.
 * PlayDiceWindow follows 3.7 s after that with the same data.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class UIHuOnStartSign : MonoBehaviour
{
    public UISprite Sign;
    public UISprite BG;

    // Use this for initialization
	void Start ()
	{
	    
	}

	// Update is called once per frame
	void Update ()
	{
	    
	}

    public void OnStartHu(PlayerResultData data)
    {
        StartCoroutine(StartHu(data));
    }

    IEnumerator StartHu(PlayerResultData data)
    {
        MasterAudio.PlaySound("huang_zhuang");
        Sign.alpha = 0;
        BG.alpha = 0;
        BG.gameObject.SetActive(true);
        BG.transform.DOLocalMoveX(100, 0.3f).From().SetRelative();
        BG.DOAlpha(1, 0.3f)
            .OnComplete(() =>
            {
                Sign.DOAlpha(1, 0.2f);
                Sign.transform.DOScale(1.5f, 0.2f).From();
            });

        yield return new WaitForSeconds(2);
        BG.DOAlpha(0, 0.3f);
        yield return new WaitForSeconds(0.3f);
        BG.gameObject.SetActive(false);

        UIWindowController.CreateWindow("StartHuWindow", UIWindowState.Show, data);

        yield return new WaitForSeconds(3.7f);
        UIWindowController.CreateWindow("PlayDiceWindow", UIWindowState.Show, data);
    }
}
