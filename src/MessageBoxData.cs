/*
 * Gathers the title, message, font size, Povit, buttons and cancel settings of one message box.
 * Every constructor chains to the parameterless one, so Buttons is never null after construction,
 * FontSize starts at 42 and Povit starts at None. The AddButton overloads append a button and
 * return the same object, so calls can be chained.
 */
using System;
using System.Collections.Generic;

public class MessageBoxData
{

    public MessageBoxData ()
    {
        Buttons = new List<MessageBoxButtonData> ();
        FontSize = 42.0f;
        Povit = PovitType.None;
    }

    public MessageBoxData (string title, string message) : this()
    {
        Title = title;
        Message = message;
    }

    /// <summary>
    /// A null buttons array adds nothing.
    /// </summary>
    public MessageBoxData (string title, string message, params MessageBoxButtonData[] buttons) : this()
    {
        Title = title;
        Message = message;
        if (buttons != null) {
            Buttons.AddRange (buttons);
        }
    }

    /// <summary>
    /// CancelData is created here holding only the cancel URL. The other constructors leave it
    /// null.
    /// </summary>
    public MessageBoxData (string title, string message, bool cancelable, string cancelUrl , params MessageBoxButtonData[] buttons) : this()
    {
        Title = title;
        Message = message;
        Cancelable = cancelable;
        CancelData = new MessageBoxButtonData ();
        CancelData.Url = cancelUrl;
        if (buttons != null) {
            Buttons.AddRange (buttons);
        }
    }

    /// <summary>
    /// Each name becomes a button with no callback and no URL. A call with only strings after the
    /// title and message binds here, so new MessageBoxData("t", "m", "OK") gives one OK button.
    /// </summary>
    public MessageBoxData (string title, string message, params string[] btnNames) : this()
    {
        Title = title;
        Message = message;
        if (btnNames != null) {
            foreach (var item in btnNames) {
                Buttons.Add (new MessageBoxButtonData(item));
            }
        }
    }

    public string Title {
        get;
        set;
    }

    public string Message {
        get;
        set;
    }

    public List<MessageBoxButtonData> Buttons {
        get;
        set;
    }

    public float FontSize {
        get;
        set;
    }

    public PovitType Povit {
        get;
        set;
    }

    public bool Cancelable {
        get;
        set;
    }

    public MessageBoxButtonData CancelData {
        get;
        set;
    }

    public ActionData CancelAction {
        get;
        set;
    }

    /// <summary>
    /// Returns this so that calls chain, as in new MessageBoxData(t,
    /// m).AddButton("OK").AddButton("Cancel").
    /// </summary>
    public MessageBoxData AddButton(MessageBoxButtonData data)
    {
        Buttons.Add (data);
        return this;
    }

    public MessageBoxData AddButton(string name , Action<MessageBoxButtonData> callBack)
    {
        Buttons.Add (new MessageBoxButtonData (name, callBack));
        return this;
    }

    public MessageBoxData AddButton(string name , string url)
    {
        Buttons.Add (new MessageBoxButtonData (name, url));
        return this;
    }

    public MessageBoxData AddButton(string name)
    {
        Buttons.Add (new MessageBoxButtonData (name));
        return this;
    }
}
