using UnityEngine;

public class UIPlaySoundTrigger : MonoBehaviour
{
    public UILabel Text;
    public GameObject Target { get; set; }

	// Use this for initialization
	void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {

    }

    public string Type;
    public string Id;

    public void OnClick()
    {
        // Sent as a notify, without waiting for a reply.
        GameManager.Network.Notify("game.gameHandler.action")
            .Add("action", "emoji")
            .Add("type", Type)
            .Add("id", Id);
        // Target must be set before clicks, or this throws.
        Target.SendMessage("CloseWindow");
    }
}
