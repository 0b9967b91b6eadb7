/*
 * Shows one toast message and destroys itself after its lifetime. SetData must run first, since
 * Update does nothing while DataContext is null; with fading on, Update fades the background out
 * once LifeTime passes.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class UIGameToast : MonoBehaviour
{
    #region 公开字段
    public UILabel Content;
    public UISprite BG;
    #endregion

    #region 非公开字段

    private DateTime _startTime;
    private bool _isFadeOut;
    private float _fadeTime;
    #endregion

    #region 属性

    public GameToastData DataContext
    {
        get; set;
    }
    #endregion

    #region Unity方法

    void Start()
    {

    }

    void Update()
    {
        if (DataContext != null)
        {
            var sec = (DateTime.Now - _startTime).TotalSeconds;
            if (_isFadeOut && sec > DataContext.LifeTime)
            {
                _isFadeOut = false;
                // Fade length is LifeTime capped at 1 s: LifeTime 3 fades for 1 s and is destroyed
                // at 4 s, LifeTime 0.5 fades 0.5 s and is destroyed at 1 s; without fading,
                // _fadeTime stays 0 and the toast goes at LifeTime.
                _fadeTime = DataContext.LifeTime > 1 ? 1 : DataContext.LifeTime;
                BG.DOAlpha(0, _fadeTime);
            }
            if (sec > DataContext.LifeTime + _fadeTime)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
        }
    }
    #endregion

    #region 方法
    public void SetData(GameToastData data,bool isFadeOut)
    {
        _isFadeOut = isFadeOut;
        _startTime = DateTime.Now;
        DataContext = data;
        if (Content != null)
        {
            Content.text = DataContext.Content;
        }
    }

    public void OnShowToast()
    {
        BG.DOAlpha(0, 0.5f).From();
    }

    public void OnHideToast(float duration)
    {
    }
    #endregion
}
