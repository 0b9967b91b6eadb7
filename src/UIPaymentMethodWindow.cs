/*
 * Builds one method button per pay id under the grid, then repositions it; SetMask toggles the
 * mask that the buttons turn on while a request runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPaymentMethodWindow : MonoBehaviour
{
    #region 公开字段
    public UIPaymentMethodButton ButtonTemplate;
    public UIGrid ButtonContainer;
    public UISprite Mask;
    #endregion

    #region 非公开字段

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
    public void SetWindowData(List<string> ids)
    {
        foreach (string id in ids)
        {
            CreateButton(id);
        }
        ButtonContainer.Reposition();

    }
    private void CreateButton(string id)
    {
        GameObject child = NGUITools.AddChild(ButtonContainer.gameObject, ButtonTemplate.gameObject);
        child.SetActive(true);
        var button = child.GetComponent<UIPaymentMethodButton>();
        // Passing this window's GameObject makes the buttons' SendMessage calls reach components
        // here; no click callback is given.
        button.SetButton(id, gameObject, null);
    }

    public void SetMask(bool value)
    {
        Mask.gameObject.SetActive(value);
    }
    #endregion
}
