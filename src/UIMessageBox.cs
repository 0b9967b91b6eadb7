/*
 * Fills a message box window from a MessageBoxData: title, message, font size, text pivot, an
 * optional cancel button and one cloned button per entry in the data's button list, laid out by a
 * grid. The static ShowMessageBox overloads wrap their arguments in a MessageBoxData and pass it
 * to the data overload. That overload asks UIWindowController to create the "MessageBox" window in
 * the Show state. Each frame the component checks whether the content label's height has changed.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class UIMessageBox : MonoBehaviour , IWindowBehaviour 
{

    public UILabel Content;
    public UILabel Title;
    public UIGrid ButtonGrid;
    public UIMessageBoxButton ButtonTemplate;
    public UIMessageBoxButton CanselButton;
    /// <summary>
    /// Replaced on every SetWindowData call, and set to null when the cast fails; CancelWindow
    /// reads the cancel entry from it.
    /// </summary>
    private MessageBoxData _currentData;
    void Start()
    {
    }
    public bool SetWindowData(object data)
    {
        // Returns false and builds nothing when data is not a MessageBoxData or any of Content,
        // Title, ButtonTemplate or ButtonGrid is unassigned; CanselButton is optional.
        _currentData = data as MessageBoxData;
        if (_currentData != null
            && Content != null
            && Title != null
            && ButtonTemplate != null
            && ButtonGrid != null)
        {
            Title.text = _currentData.Title;
            Content.text = _currentData.Message;
            Content.fontSize = (int)_currentData.FontSize;
            // None keeps the prefab's pivot. Other values are mapped by enum name, so
            // Povit's names must match UIWidget.Pivot's or Enum.Parse throws.
            if (_currentData.Povit != PovitType.None)
            {
                Content.pivot = (UIWidget.Pivot)System.Enum.Parse(typeof(UIWidget.Pivot), _currentData.Povit.ToString());
            }
            if (CanselButton != null)
            {
                // The cancel button is shown only when the data is cancelable, but it receives the
                // cancel data either way.
                CanselButton.gameObject.SetActive(_currentData.Cancelable);
                CanselButton.SetData(gameObject, _currentData.CancelData);
            }

            for (int i = 0; i < _currentData.Buttons.Count; i++)
            {
                var buttondata = _currentData.Buttons[i];
                // The cell width only grows, so it ends as the largest of its starting value and
                // every button's Width, and all buttons share the widest slot.
                ButtonGrid.cellWidth = Math.Max(ButtonGrid.cellWidth, buttondata.Width);
                var btnObj = Instantiate(ButtonTemplate);
                // A clone is kept only if SetData accepts its data. Names use the list index, so
                // kept names skip any dropped entry, e.g. Btn0, Btn2.
                if (btnObj != null && btnObj.SetData(gameObject, buttondata))
                {
                    btnObj.gameObject.SetActive(true);
                    btnObj.name = "Btn" + i;
                    btnObj.transform.parent = ButtonGrid.transform;
                    ButtonGrid.AddChild(btnObj.transform);
                    // Setting transform.parent keeps the clone's world scale, so the local scale
                    // is reset to match the template size under the grid.
                    btnObj.transform.localScale = Vector3.one;
                }
                else
                {
                    Destroy(btnObj.gameObject);
                }

            }
            ButtonGrid.Reposition();
            UpdateDialogHeight();

            return true;
        }
        return false;
    }

    public void CloseMessageBox()
    {
        // Sent with default options, so some component on this object must have a HideWindow
        // method or Unity logs an error.
        gameObject.SendMessage("HideWindow");
    }

    public void CancelWindow()
    {
        if (_currentData != null && _currentData.CancelData != null)
        {
            if (_currentData.CancelData.CallBack != null)
            {
                // The callback receives the cancel data itself; nothing runs when no data was set
                // or it has no cancel entry.
                _currentData.CancelData.CallBack(_currentData.CancelData);
            }
            if (!string.IsNullOrEmpty(_currentData.CancelData.Url))
            {
            }
            if (!string.IsNullOrEmpty(_currentData.CancelData.Session))
            {
            }
        }
    }

    void Update()
    {
        UpdateDialogHeight();
    }

    /// <summary>
    /// No label height is -1, so the first UpdateDialogHeight call takes the changed branch.
    /// </summary>
    float oldContentHeight = -1;

    [ContextMenu("Execute")]
    public void UpdateDialogHeight()
    {
        if (Content != null)
        {
            if (oldContentHeight != Content.height)
            {
                float targetHeight = (ButtonGrid.cellWidth) * ButtonGrid.transform.childCount;
            }
            oldContentHeight = Content.height;
        }
    }

    public static MessageBoxData ShowMessageBox(string title, string message)
    {


        var messageBoxData = new MessageBoxData(title, message);
        return ShowMessageBox(messageBoxData);

    }

    public static MessageBoxData ShowMessageBox(string title, string message, params string[] btns)
    {
        var messageBoxData = new MessageBoxData(title, message, btns);
        return ShowMessageBox(messageBoxData);
    }


    public static MessageBoxData ShowMessageBox(string title, string message, params MessageBoxButtonData[] btns)
    {
        var messageBoxData = new MessageBoxData(title, message, btns);
        return ShowMessageBox(messageBoxData);
    }

    public static MessageBoxData ShowMessageBox(string title, string message, bool cancelable, string cancelUrl, params MessageBoxButtonData[] btns)
    {
        var messageBoxData = new MessageBoxData(title, message, cancelable, cancelUrl, btns);
        return ShowMessageBox(messageBoxData);
    }

    public static MessageBoxData ShowMessageBox(MessageBoxData data)
    {
        UIWindowController.CreateWindow("MessageBox", UIWindowState.Show, data);
        // Returns the object passed in, so callers of any overload can keep it.
        return data;
    }

}
