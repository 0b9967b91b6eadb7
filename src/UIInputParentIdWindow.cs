/*
 * Lets the player enter an inviter ID, filled in from GameManager.BindId when that is positive,
 * and submits it to the bindParentId handler. The window hides on an OK response and shows a toast
 * otherwise.
 */
using UnityEngine;

public class UIInputParentIdWindow : MonoBehaviour
{
    public UIInput InputCode;
    void Start()
    {
        Init();
    }

    void Update()
    {
    
    }

    void Init()
    {
        // A BindId of 0 or less leaves the field as it was.
        if (GameManager.BindId > 0)
        {
            InputCode.value = GameManager.BindId.ToString();
        }
    }

    public void Submit()
    {
        // Empty input sends nothing; the window closes only after the server accepts the ID.
        if (!string.IsNullOrEmpty(InputCode.value))
        {
            GameManager.Network.Request("connector.gameHandler.bindParentId")
                .Add("id", InputCode.value)
                .OnResponse((response, data) =>
                {
                    if (data.IsOK())
                    {
                        UIWindowController.SetWindowState("InputParentIdWindow", UIWindowState.Hide);
                    }
                    else
                    {
                        UIGameToastController.AddToast(new GameToastData("邀请人ID无效，请重新输入！"));
                    }
                });
        }
    }
}
