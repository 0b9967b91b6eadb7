/*
 * Runs a cooldown on an NGUI button. StartCD fills the sprite vertically from 0 to 1 over CD
 * seconds, and while IsPlaying is set, the onPress, onRelease and onClick delegate lists are held
 * back. A "StartCooling" game message whose TargetKey equals Key sets CD from the message's
 * IntValue and starts the cooldown. The collider is switched off by a press or click during
 * cooldown. It is switched back on when the tween completes or when the component is re-enabled.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class UICoolingComponent : MonoBehaviour {

	public UISprite ButtonView;
	public BoxCollider colider;

	/// <summary>
	/// 倒数时间.
	/// </summary>
	public float CD = 0;

	/// <summary>
	/// 按钮激活时提示内容.
	/// </summary>
	public string Text;

	private Tweener _tw;

	/// <summary>
	/// 按钮组内的各个按钮不可重复，故需要设置此标记
	/// </summary>
	public string Key;

	void Start () {
		ButtonView.type = UIBasicSprite.Type.Filled;
		ButtonView.fillDirection = UIBasicSprite.FillDirection.Vertical;
	}

	void Update () {
	
	}

	public bool IsPlaying { get; set; }

	public void StartCD () {
		// A call made while the fill tween is still running is ignored, so the countdown is not
		// restarted.
		if (_tw != null && _tw.IsPlaying ()) { return; }
		IsPlaying = true;
		_tw = DOTween.To (() => { return 0f; },
			(float value) => {
				ButtonView.fillAmount = value; },
				1, CD)
			.SetEase (Ease.Linear)
			.OnComplete (() => {
				colider.enabled = true;
				IsPlaying = false;
			});
	}

	void OnClick () {
		if (IsPlaying) {
			colider.enabled = false;
		} else if (onClick != null) {
			EventDelegate.Execute (onClick);
		}
	}

	public List<EventDelegate> onPress = new List<EventDelegate>();

	public List<EventDelegate> onRelease = new List<EventDelegate>();

	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnPress (bool isPress) {
		if (IsPlaying) {
			colider.enabled = false;
			// A toast is shown only on the press-down during cooldown, and only if Text is set.
			if (isPress &&!string.IsNullOrEmpty (Text)) {
				UIGameToastController.AddToast (new GameToastData(Text));
			}
		} else if (isPress) {
			if (onPress != null) {
				EventDelegate.Execute (onPress);
			}
		} else if (onRelease != null) {
			EventDelegate.Execute (onRelease);
		}
	}

	public void OnDisable() {
		GameManager.UnregisterGameMessage (this);
	}

	public void OnEnable() {
		colider.enabled = true;
		IsPlaying = false;
		GameManager.RegisterGameMessage (this, "StartCooling", StartCooling);
	}

	private void StartCooling (GameMessage obj) {
		if (obj.TargetKey == Key) {
			CD = obj.IntValue;
			StartCD ();
		}
	}
}
