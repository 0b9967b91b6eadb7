/*
 * Moves between scenes through an intermediate scene named LoadingScene, carrying the target
 * scene's name and data in static fields that outlive each scene change. LoadScene records the
 * target and clears this scene's back-key actions. It can also push a back-key action that reloads
 * the current scene, then asks the current controller to fade its panel to opaque and load
 * LoadingScene. The controller there starts an asynchronous load of the target with activation
 * held back, and Update releases it once progress reaches 0.9. In the target scene, Start passes
 * the stored data to the view model as SceneLoaded and clears the loading flag.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

[RequireComponent(typeof(UIPanel))]
public class UISceneController : MonoBehaviour
{
    public string NextSceneName = string.Empty;

    public string NextSceneData = string.Empty;

    public bool CanGoBackToThisScene = true;

    public bool IsLoadingScene = false;

    /// <summary>
    /// Static so it survives both scene loads. It is read and cleared by the first non-loading
    /// scene's Start.
    /// </summary>
    private static object _nextSceneData = string.Empty;

    private UIPanel _panel;

    public bool FadeInScene = false;

    void Awake()
    {
        // Set in Awake, so the controller of the newest scene is the one the static LoadScene
        // drives.
        Current = this;
    }

    public float LoadingProgress { get; set; }

    // Use this for initialization
    void Start()
    {
        _panel = GetComponent<UIPanel>();
        // The scene name alone switches a controller into the loading role; the inspector flag can
        // also set it.
        if (Application.loadedLevelName == "LoadingScene")
        {
            IsLoadingScene = true;
        }

        Debug.LogWarning("UISceneController:" + Application.loadedLevelName + "->" + _nextSceneName);
        if (_panel == null)
        {
            GetComponent<UIPanel>();
        }


        if (IsLoadingScene)
        {
            // Drops every popup-layer registration from the scenes being left.
            UIPopupLayer.ClearLayers();
            if (!string.IsNullOrEmpty(_nextSceneName))
            {
                Resources.UnloadUnusedAssets();

                CanGoBackToThisScene = false;
                _startTime = Time.time;
                Debug.Log("Loading scene:" + _nextSceneName);

                _loadingLevelOperation = Application.LoadLevelAsync(_nextSceneName);
                // While activation is held back, Unity's async load stops at 0.9 progress, which
                // is the threshold Update waits for.
                _loadingLevelOperation.allowSceneActivation = false;

            }
        }
        else
        {
            object data = _nextSceneData;
            // Cleared so that a later scene loaded without data does not receive this data again.
            _nextSceneData = null;
            if (data != null)
            {

                Utility.CallViewModel("SceneLoaded", data);

            }

            _isLoading = false;
        }

        if (_panel != null && FadeInScene)
        {
            _panel.enabled = true;

            _panel.alpha = 1;
            // The panel works as a cover: it starts opaque and fades out over 0.2 seconds, and
            // LoadSceneCore fades it back in before leaving.
            _panel.DOAlpha(0, 0.2f)
                .SetEase(Ease.InQuart)
                .SetAutoKill(true);
        }
    }

    void Update()
    {
        if (_loadingLevelOperation != null)
        {
            LoadingProgress = _loadingLevelOperation.progress;
            if (_loadingLevelOperation.progress >= 0.9f || _loadingLevelOperation.isDone)
            {
                Debug.LogWarning("Scene loaded! Cost:" + (Time.time - _startTime).ToString() + "secs");
                _thisSceneName = _nextSceneName;
                _nextSceneName = null;
                _loadingLevelOperation.allowSceneActivation = true;
                _thisSceneData = _nextSceneData;
                _loadingLevelOperation = null;
            }
        }
    }

    protected static UISceneController Current { get; set; }


    /// <summary>
    /// 加载到指定场景
    /// </summary>
    /// <param name="name">场景名称</param>
    /// <param name="data">目标场景数据</param>
    /// <param name="canGoBack">目标场景是否可以返回</param>
    public static void LoadScene(string name, object data, bool canGoBack)
    {

        // Calls are ignored when there is no controller or while _isLoading is set, which lasts
        // from LoadSceneCore until the next non-loading scene's Start.
        if (Current != null && !_isLoading)
        {

            _nextSceneName = name;
            _nextSceneData = data;

            //如果来到此场景后会清栈
            BackKeyManager.ClearThisSceneActions();

            if (canGoBack)
            {
                // Copied into locals so the back action reloads this scene with its own data even
                // after the statics change.
                string tmp_name = Application.loadedLevelName;
                object tmp_data = _thisSceneData;
                BackKeyManager.InsertBackKeyAction(Current, () =>
                {
                    // The returning load takes _canGoBackToThisScene as it is when the action
                    // runs, not the canGoBack given now.
                    LoadScene(tmp_name, tmp_data, _canGoBackToThisScene);
                }, true);
            }
            Current.BeginLoadScene();
        }
    }

    /// <summary>
    /// 加载到指定场景
    /// </summary>
    /// <param name="name">场景名称</param>
    public static void LoadScene(string name)
    {
        LoadScene(name, null, true);
    }

    /// <summary>
    /// 加载Current中的下一场景
    /// </summary>
    public static void LoadNextScene()
    {
        if (Current != null && !string.IsNullOrEmpty(Current.NextSceneName))
        {
            LoadScene(Current.NextSceneName, Current.NextSceneData, Current.CanGoBackToThisScene);
        }
    }










    public void BeginLoadScene()
    {
        // Without a panel from Start, the target stays recorded but no load begins.
        if (_panel != null)
        {
            StartCoroutine(LoadSceneCore());
        }
    }

    static string _nextSceneName = null;

    public IEnumerator LoadSceneCore()
    {
        CacheFileManager.ClearCache();

        yield return new WaitForEndOfFrame();




        // Checked again after the frame wait, since the static target may have changed meanwhile.
        if (!string.IsNullOrEmpty(_nextSceneName))
        {

            _isLoading = true;

            _panel.DOAlpha(1, 0.2f)
                 .SetEase(Ease.OutQuart)
                 .SetAutoKill(true)
                 .OnComplete(() =>
                 {
                     // The LoadingScene controller then finds _nextSceneName set and loads the
                     // real target.
                     Application.LoadLevel("LoadingScene");
                 });
            _panel.DOPlay();


        }
    }

    public void LoadNext()
    {
        if (!string.IsNullOrEmpty(NextSceneName))
        {
            LoadScene(NextSceneName, NextSceneData, CanGoBackToThisScene);
        }
    }

    private static bool _canGoBackToThisScene = false;
    //本场景名称
    private static string _thisSceneName = null;

    private static object _thisSceneData = null;

    private static bool _isLoading = false;

    //Async
    private AsyncOperation _loadingLevelOperation = null;

    private float _startTime = 0;
}
