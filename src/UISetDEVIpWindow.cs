/*
 * Submit stores the typed dev gate address under "GateServerIp_Dev", or deletes that key when the
 * field is empty. It then shows a success toast and reconnects.
 */
using UnityEngine;

public class UISetDEVIpWindow : MonoBehaviour
{
    public UIInput Input;


    void Start()
    {

    }

    void Update()
    {
    }

    public void Submit() 
    {
        if (Input.value == string.Empty)
        {
            PlayerPrefs.DeleteKey("GateServerIp_Dev");
        }
        else
        {

            PlayerPrefs.SetString("GateServerIp_Dev", Input.value);
            PlayerPrefs.Save();
        }
        UIGameToastController.AddToast(new GameToastData("更新成功！"));
        // The reconnect runs after either branch, so clearing the address also takes effect
        // immediately.
        GameManager.Network.ReConnect();
    }
}
