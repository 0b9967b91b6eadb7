/*
 * Lets the player pick or type a top-up amount and sends it to the server. SetWindowData reads pay
 * id, rate, custom range, tips and fixed amounts, creating one button per fixed amount; the
 * buttons and the input both end in _payCost, shown multiplied by the rate. OnClickPay sends the
 * pay id and amount, applies any returned action, and passes the pay context to the platform
 * payment.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPaymentWindow : MonoBehaviour
{
    #region 公开字段

    //充值标准金额按钮
    public GameObject ButtonTemplate;

    public UIGrid ButtonContainer;

    public UIInput Input;

    //个性渠道账户文本
    public UILabel CustomLongbi;

    public UILabel Tips;

    public UILabel CustomLabel;

    //遮罩

    public GameObject Mask;
    #endregion

    #region 非公开字段

    private int _min;

    private int _max;

    private double _rate;

    private string _payId;

    private int _payCost;

    private List<UIPayCostButton> _buttons =new List<UIPayCostButton>();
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
    public void SetWindowData(JsonObject data)
    {
        _payId = JsonObjectUtility.Get<string>(data,"payId");
        _rate = JsonObjectUtility.Get<double>(data, "rate");
        var customs = JsonObjectUtility.GetArray(data, "custom");
        if (customs != null)
        {
            // The custom array must hold min then max as boxed ints; without it both stay 0 and
            // OnInput clamps every typed amount to 0.
            _min = (int)customs[0];
            _max = (int)customs[1];
            CustomLabel.text = string.Format("请输入您要充值的其他金额（ ￥{0} ~ ￥{1} ）：", _min, _max);
        }
        Tips.text = JsonObjectUtility.Get<string>(data, "info");

        var fixeds = JsonObjectUtility.GetArray(data, "fixed");
        if (fixeds != null)
        {
            foreach (int money in fixeds)
            {
                CreateButton(money, _rate);
            }
        }
        ButtonContainer.Reposition();
    }
    private void CreateButton(int money, double rate)
    {
        GameObject child = NGUITools.AddChild(ButtonContainer.gameObject, ButtonTemplate.gameObject);
        child.SetActive(true);
        var button = child.GetComponent<UIPayCostButton>();
        button.SetButton(gameObject, rate, money);
        // D4 zero-pads the name, so amount 50 gives button0050.
        button.name = "button" + money.ToString("D4");
        // The first fixed button is toggled on and clicked, so the window opens with that amount
        // selected.
        if (_buttons.Count == 0)
        {
            child.GetComponent<UIToggle>().Set(true);
            button.OnClick();
        }
        _buttons.Add(button);
    }

    public void OnInput()
    {
        int payCost;
        // With range 10 to 5000, typing 3 becomes 10 and typing 9000 becomes 5000, both written
        // back to the input; text that is not an integer sets _payCost to 0 and leaves the
        // converted label unchanged.
        if (int.TryParse(Input.value,out payCost))
        {
            if (payCost < _min)
            {
                payCost = _min;
                Input.value = payCost.ToString();
            }
            else if (payCost > _max)
            {
                payCost = _max;
                Input.value = payCost.ToString();
            }
            CustomLongbi.text = (payCost * _rate).ToString();
            this._payCost = payCost;
        }
        else
        {
            this._payCost = 0;
        }
    }

    public void SetPayCost(int value)
    {
        this._payCost = value;
        Input.value = value.ToString();
        CustomLongbi.text = (this._payCost * _rate).ToString();
    }
    public void OnClickPay()
    {
        // The mask stays on until a reply arrives, OK or not.
        Mask.SetActive(true);

        //调用服务端支付接口
        GameManager.Network.Request("connector.payHandler.pay").
            Add("payId", _payId).
            Add("payCost", _payCost).
            OnResponse((response, data) =>
            {
                if (JsonObjectUtility.IsOK(data))
                {
                    var payId = JsonObjectUtility.Get<string>(data, "payId"); //支付方式
                    var action = JsonObjectUtility.GetJsonObject(data, "action"); //改变玩家金钱数量
                    if (action != null)
                    {
                        var type = JsonObjectUtility.Get<string>(action, "type");
                        var actionData = new GameDictData();
                        actionData.FillDatas(action);
                        GameActionManager.Invoke(type, actionData);
                    }
                    var context = JsonObjectUtility.GetArray(data, "payContext"); //支付描述
                    if (context != null)
                    {
                        var payContext = new Dictionary<string, string>();
                        // payContext is a flat key, value list; a trailing odd key is dropped and
                        // repeated keys keep their first value, so [a,1,b,2,a,3] gives a=1, b=2.
                        for (var i = 0; i < context.Count - 1; i = i + 2)
                        {
                            if (!payContext.ContainsKey((string)context[i]))
                            {
                                payContext.Add((string)context[i], (string)context[i + 1]);
                            }
                        }

                        // Platform payment starts only when the reply has a payContext.
                        PlatformManager.Current.Pay(payId, payContext);
                    }
                }
                Mask.SetActive(false);
            });

    }
    #endregion
}
