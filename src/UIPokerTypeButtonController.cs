/*
 * Shows only the card-type buttons whose PlayCardsType appears as a key in the given dictionary
 * and hides the rest. A null dictionary hides them all.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPokerTypeButtonController : MonoBehaviour
{
    public UISelectTypeButton[] Buttons;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetButton(Dictionary<PlayCardsType, List<PlayCards>> datas)
    {
        if(datas==null)
        {
            HideButtons();
            return;
        }
        foreach (var button in Buttons)
        {
            // Only the keys are checked, so a type whose list is empty still turns its button on.
            if(datas.Keys.Any(p=>p==button.PlayCardsType))
                button.SetButtonActive(true);
            else
                button.SetButtonActive(false);
        }
    }

    public void HideButtons()
    {
        foreach (var button in Buttons)
        {
            button.SetButtonActive(false);
        }
    }
}
