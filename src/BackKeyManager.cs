/*
 * Keeps a stack of back-key handlers: each press pops and runs the newest one, or asks to quit
 * when none are left. Entries flagged as going back a scene act as barriers when a scene's own
 * entries are cleared. Presses counted by SetBackKeyPressed are handled later by
 * UpdateBackKeyPressed, one pop per press.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class BackKeyManager
{
    private struct BackKeyActionEntry
    {
        public object Sender;
        public System.Action BackAction;
        public bool IsGoBackSceneEntry;
    }

    /// <summary>
    /// Used as a stack, so the last element is the most recent entry.
    /// </summary>
    private static List<BackKeyActionEntry> _actionStack = new List<BackKeyActionEntry>();

    public static int BackActionCount
    {
        get
        {
            return _actionStack.Count;
        }
    }

    internal static void InsertBackKeyAction(object sender, System.Action action)
    {
        InsertBackKeyAction(sender, action, false);
    }

    internal static void InsertBackKeyAction(object sender, System.Action action, bool goBackScene)
    {
        // A null action is dropped, so BackActionCount does not change.
        if (action != null)
            _actionStack.Add(new BackKeyActionEntry()
            {
                BackAction = action,
                IsGoBackSceneEntry = goBackScene,
                Sender = sender
            });
    }

    internal static void ClearThisSceneActions()
    {
        // Pops from the top until a go-back-scene entry is reached, which stays; [A, S, B, C] with
        // S flagged becomes [A, S].
        while (_actionStack.Count > 0)
        {
            var act = _actionStack.Last();

            if (act.IsGoBackSceneEntry)
                break;

            _actionStack.Remove(act);
        }
    }

    internal static void RemoveSenderBackKeyActions(object sender)
    {
        for (int i = 0; i < _actionStack.Count; i++)
        {
            // Sender is matched by reference, and i is stepped back so the element shifted into
            // slot i is also checked.
            if (_actionStack[i].Sender == sender)
            {
                _actionStack.RemoveAt(i);
                i--;
            }
        }
    }

    internal static bool BackKeyPressed()
    {
        if (_actionStack.Count > 0)
        {
            // The entry is removed before its action runs, so the action can push new entries
            // without popping itself again.
            var act = _actionStack.Last();

            _actionStack.Remove(act);

            if (act.BackAction != null)
                act.BackAction();

            return true;
        }

        // Only reached when the stack is empty; the "Yes" button quits the application.
        UIWindowController.CreateWindow("MessageBox", UIWindowState.Show, new MessageBoxData("Quit Game?", "Now you really want to quit this game?",
            new MessageBoxButtonData[]
            {
                new MessageBoxButtonData()
                {
                    Name = "Yes",
                    CallBack = data => Application.Quit()
                },
                new MessageBoxButtonData("No")
            }), 10000);

        return false;
    }

    /// <summary>
    /// Presses recorded but not yet handled.
    /// </summary>
    static int backKeys = 0;

    internal static void UpdateBackKeyPressed()
    {
        // Two recorded presses pop and run two entries.
        while (backKeys > 0)
        {
            backKeys--;
            BackKeyPressed();
        }
    }

    public static void SetBackKeyPressed()
    {
        backKeys++;
    }
}
