/*
 * Polls Escape each frame, which Unity also reports for Android's back button, and forwards
 * presses to BackKeyManager.
 */
using UnityEngine;

public class UIBackKeyHelper : MonoBehaviour
{
	void Start ()
    {
	    
	}
	
	void Update ()
	{
	    if (Input.GetKeyDown(KeyCode.Escape))
	    {
	        this.BackKeyPressed();
	    }
	}

    /// <summary>
    /// 处理android点击手机健返回按钮
    /// </summary>
    public void BackKeyPressed()
    {
        
        BackKeyManager.BackKeyPressed();
    }
}
