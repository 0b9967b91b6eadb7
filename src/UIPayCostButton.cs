/*
 * Amount button for the payment window: SetButton stores the target and amount and shows the
 * amount with a currency sign, and OnClick sends the amount to the target's SetPayCost.
 */
using UnityEngine;

public class UIPayCostButton : MonoBehaviour
{
    #region 公开字段

    #endregion

    #region 非公开字段

    private GameObject _target;
    public UILabel[] Text;
    int value = 0;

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
    public void SetButton(GameObject target, double rate, int money)
    {
        _target = target;
        foreach (var label in Text)
        {
            label.text = "￥" + money;
        }
        value = money;
    }
    public void OnClick()
    {
        _target.SendMessage("SetPayCost", value);

    }

    #endregion
}
