/*
 * Carries a network error for display: the exception's code and text, a message for the user, a
 * button caption, and the action that button should run. Invoke runs that action and passes in the
 * record itself; with no action set it does nothing.
 */
using System;


/// <summary>
/// 游戏网络错误信息
/// </summary>
internal class GameNetworkErrorData
{
    private Action<GameNetworkErrorData> _callback;

    public GameNetworkErrorData(int errorCode, string errorMessage, string text, string buttonText, Action<GameNetworkErrorData> callback)
    {
        this.ErrorCode = errorCode;
        this.ErrorMessage = errorMessage;
        this.Text = text;
        this.ButtonText = buttonText;
        this._callback = callback;
    }

    /// <summary>
    /// 错误码
    /// </summary>
    public int ErrorCode { get; private set; }

    /// <summary>
    /// 错误消息
    /// </summary>
    public string ErrorMessage { get; private set; }

    /// <summary>
    /// 文本
    /// </summary>
    public string Text { get; private set; }

    /// <summary>
    /// 按钮文字
    /// </summary>
    public string ButtonText { get; private set; }

    public void Invoke()
    {
        if (_callback != null)
        {
            _callback(this);
        }
    }
}
