using UnityEngine;

public class UIHideKey : MonoBehaviour
{
    public string Value;
    public GameObject Target
    {
        get;
        set;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClick()
    {
        if (Target != null)
        {
            // Calls Click by name on the target. A missing receiver is ignored.
            Target.SendMessage("Click", Value, SendMessageOptions.DontRequireReceiver);
        }
    }
}
