/*
 * Queues toast data per controller and shows it as child toasts cloned from Template. Enabled
 * controllers register in a shared static list, so AddToast reaches every enabled one whose Id
 * matches the target, or all of them for target -1. Each controller drains its queue in one
 * coroutine guarded by _isTweening. Up and Down create the toast at once and restack all children,
 * while FixUp waits until no toast child remains, showing one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class UIGameToastController : MonoBehaviour
{
    #region 公开字段

    public GameObject Template;
    public ToastOffsetType OffsetType = ToastOffsetType.Down;

    public int Id = -1;

    public int Offset = 50;

    public float Duration = 1;

    public bool IsFadeOut = true;

    #endregion

    #region 非公开字段

    private static List<UIGameToastController> _toastControllers = new List<UIGameToastController>();
    private Queue<GameToastData> _toastDatas = new Queue<GameToastData>();

    private bool _isTweening;
    #endregion

    #region 属性

    #endregion

    #region Unity方法

    private void Start()
    {

    }

    private void Update()
    {

    }

    public void OnDisable()
    {
        _toastControllers.Remove(this);
        // Disabling stops the popup coroutine, so the next toast starts a new one.
        _isTweening = false;
    }

    public void OnEnable()
    {
        _toastControllers.Add(this);
    }
    #endregion

    #region 方法

    public static void AddToast(GameToastData data)
    {
        var controllers = _toastControllers.Where(p => p.Id == data.TargetControllerId).ToArray();
        if (data.TargetControllerId == -1)
        {
            controllers = _toastControllers.ToArray();
        }

        foreach (var controller in controllers)
        {
            controller._toastDatas.Enqueue(data);
            // A coroutine is started only when none is draining this queue; a running one picks up
            // the new item in its while loop.
            if (!controller._isTweening)
            {
                controller.BeginPopupToast();
            }
        }
    }

    public void BeginPopupToast()
    {
        StartCoroutine(PopupToast());
    }

    private IEnumerator PopupToast()
    {
        _isTweening = true;
        while (_toastDatas.Count > 0)
        {
            var data = _toastDatas.Dequeue();
            var offset = 0;
            if (OffsetType != ToastOffsetType.FixUp)
            {
                switch (OffsetType)
                {
                    case ToastOffsetType.Up:
                        offset = Offset;
                        CreateToast(data);
                        break;
                    case ToastOffsetType.Down:
                        offset = -Offset;
                        CreateToast(data);
                        break;
                }

                #region 移动Toast

                var moveToasts = GetComponentsInChildren<UIGameToast>();
                for (var i = 0; i < moveToasts.Length; i++)
                {
                    // Children come in hierarchy order and new toasts are appended last, so the
                    // newest gets index 0 at y 0; with Down and Offset 50, three toasts sit at y
                    // -100, -50 and 0.
                    MoveToast(offset, moveToasts[i], moveToasts.Length - 1 - i);
                }
                #endregion
            }
            else
            {
                while (GetComponentsInChildren<UIGameToast>().Count() > 0)
                {
                    // Waits one frame per check until the previous toast has destroyed itself.
                    yield return 1;
                }
                CreateToast(data);
            }
        }
        _isTweening = false;
    }

    private void MoveToast(int offset, UIGameToast toast, int index)
    {
        float fadeTime = toast.DataContext.LifeTime <= 0 ? Duration : toast.DataContext.LifeTime;

        toast.transform.DOKill();
        toast.transform.DOLocalMove(new Vector3(0, index * offset, 0), 0.3f);
    }

    public UIGameToast CreateToast(GameToastData data)
    {
        var child = NGUITools.AddChild(gameObject, Template.gameObject);
        child.gameObject.SetActive(true);
        var toast = child.GetComponent<UIGameToast>();
        // A LifeTime of zero or less is replaced by Duration, written into the shared data object,
        // which may also be queued on other controllers.
        data.LifeTime = data.LifeTime <= 0 ? Duration : data.LifeTime;
        toast.SetData(data, IsFadeOut);
        toast.SendMessage("OnShowToast");
        return toast;
    }
    #endregion
}
