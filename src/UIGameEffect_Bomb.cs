/*
 * Bomb effect. Over 0.5 s the sprite flies from the lower left to just below centre, spinning two
 * full turns, with X and Y eased by separate curves for an arcing path. On landing it optionally
 * vibrates, shows the explosion, fades, stops the sparks and grows threefold. After that it hides
 * and waits for the explosion particles to die before destroying the effect.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

public class UIGameEffect_Bomb : UIGameEffectBase
{
    public UISprite Bomb;
    public ParticleSystem Explosion;
    public ParticleSystem Sparks;

    public AnimationCurve XCurve;
    public AnimationCurve YCurve;

    public override void Play()
    {
        Explosion.gameObject.SetActive(false);
        Bomb.transform.localPosition = new Vector3(-480, -450, 0);
        // LocalAxisAdd adds -720° to the current rotation, which is two clockwise turns regardless
        // of the starting angle.
        Bomb.transform.DOLocalRotate(new Vector3(0, 0, -720), 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear);
        Bomb.transform.DOLocalMoveX(0, 0.5f).SetEase(XCurve);
        Bomb.transform.DOLocalMoveY(-40, 0.5f).SetEase(YCurve).OnComplete(() =>
        {
            if (GameSettingManager.VibrationEnable)
            {
                Handheld.Vibrate();
            }
            Explosion.gameObject.SetActive(true);
            Bomb.DOAlpha(0, 0.2f);
            Sparks.Stop();
            Bomb.transform.DOScale(3, 0.3f).OnComplete(() => 
            {
                Bomb.gameObject.SetActive(false);
                StartCoroutine(CheckAlive());
            });
        });
    }

    /// <summary>
    /// Polling once a second means the object can outlive its particles by up to a second.
    /// </summary>
    IEnumerator CheckAlive()
    {
        while (Explosion.IsAlive()) 
        {
            yield return new WaitForSeconds(1);
        }
        Destroy(gameObject);
    }
}
