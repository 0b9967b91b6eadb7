/*
 * Dispatches named actions to handlers. A static table maps lowercase type strings to callbacks
 * and is filled once in the static constructor. Invoke looks up an action's type, runs the
 * matching callback and ignores unknown types. Actions arrive as ActionData objects, as a type
 * plus GameDictData, or as a scheme-style string that is parsed into a dictionary. Handlers open
 * windows, show toasts and message boxes, write PlayerPrefs, play sounds, show ads and notify the
 * server, and many raise GameMessages through GameManager so other code can react.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

internal static class GameActionManager
{
    /// <summary>
    /// Keyed by action type. Lookups use the lowercased type, so only keys registered in lowercase
    /// can ever match.
    /// </summary>
    static Dictionary<string, Action<ActionData>> _actions;
    
    static GameActionManager()
    {
        _actions = new Dictionary<string, Action<ActionData>>();
        
        // Both "ruid" and "refreshplayer" are registered: the first refreshes one player by uid,
        // the second only broadcasts OnRefreshPlayer.
        RegisterAction("goto", OnGotoAction);
        RegisterAction("url", OnUrlAction);
        RegisterAction("play", OnPlayAction);
        RegisterAction("ruid", OnRefreshPlayerAction);
        RegisterAction("msgbox", OnMsgBoxAction);
        RegisterAction("toast", OnToastAction);
        RegisterAction("broadcast", OnBroadcastAction);
        RegisterAction("playerprefs", OnPlayerPrefsAction);
        RegisterAction("adv", OnAdvAction);
        RegisterAction("refreshplayer", OnRefreshplayer);
        RegisterAction("pay", OnPay);
        RegisterAction("session", OnSession);
        RegisterAction("feedback", OnFeedback);
    }

    public static void InvokeAll(IEnumerable<ActionData> actions)
    {
        foreach (var action in actions)
        { 
            Invoke(action);
        }
    }
    /// <summary>
    /// Null actions are ignored. The type is lowercased in place on the passed object, so the
    /// caller sees the change; a type such as "Goto" reaches the "goto" handler.
    /// </summary>
    public static void Invoke(ActionData action)
    {
        if (action == null) return;
        action.Type = action.Type.ToLower();
        if (_actions.ContainsKey(action.Type))
        {
            _actions[action.Type].Invoke(action);
        }
    }

    public static void Invoke(string type, GameDictData data)
    {
        var action = new ActionData();
        action.Type = type.ToLower();
        action.Dict = data;
        if (_actions.ContainsKey(action.Type))
        {
            _actions[action.Type].Invoke(action);
        }
    }

    public static void Invoke(string url)
    { 
        
        if (url.StartsWith("http://") || url.StartsWith("https://"))
        {
            // open in browser
            Application.OpenURL(url);
            return;
        }
            
        var urlArray = url.Split(new[] { "://" }, StringSplitOptions.RemoveEmptyEntries);
        
        var type = urlArray[0];
        var datasArray = urlArray.Length > 1 ? urlArray[1].Split('/') : new string[]{};
            
        var dict = new GameDictData();
        foreach (var datas in datasArray)
        {
            var keyValue = datas.Split('=');
            var key = keyValue[0];
            var values = keyValue[1].Split('&');
            foreach (var value in values)
            {
                var unescapedValue = WWW.UnEscapeURL(value);
                
                double d;
                // A numeric value is added up to three times under the same key: as a double,
                // again as an int if it parses as an integer, and always as its string form. For
                // example, "2000" adds 2000.0, 2000 and "2000", while "1.5" adds only 1.5 and
                // "1.5".
                if (double.TryParse(unescapedValue, out d))
                {
                    dict.AddValueFromValue(Utility.GetStringHash(key), d);
                }
                    
                int i;
                if (int.TryParse(unescapedValue, out i))
                {
                    dict.AddValueFromValue(Utility.GetStringHash(key), i);
                }
                dict.AddValueFromValue(Utility.GetStringHash(key), unescapedValue);
            }
        }
            
        GameActionManager.Invoke(type, dict);
    }

    /// <summary>
    /// Registering an existing type replaces its handler instead of throwing, since Dictionary.Add
    /// would fail on a duplicate key.
    /// </summary>
    public static void RegisterAction(string type, Action<ActionData> action)
    {
        if (_actions.ContainsKey(type))
        {
            _actions.Remove(type);
        }
        _actions.Add(type, action);
    }

    static void OnFeedback(ActionData obj)
    {
        UIWindowController.CreateWindow("FeedbackWindow", UIWindowState.Show, obj);
    }

    static void OnSession(ActionData obj)
    {
        var token = obj.Dict.GetValue<string>("token");
        var args = obj.Dict.GetValues<string>("args");
        DebugOutput.LogError("OnSession");
        GameManager.Network.Notify("connector.gameHandler.onSession").Add("token", token).Add("args", args);

    }

    static void OnPay(ActionData action)
    {
        var ids = action.Dict.GetValues<string>("ids");
        if (ids != null && ids.Count > 0)
        {
            var parentId = PlayerPrefs.GetString("parentId");
            // Only a stored value of exactly "none" opens the parent-ID input. An unset key, which
            // reads as an empty string, or any other value goes straight to payment method
            // selection with the ids.
            if (!string.IsNullOrEmpty(parentId) && parentId == "none")
            {
                // 让父级ID
                UIWindowController.CreateWindow("InputParentIdWindow", UIWindowState.Show, null);
            }
            else
            {
                UIWindowController.CreateWindow("PaymentMethodWindow", UIWindowState.Show, ids);
            }
        }
    }

    static void OnRefreshplayer(ActionData obj)
    {
        var message = new GameMessage("OnRefreshPlayer");
        GameManager.SendGameMessage(message);
    }

    static void OnAdvAction(ActionData action)
    {
        var resultAction = action.Dict.GetValue<string>("resultAction");
        var sid = action.Dict.GetValue<string>("sid");
        
        // When an ad is ready, the viewer id is the sid from the action, or else the player's own
        // profile UID. The result callback reports the ShowResult to the server as an int and then
        // runs resultAction. When no ad is ready, the server gets -1 at once.
        if (Advertisement.IsReady())
        {
            var showOptions = new ShowOptions();
            showOptions.gamerSid = !string.IsNullOrEmpty(sid) ? sid : GameManager.MyProfile.UID.ToString();
            showOptions.resultCallback = result =>
            {
                GameManager.Network.Notify("connector.gameHandler.onAdv")
                    .Add("result", (int) result);
                if (!string.IsNullOrEmpty(resultAction))
                {
                    Invoke(resultAction);
                }
            };
            Advertisement.Show(null, showOptions);
        }
        else
        {
            GameManager.Network.Notify("connector.gameHandler.onAdv")
                .Add("result", -1);
        }

    }

    static void OnPlayerPrefsAction(ActionData action)
    {
        // An __type of "add" writes each key listed in __keys with its value from the dictionary,
        // checked as string, then double, then int; any other __type deletes the keys. An empty
        // string value deletes the key instead of storing it. Doubles are narrowed to float
        // because PlayerPrefs stores only floats.
        var type = action.Dict.GetValue<string>("__type");
        var keys = action.Dict.GetValues<string>("__keys");
        
        if (keys != null)
        {
            foreach (var key in keys)
            {
                if (type == "add")
                {
                    if (action.Dict.HasKey<string>(key))
                    {
                        if (string.IsNullOrEmpty(action.Dict.GetValue<string>(key)))
                        {
                            PlayerPrefs.DeleteKey(key);
                        }
                        else
                        {
                            PlayerPrefs.SetString(key, action.Dict.GetValue<string>(key));
                            PlayerPrefs.Save();
                        }
                    }
                    else if (action.Dict.HasKey<double>(key))
                    {
                        PlayerPrefs.SetFloat(key, (float)action.Dict.GetValue<double>(key));
                        PlayerPrefs.Save();
                    }
                    else if (action.Dict.HasKey<int>(key))
                    {
                        PlayerPrefs.SetInt(key, action.Dict.GetValue<int>(key));
                        PlayerPrefs.Save();
                    }
                }
                else
                {
                    PlayerPrefs.DeleteKey(key);
                }
            
                // A message is sent for each key, even when an add found no value for it; every
                // non-add type is reported as "delete".
                var message = new GameMessage("OnPlayerPrefs")
                {
                    TargetKey = key,
                    Message = type == "add" ? "add" : "delete"
                };
                GameManager.SendGameMessage(message);
                
            }
        }

    }
    
    static void OnBroadcastAction(ActionData action)
    {
        
        UIScrollMessageController.AddMessage(new GameBroadcastData
        {
            Text = action.Dict.GetValue<string>("text"),
            Type = action.Dict.GetValue<string>("type"),
            Times = action.Dict.GetValue<int>("times"),
            Speed = action.Dict.GetValue<int>("speed")
        });

    }
    
    static void OnToastAction(ActionData action)
    {
        // Duration is given in milliseconds, so 2500 becomes a LifeTime of 2.5. The "type" entry
        // selects the target controller, with -1 passed as the fallback.
        UIGameToastController.AddToast(new GameToastData
        {
            Content = action.Dict.GetValue<string>("title"),
            TargetControllerId = action.Dict.GetValueOrDefault<int>(-1, "type"),
            LifeTime = action.Dict.GetValue<int>("duration") / 1000f
        });

    }
    static void OnMsgBoxAction(ActionData action)
    {
        var title = action.Dict.GetValue<string>("title");
        var content = action.Dict.GetValue<string>("content");
        var cancel = action.Dict.GetValue<string>("cancel");
        var cancelable = action.Dict.GetValue<int>("cancelable") == 1 ? true : false;
        var btnTexts = action.Dict.GetValues<string>("btn.text");
        var btnClicks = action.Dict.GetValues<string>("btn.click");
        var btnAutos = action.Dict.GetValues<int>("btn.autoClick");
        
        var buttons = new List<MessageBoxButtonData>();
        // When button texts are present, index i pairs text i with click i and autoClick i, so all
        // three lists are indexed by the count of texts. With no texts, a single default button is
        // used.
        if (btnTexts != null && btnTexts.Count > 0)
        {
            for (var i = 0; i < btnTexts.Count; i++)
            {
                buttons.Add(new MessageBoxButtonData(btnTexts[i],btnClicks[i], btnAutos[i]));
            }
        }
        else
        {
            buttons.Add(new MessageBoxButtonData("确定",0));
        }

        UIMessageBox.ShowMessageBox(title, content, cancelable, cancel, buttons.ToArray());
    }

    static void OnUrlAction(ActionData action)
    {
        var path = action.Dict.GetValue<string>("path");
        Application.OpenURL(path);
    }
    
    static void OnGotoAction(ActionData action)
    {
        var scene = action.Dict.GetValue<string>("scene");
        if (!string.IsNullOrEmpty(scene))
        {
            bool canGoBack = false;
            // canGoBack is read as a string and parsed; a missing or unparseable value leaves it
            // false.
            if (!bool.TryParse(action.Dict.GetValue<string>("canGoBack"), out canGoBack))
            {
                canGoBack = false;
            }
            UISceneController.LoadScene(scene, null, canGoBack);
        }
    }

    static void OnPlayAction(ActionData action)
    {
        var sfx = action.Dict.GetValue<string>("SFX");
        if (sfx != null)
        {
            MasterAudio.PlaySound(sfx);
        }
    }

    static void OnRefreshPlayerAction(ActionData action)
    {
        // The uid arrives as a string and is parsed to an int both for the server fetch and for
        // the OnRefreshPlayerInfo message.
        var uid = action.Dict.GetValue<string>("uid");
        if (uid != null)
        {
            DebugOutput.LogError("OnRefreshPlayerAction:" + uid);
            GameManager.Players.GetPlayerInfoFromServer(int.Parse(uid));
            
            var message = new GameMessage("OnRefreshPlayerInfo")
            {
                IntValue = int.Parse(uid)
            };
            GameManager.SendGameMessage(message);
        }
    }
}
