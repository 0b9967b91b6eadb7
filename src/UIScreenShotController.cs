/*
 * Renders showCamera into an off-screen texture and writes the image as a JPEG under
 * Application.persistentDataPath, returning the file path. A shot is taken when Test is ticked,
 * which writes "name.jpg", or when an "OnScreenShot" game message arrives while the component is
 * enabled. The message route names the file from the message's TargetKey and writes the path back
 * into the message. Both routes size the shot from the screen size times Scale, capped by the
 * limits when LimitSize is set.
 */
using UnityEngine;
using System.IO;

public class UIScreenShotController : MonoBehaviour
{


    public float Scale = 1f;

    public Camera showCamera;
    public bool LimitSize = false;
    public int WidthLimit = 960;
    public int HeightLimit = 640;

    /// <summary>
    /// Set in Awake; ShotThumb needs it before it can build a path.
    /// </summary>
    static string RootPath;

	public void Awake() {
		RootPath = Application.persistentDataPath;
	}

	void Start () {
     
    }

    public bool Test = false;

    // Update is called once per frame
    void Update ()
    {
        if (Test)
        {
            // Test is cleared first, so each tick of the flag takes exactly one shot.
            Test = false;

            int width = Screen.width;
            int height = Screen.height;

            float scale = Scale;

            if (LimitSize)
            {
                // Example: a 1920x1080 screen with Scale 1 and WidthLimit 960 gives scale 0.5. The
                // height check then sees 540, which is within 640, so the scale stays 0.5.
                if (WidthLimit > 0 && (width * scale) > WidthLimit)
                {
                    scale = (float)WidthLimit / (float)width;
                }
                if (HeightLimit > 0 && (height * scale) > HeightLimit)
                {
                    scale = (float)HeightLimit / (float)height;
                }
            }

            ShotThumb(scale, "name", width, height);
        }

    }


    public string ShotThumb(float _multiple, string _name, int _width = 130, int _height = 200)
    {
        // Sizes are truncated to whole pixels after scaling.
        int resizeWidth = (int)(_width * _multiple);      //图片的大小
        int resizeHeight = (int)(_height * _multiple);      //图片的大小
        RenderTexture rt = new RenderTexture(resizeWidth, resizeHeight, 24);
        // The camera renders once into rt, and its target is then cleared so it draws to the
        // screen again.
        showCamera.targetTexture = rt;
        showCamera.Render();
        showCamera.targetTexture = null;
        // ReadPixels copies from the active render texture, so rt must be made active first.
        RenderTexture.active = rt;
        int width = rt.width;
        int height = rt.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        Color32[] resetPix = tex.GetPixels32();
        tex.SetPixels32(resetPix);
        tex.Apply();
        byte[] bytes = tex.EncodeToJPG();//[!debug]转换成jpg文件（byte数组）
        string path = Path.Combine(RootPath + Path.AltDirectorySeparatorChar, _name + ".jpg");
        Debug.Log(path);
        File.WriteAllBytes(path, bytes); //[!debug]将文件写入本地目录
        // The shot is on disk, so its textures are let go.
        RenderTexture.active = null;
        Destroy(rt);
        Destroy(tex);
        return path;
    }

    public void OnDisable()
    {
        GameManager.UnregisterGameMessage(this);
    }

    public void OnEnable()
    {
        GameManager.RegisterGameMessage(this, "OnScreenShot", new System.Action<GameMessage>(OnScreenShot));
    }

    void OnScreenShot(GameMessage obj)
    {

        int width = Screen.width;
        int height = Screen.height;

        float scale = Scale;

        if (LimitSize)
        {
            // Same capping as the Test route: the height limit is checked against the scale
            // already reduced for width, so both limits hold.
            if (WidthLimit > 0 && (width * scale) > WidthLimit)
            {
                scale = (float)WidthLimit / (float)width;
            }
            if (HeightLimit > 0 && (height * scale) > HeightLimit)
            {
                scale = (float)HeightLimit / (float)height;
            }
        }

        string path = ShotThumb(scale, obj.TargetKey, width, height);
        // The path is written into the message so the sender can read where the file went.
        obj.Message = path;
    }

}
