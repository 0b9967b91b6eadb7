/*
 * Plane effect. The plane crosses from x 1000 to x -1200 over Duration, while the text slides in
 * from x 100 and fades in, starting halfway through. After the plane finishes, the text waits
 * DestroyDelay, then slides left and fades out before the object is destroyed. With the defaults,
 * the text appears at 0.5 s, fading starts at 3 s, and the effect is destroyed at about 3.5 s.
 */
using UnityEngine;
using DG.Tweening;

public class UIGameEffect_Plane : UIGameEffectBase
{
    public Transform Plane;
    public UISprite Text;
    public AnimationCurve XCurve;
    public float Duration = 1f;
    public float DestroyDelay = 2f;

    public override void Play()
    {
        Plane.localPosition = new Vector3(1000, 0, 0);
        Text.alpha = 0;
        Text.transform.localPosition = new Vector3(100, -70);
        // The text stays inactive until its fade-in tween starts, and OnStart then activates it.
        Text.gameObject.SetActive(false);
        Plane.DOLocalMoveX(-1200, Duration).SetEase(XCurve).OnComplete(() =>
        {
            Text.transform.DOLocalMoveX(-100, 0.5f).SetDelay(DestroyDelay).SetEase(Ease.InCubic);
            Text.DOAlpha(0, 0.5f).SetDelay(DestroyDelay).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        });
        Text.transform.DOLocalMoveX(0, 0.5f).SetDelay(Duration / 2);
        Text.DOAlpha(1, 0.5f).SetDelay(Duration / 2).OnStart(() => 
        {
            Text.gameObject.SetActive(true);
        });
    }
}
