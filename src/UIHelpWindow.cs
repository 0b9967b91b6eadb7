/*
 * Help window with two toggles that switch between two panels, plus help text loaded at start.
 */
using UnityEngine;

public class UIHelpWindow : MonoBehaviour
{
    public UIToggle CddButton;
    public UIToggle DzButton;

    public GameObject CddPanel;
    public GameObject DzPanel;

    public UILabel CddText;
    public UILabel DzText;

    // Use this for initialization
    void Start()
    {
        // The label keeps its existing text whenever the lookup returns null or empty.
        string value = PlayerPrefs.GetString("scEqsHelp");
        string text = CacheFileManager.GetText(value);
        if (!string.IsNullOrEmpty(text))
            this.CddText.text = text;
    }

    // Update is called once per frame
    void Update()
    {
	
    }

    /// <summary>
    /// Shows the panel of the clicked toggle and hides the other while it is on; when it turns off,
    /// the other panel shows instead.
    /// </summary>
    public void OnClickToggle(UIToggle toggle)
    {
        if (toggle == this.CddButton)
        {
            this.CddPanel.gameObject.SetActive(toggle.value);
            this.DzPanel.gameObject.SetActive(!toggle.value);
        }
        else if (toggle == this.DzButton)
        {
            this.CddPanel.gameObject.SetActive(!toggle.value);
            this.DzPanel.gameObject.SetActive(toggle.value);
        }
    }
}
