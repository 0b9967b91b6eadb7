/*
 * Drives one message-box button. SetData stores the button's data and its owning message box,
 * writes the label and sizes the background sprite to fit the label. When the data's AutoClick is
 * positive it is taken as milliseconds, and Update counts it down each frame, shows the whole
 * seconds left after the name and fires OnClick once when it runs out. OnClick runs the data's
 * callback, invokes its Url as a game action, then sends CloseMessageBox to the message box at
 * most once.
 */
using UnityEngine;

public class UIMessageBoxButton : MonoBehaviour
{
    public UILabel Content;

    public UISprite Sprite;

    private float Duration = 0;
    private bool _hasAuto = false;

    private MessageBoxButtonData _currentData;

    private GameObject _messageBox;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Only auto-click buttons count down. Once Duration goes below zero the whole block stops
        // running, and _hasAuto keeps a frame that lands exactly on zero from clicking twice.
        if (_currentData != null && _currentData.AutoClick > 0)
        {
            if (Duration >= 0)
            {
                Duration -= Time.deltaTime;
                // The cast truncates, so 2.7 seconds left shows as "(2)".
                Content.text = _currentData.Name + "(" + (int)Duration + ")";
                if (Duration <= 0 && !_hasAuto)
                {
                    _hasAuto = true;
                    OnClick();
                }
            }
        }
    }

    public bool SetData(GameObject messageBox, MessageBoxButtonData data)
    {
        _messageBox = messageBox;

        if (data != null)
        {
            // AutoClick is in milliseconds: 3000 gives 3.0 seconds, and the label reads "Name(3)"
            // until the first frame drops it below 3.
            Duration = data.AutoClick / 1000f;
            _currentData = data;
            if (_currentData != null && Content != null)
            {
                if (_currentData.AutoClick > 0)
                {
                    Content.text = data.Name + "(" + (int)Duration + ")";
                }
                else
                {
                    Content.text = data.Name;
                }


                // The label width is read after the new text is set. At width 100 the spacing is
                // 30 and the sprite is 190 wide, while at width 150 the spacing is 0 and the
                // sprite is 240.
                if (Content.width > 120)
                {
                    Content.spacingX = 0;
                }
                else
                {
                    Content.spacingX = 30;
                }
                Sprite.type = UIBasicSprite.Type.Sliced;
                Sprite.width = Content.width + 90;

                return true;
            }
        }
        // Returned when data is null or no label is assigned; the message box is still recorded in
        // that case.
        return false;
    }

    private bool _isQuit = false;

    private void OnClick()
    {
        if (_currentData != null)
        {
            if (_currentData.CallBack != null)
            {
                _currentData.CallBack(_currentData);
            }
            if (!string.IsNullOrEmpty(_currentData.Url))
            {
                GameActionManager.Invoke(_currentData.Url);
            }
            if (!string.IsNullOrEmpty(_currentData.Session))
            {
            }
        }
        // _isQuit lets an auto click and a manual click together send only one close request.
        if (_messageBox != null && !_isQuit)
        {
            _isQuit = true;
            _messageBox.SendMessage("CloseMessageBox");

        }
    }
}
