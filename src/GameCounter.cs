/*
 * Counts down from a starting value and runs the stored action when the count reaches zero.
 */
using System;

public class GameCounter
{
	public GameCounter(int value, Action action)
	{
		Count = value;
		Action = action;
	}

	public int Count { get; set; }

	public Action Action { get; set; }

	public void Decrement()
	{
		// Once the count is zero, further calls do nothing, so the action fires only on the step
		// that reaches zero.
		if (Count == 0)
			return;

		Count--;
		if (Count == 0)
		{
			Action.Invoke();
		}
	}
}
