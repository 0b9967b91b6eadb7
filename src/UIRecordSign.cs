using System;
using DG.Tweening;
using DG.Tweening.Core.Easing;
using UnityEngine;

public class UIRecordSign : MonoBehaviour
{
	public UISprite Progress;

	Tweener _tweener;


	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}


	public void OnDisable()
	{
		if (_tweener != null)
		{
			_tweener.Kill();
		}
	}

	/// <summary>
	/// Each enable restarts the fill from 0 to 1 over 10 s linearly, tracking the 10 s record cap;
	/// OnDisable kills it so it never outlives the sign.
	/// </summary>
	public void OnEnable()
	{
		Progress.fillAmount = 0;
		this._tweener = DOTween.To(() => 0f, (value) => { Progress.fillAmount = value; }, 1f, 10).SetEase(Ease.Linear);
	}

}
