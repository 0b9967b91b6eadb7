using UnityEngine;

public class UIGetText : MonoBehaviour
{
		public UILabel Text;
    public string FileName;

		// Use this for initialization
		void Start ()
    {
		
		}
		
		// Update is called once per frame
		void Update ()
    {
		}

    /// <summary>
    /// Re-reading on each enable shows the value stored at that moment.
    /// </summary>
    public void OnEnable()
    {
        GetString();
    }
		public void GetString ()
    {
        //普通文本
        string text =PlayerPrefs.GetString(FileName);
        this.Text.text = text;
    }
}
