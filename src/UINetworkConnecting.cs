/*
 * Shows or hides its own GameObject when Show or Hide is called.
 */
using UnityEngine;

public class UINetworkConnecting : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
