/*
 * Rocket effect. It rises at 0.8 scale from y -650 to off-screen y 1050, then flips upside down at
 * full size and drops to y 60. On impact the explosion is shown, the rocket is hidden, and the
 * effect is destroyed once the particles finish.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class UIGameEffect_Rocket : UIGameEffectBase {
    public Transform Rocket;
    public UISprite RocketSprite;

    public ParticleSystem Explosion;
	public override void Play()
	{
        Rocket.localScale = new Vector3(0.8f, 0.8f, 1);
        Explosion.gameObject.SetActive(false);
        Rocket.localPosition = new Vector3(0, -650);
        Rocket.DOLocalMoveY(1050, 0.5f).SetEase(Ease.InCubic).OnComplete(() =>
        {
            // The negative Y scale mirrors the sprite vertically so it points down for the
            // descent.
            Rocket.localScale = new Vector3(1, -1, 1);
            Rocket.DOLocalMoveY(60, 0.5f).SetEase(Ease.InCubic).OnComplete(() =>
            {
                Explosion.gameObject.SetActive(true);
                Rocket.gameObject.SetActive(false);
                StartCoroutine(CheckAlive());
            });
        });
	}

    /// <summary>
    /// Checked once a second, so destruction can lag the particles by up to a second.
    /// </summary>
    IEnumerator CheckAlive()
    {
        // As the bomb does, the effect is destroyed once the explosion particles finish.
        while (Explosion.IsAlive())
        {
            yield return new WaitForSeconds(1);
        }
        Destroy(gameObject);
    }
}
