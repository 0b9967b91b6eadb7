/*
 * Text effect with two modes. Show slides the sprite from x 100 to 0 while fading it in over
 * Duration, holds for DestroyDelay, then slides to x -100 and fades out. The other mode shrinks
 * the sprite from three times its scale while fading it in, holds, then grows slightly and fades
 * out in half of Duration. Both destroy the object when the fade-out ends.
 */
using UnityEngine;
using DG.Tweening;

public class UIGameEffect_Text : UIGameEffectBase
{
    public UISprite Text;
    public float Duration = 0.5f;
    public float DestroyDelay = 2;
    public UIGameEffectTextMode Mode = UIGameEffectTextMode.Show;
    public override void Play()
    {
        // Alpha starts at zero so the sprite does not flash at full opacity when it is activated.
        Text.alpha = 0;
        if (Mode == UIGameEffectTextMode.Show)
        {
            Text.transform.localPosition = new Vector3(100, -70);
            Text.gameObject.SetActive(false);

            // With the defaults, Show fades in during 0–0.5 s, holds until 2.5 s, and is gone at 3
            // s.
            Text.transform.DOLocalMoveX(0, Duration);
            Text.DOAlpha(1, Duration).OnStart(() =>
            {
                Text.gameObject.SetActive(true);
            }).OnComplete(() =>
            {
                Text.transform.DOLocalMoveX(-100, Duration).SetDelay(DestroyDelay).SetEase(Ease.OutCubic);
                Text.DOAlpha(0, Duration).SetDelay(DestroyDelay).OnComplete(() =>
                {
                    Destroy(gameObject);
                });
            });
        }
        else
        {
            Text.gameObject.SetActive(false);
            // From() makes the tween start at scale 3 and end at the sprite's current scale.
            Text.transform.DOScale(3, Duration).From();
            Text.DOAlpha(1, Duration).OnStart(() =>
            {
                Text.gameObject.SetActive(true);
            }).OnComplete(() =>
            {
                // The fade-out takes half of Duration: with the defaults, it runs from 2.5 s to
                // 2.75 s after the fade-in ends.
                Text.transform.DOScale(1.2f, Duration / 2).SetDelay(DestroyDelay).SetEase(Ease.OutCubic);
                Text.DOAlpha(0, Duration / 2).SetDelay(DestroyDelay).OnComplete(() =>
                {
                    Destroy(gameObject);
                });
            });
        }
    }
}
