/*
 * Hidden switch between the production and dev gate servers. Hide keys report taps through Click,
 * and tapping the _tapPassword sequence in order opens the Target board. There, digits from the
 * on-screen keys or the physical keyboard fill the Code labels one by one. Once every label is
 * filled, the joined text goes to Submit. A match flips GateServerIp, stores the mode in
 * PlayerPrefs, reconnects and hides the board.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIChangeMode : MonoBehaviour {

    public GameObject Target;
    public UIHideKey[] Keys;
    public UILabel[] Code;
    public UISprite CodeBG;
    public UIGrid KeyBoard;
    public UILabel DEVSign;

    private int _current;
    private int _currentIndex;
    string _DEVIp;
    string[] _tapPassword = new string[] { "1","2","1","2","1","1","2","3" };
    string _codePassword = "000000";
    string NullCode = " ";
    List<UICustomKey> _keyboard = new List<UICustomKey>();
    bool isInputEnable = true;
	// Use this for initialization
	void Start () {
        // The DEV label reflects the stored mode: 0 or an absent key means the normal server, and
        // any other value means dev.
        DEVSign.text = PlayerPrefs.GetInt("IsOnLineMode", 0) == 0 ? string.Empty : "DEV";
        ClearCode();
	    foreach(UIHideKey hideKey in Keys) 
        {
            // Each hide key sends its Value by SendMessage to the Target set here, so its taps
            // arrive at Click on this object.
            hideKey.Target = gameObject;
        }
        var keys = KeyBoard.GetComponentsInChildren<UICustomKey>();
        foreach (var key in keys)
        {
            // On-screen keys are gathered from the keyboard grid and pointed at this object as
            // well.
            key.Target = gameObject;
            _keyboard.Add(key);
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Physical keys are read only while the board is visible. The else-if chain accepts at
        // most one key per frame.
        if (Target.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.Keypad0))
            {
                InputCode("0");
            }
            else if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
            {
                InputCode("1");
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
            {
                InputCode("2");
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
            {
                InputCode("3");
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
            {
                InputCode("4");
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
            {
                InputCode("5");
            }
            else if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
            {
                InputCode("6");
            }
            else if (Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7))
            {
                InputCode("7");
            }
            else if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
            {
                InputCode("8");
            }
            else if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
            {
                InputCode("9");
            }
            else if (Input.GetKeyDown(KeyCode.Backspace))
            {
                InputCode("Back");
            }
            else if (Input.GetKeyDown(KeyCode.Delete))
            {
                // Delete sends the same reset token that InputCode checks for to clear all digits.
                InputCode("重输");
            }
        }
	}

    /// <summary>
    /// A wrong tap resets progress without being checked against the first element. With the
    /// sequence 1,2,1,2,… and the taps 1,2,1,1, the fourth tap expects "2", so progress resets to 0
    /// and that "1" does not start a new attempt.
    /// </summary>
    public void Click(string value)
    {
        if (value == _tapPassword[_currentIndex])
        {
            _currentIndex++;
        }
        else
        {
            _currentIndex = 0;
        }
        // Once the whole sequence matches, progress resets so the board can be reopened later the
        // same way.
        if (_currentIndex == _tapPassword.Length) 
        {
            _currentIndex = 0;
            Target.SetActive(true);
        }
    }

    #region CodeInput
    /// <summary>
    /// Blanks every label with the one-space placeholder and moves the cursor back to the first
    /// slot.
    /// </summary>
    void ClearCode() 
    {
        foreach (var item in Code)
        {
            item.text = NullCode;
        }
        _current = 0;
    }

    /// <summary>
    /// Steps the cursor back one slot and blanks it. At slot 0 it just blanks slot 0.
    /// </summary>
    void InputBack() 
    {
        if (_current > 0)
        {
            _current--;
        }
        // Keeps the cursor inside the label array before it is used as an index.
        _current = _current >= Code.Length ? Code.Length-1 : _current;
        Code[_current].text = NullCode;
    }

    /// <summary>
    /// Digits fill the slot at the cursor and advance it. With six labels, the sixth digit moves
    /// the cursor to 6 and triggers a submit. Back and reset also pass the final check, but they
    /// leave the cursor below the length, so they never submit.
    /// </summary>
    public void InputCode(string value) 
    {
        if (isInputEnable)
        {
            if (value == "重输")
            {
                ClearCode();
            }
            else if (value == "Back")
            {
                InputBack();
            }
            else if (_current < Code.Length)
            {
                Code[_current].text = value;
                _current++;
            }
            // The submitted code is the labels' texts joined in array order.
            if (_current >= Code.Length)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (var item in Code)
                {
                    sb.Append(item.text);
                }
                Submit(sb.ToString());
            }
        }
    }

    /// <summary>
    /// A matching code toggles the server. If the dev address is active, it switches to the fixed
    /// production address and stores mode 0. Otherwise it switches to the dev address and stores
    /// mode 1. It then saves, reconnects and hides the board. A mismatch shows an error box and
    /// clears the digits.
    /// </summary>
    void Submit(string code)
    {
        if (code == _codePassword)
        {
            if (GameConstants.GateServerIp == GameConstants.GateServerIp_Dev)
            {
                PlayerPrefs.SetInt("IsOnLineMode", 0);
                GameConstants.GateServerIp = "gate.example";
                DEVSign.text = string.Empty;
            }
            else
            {
                PlayerPrefs.SetInt("IsOnLineMode", 1);
                GameConstants.GateServerIp = GameConstants.GateServerIp_Dev;
                DEVSign.text = "DEV";
            }
            PlayerPrefs.Save();
            GameManager.Network.ReConnect();
            HideBoard();
        }
        else 
        {
            UIMessageBox.ShowMessageBox("错误","密码错误！",new MessageBoxButtonData("确定",0));
            ClearCode();
        }
    }

    /// <summary>
    /// Hiding also clears the digits, so the board always reopens empty.
    /// </summary>
    public void HideBoard() 
    {
        Target.SetActive(false);
        ClearCode();
    }
    #endregion

    /// <summary>
    /// Opens the window where the dev gate address is entered.
    /// </summary>
    public void OnClickDEV() 
    {
        UIWindowController.CreateWindow("SetDEVIpWindow",UIWindowState.Show);
    }
}
