/*
 * Carries one message box button: its label, an optional callback, URL, session, tag and
 * ActionData, plus a width and an auto-click value.
 */
using System;

public class MessageBoxButtonData
{
    /// <summary>
    /// Every constructor sets Width to 121. Name and the other properties stay null unless they are
    /// given.
    /// </summary>
    public MessageBoxButtonData()
    {
        Width = 121;
    }

    /// <summary>
    /// autoClick is an int here but is stored in the float AutoClick. It defaults to 0.
    /// </summary>
    public MessageBoxButtonData (string name, int autoClick = 0)
    {
        Width = 121;
        Name = name;
        AutoClick = autoClick;
    }

    public MessageBoxButtonData(string name , Action<MessageBoxButtonData> callBack, int autoClick = 0)
    {
        Width = 121;
        Name = name;
        CallBack = callBack;
        AutoClick = autoClick;
    }

    public MessageBoxButtonData(string name , string url, int autoClick = 0)
    {
        Width = 121;
        Name = name;
        Url = url;
        AutoClick = autoClick;
    }

    public string Name {
        get;
        set;
    }

    public string Url {
        get;
        set;
    }

    public string Session {
        get;
        set;
    }

    public float Width {
        get;
        set;
    }

    public float AutoClick {
        get;
        set;
    }

    public object Tag {
        get;
        set;
    }

    public Action<MessageBoxButtonData> CallBack {
        get;
        set;
    }

    public ActionData Action {
        get;
        set;
    }
}
