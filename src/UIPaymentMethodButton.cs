/*
 * One payment method button: SetButton picks its sprites from the pay id and remembers the window
 * and callback, and OnClick asks the server for that method's pay info. On an OK reply the window
 * is hidden and a PaymentWindow is created with the reply data.
 */
using System;
using UnityEngine;

public class UIPaymentMethodButton : MonoBehaviour
{
    #region 公开字段

    #endregion

    #region 非公开字段
    public UISprite  BG;
    public UISprite Icon;

    private Action      _onClickAction;
    private GameObject  _target;
    private string      _payID;
    #endregion

    #region 属性

    #endregion

    #region Unity方法

    void Start()
    {
        
    }

    void Update()
    {
         
    }
    #endregion

    #region 方法
    public void SetButton(string payId, GameObject target, Action callback)
    {
        _payID = payId;
        _onClickAction = callback;

        _target = target;

        // Only the id alipay gets the first sprite pair; every other id gets the second.
        BG.spriteName = payId == "alipay" ? "Hall_Bt07" : "Hall_Bt05";
        BG.MakePixelPerfect();

        Icon.spriteName = payId == "alipay" ? "Hall_03-1" : "Hall_02-1";
        Icon.MakePixelPerfect();
    }
    public void OnClick()
    {
        // The optional callback runs before the request is sent.
        if (_onClickAction != null) _onClickAction();

        // target must have SetMask and HideWindow methods. The window is hidden only on an OK
        // reply; after a failure the mask goes off again.
        _target.SendMessage("SetMask", true);
        GameManager.Network.Request("connector.payHandler.getPayInfo").
            Add("payId", _payID).
            OnResponse((response, data) =>
            {
                if (JsonObjectUtility.IsOK(data))
                {
                    _target.SendMessage("HideWindow");
                    // The reply JsonObject is passed as the new window's data.
                    UIWindowController.CreateWindow("PaymentWindow", UIWindowState.Show, data);
                }
                else
                {
                    _target.SendMessage("SetMask", false);
                }
            });
    }
    #endregion
}
