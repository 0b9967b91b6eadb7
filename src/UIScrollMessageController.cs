/*
 * Shows broadcast messages in a label that scrolls upward inside a container panel, one message at
 * a time per controller. New messages enter a shared pending list. LoadMessage copies each pending
 * message into the own queue of every enabled controller whose ID matches the message Type or is
 * empty. It then drops a pending message with positive Times once it has reached some controller.
 * Messages with negative Times stay pending, so controllers enabled later receive them too. Each
 * idle controller shows its queue head, then puts it back at the tail while Times is above 1
 * (counting down) or below 0 (endlessly).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class UIScrollMessageController : MonoBehaviour
{
	public float Delay = 3f;
	public string ID;

	public UILabel MessageText;
	public UIPanel Container;

	private Vector3 _startPosition;
	private bool _isShowing = false;

	static List<UIScrollMessageController> _controllers = new List<UIScrollMessageController>();
	static List<GameBroadcastData> _messages = new List<GameBroadcastData>();

	private List<GameBroadcastData> _broadcast = new List<GameBroadcastData>();

	// Use this for initialization
	void Start()
	{
		// The start point is the container's left edge, 40 units down.
		_startPosition = new Vector3(-Container.width / 2f, -40, 0);
		MessageText.transform.localPosition = _startPosition;
	}

	// Update is called once per frame
	void Update()
	{
		if (_broadcast.Count > 0)
		{
			if (_isShowing == false)
			{
				ShowMessage();
			}
		}
	}

	public void OnDisable()
	{
		_controllers.Remove(this);
		// Disabling stops the showing coroutine; the message is still queued and shows again.
		_isShowing = false;
	}

	public void OnEnable()
	{
		_controllers.Add(this);

		LoadMessage();
	}

	public void ShowMessage()
	{
		GameBroadcastData message = _broadcast[0];

		StartCoroutine(BeginShow(message));
	}

	IEnumerator BeginShow(GameBroadcastData message)
	{
		if (_isShowing)
			yield break;

		_isShowing = true;

		MessageText.transform.localPosition = _startPosition;
		MessageText.text = message.Text;

		// Each pass moves the label up by one container height over 0.5 s. The longer wait gives a
		// full page time to be read; the short wait is used once the remaining text fits in the
		// container.
		while (MessageText.transform.localPosition.y < MessageText.height)
		{
			MessageText.transform
				.DOLocalMoveY((int)Container.height, 0.5f)
				.SetRelative(true);

			if (MessageText.height - MessageText.transform.localPosition.y <= Container.height)
			{
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				yield return new WaitForSeconds(Delay + 0.5f);
			}
		}

		_broadcast.Remove(message);

		// Example: Times 3 is shown, becomes 2 and goes to the tail of the queue. Times 1 is shown
		// once and dropped.
		if (message.Times > 1)
		{
			message.Times--;
			_broadcast.Add(message);
		}

		else if (message.Times < 0)
		{
			_broadcast.Add(message);
		}

		_isShowing = false;
	}

	public static void AddMessage(GameBroadcastData data)
	{
		// A Times of 0 is treated as a single showing.
		if (data.Times == 0) data.Times = 1;
		// Duplicate text adds its count to the pending entry. An entry with a negative count
		// already repeats endlessly and stays unchanged.
		var message = _messages.FirstOrDefault(p => p.Text == data.Text);
		if (message != null)
		{
			if (message.Times > 0)
				message.Times += data.Times;
		}
		else
		{
			_messages.Add(data);
		}

		LoadMessage();
	}

	static void LoadMessage()
	{
		var removes = new List<GameBroadcastData>();
		foreach (var message in _messages)
		{
			foreach (var controller in _controllers)
			{
				// A controller with an empty ID receives every type.
				if (controller.ID == message.Type || controller.ID == string.Empty)
				{
					controller.EnqueueBroadcast(message);
					// Removal waits until after both loops, so a message reaches all matching
					// controllers first and the list is not changed while it is being iterated.
					if (message.Times > 0)
						removes.Add(message);
				}
			}
		}

		foreach (var removed in removes)
		{
			_messages.Remove(removed);
		}
	}

	public void EnqueueBroadcast(GameBroadcastData data)
	{
		var message = _broadcast.FirstOrDefault(p => p.Text == data.Text);
		if (message != null)
		{
			if (message.Times > 0)
				message.Times += data.Times;
		}
		else
		{
			// Each controller counts the showings of its own copy.
			_broadcast.Add(new GameBroadcastData { Text = data.Text, Type = data.Type, Speed = data.Speed, Times = data.Times });
		}
	}
}
