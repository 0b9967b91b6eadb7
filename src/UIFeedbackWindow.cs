/*
 * Shows a feedback window whose prompt, session and type come from the ActionData dictionary given
 * to SetWindowData. On submit it builds a request to the feedback handler carrying the typed text.
 * Session, type and GameManager.Logs are added only when present, and any "action" object in the
 * response is passed on to GameActionManager. The window is hidden right after the request is
 * built, without waiting for the response.
 */
using UnityEngine;

public class UIFeedbackWindow : MonoBehaviour
{
    public UILabel Msg;
    public UIInput InputLabel;
    private string _msg;
    private string _session;
    private string _type;
    void Start()
    {
    
    }

    void Update()
    {
    
    }

    public void SetWindowData(ActionData obj)
    {
        _msg = obj.Dict.GetValue<string>("msg");
        _session = obj.Dict.GetValue<string>("session");
        _type = obj.Dict.GetValue<string>("type");
        // A missing or empty msg falls back to a fixed prompt.
        Msg.text = string.IsNullOrEmpty(_msg) ? "请输入错误信息" : _msg;
    }

    public void OnClcikSubmit()
    {
        if (string.IsNullOrEmpty(InputLabel.value))
        {
            UIGameToastController.AddToast(new GameToastData("请输入错误信息后提交"));
            return;
        }
        var logs = GameManager.Logs;
        var request = GameManager.Network.Request("connector.gameHandler.onFeedback")
            .Add("text", InputLabel.value)
            .OnResponse((response, data) =>
            {
                JsonObject action = data.GetJsonObject("action");
                if (action != null)
                {
                    string type = action.Get<string>("type");
                    GameDictData dict = new GameDictData();
                    dict.FillDatas(action);
                    GameActionManager.Invoke(type, dict);
                }
            });
        if (!string.IsNullOrEmpty(_session))
        {
            request.Add("session", _session);
        }
        if (!string.IsNullOrEmpty(_type))
        {
            request.Add("type", _type);
        }
        if(logs.Count>0)
        {
            request.Add("logs", logs.ToArray());
        }
        UIWindowController.SetWindowState("FeedbackWindow", UIWindowState.Hide);
    }
}
