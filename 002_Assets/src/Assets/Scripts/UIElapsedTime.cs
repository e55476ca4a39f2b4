// The game's own countdown label: shows the time left until an end time (clock time) in its SpriteText and, when the time is over, starts the named coroutine of the script that set it, with the index it was given.
using System;
using UnityEngine;

public class UIElapsedTime : MonoBehaviour
{
	public SpriteText label;

	private DateTime endTime;
	private MonoBehaviour script;
	private string coroutineName;
	private int index;
	private bool isRunning = false;
	private string shownText;

	void Awake()
	{
		if (label == null)
		{
			label = GetComponentInChildren<SpriteText>();
		}
		Show(string.Empty);
	}

	// Starts counting down to time; a time already past ends at once (the coroutine runs now).
	public void SetEndTime(DateTime time, MonoBehaviour src, string coroutine, int idx)
	{
		endTime = time;
		script = src;
		coroutineName = coroutine;
		index = idx;
		isRunning = true;
		UpdateTime();
	}

	public bool IsTimeOver()
	{
		return DateTime.Now >= endTime;
	}

	// Stops the countdown and clears the label; with isCallBack the coroutine runs as if the time were over.
	public void Finish(bool isCallBack)
	{
		isRunning = false;
		Show(string.Empty);
		if (isCallBack)
		{
			CallBack();
		}
	}

	// Forgets the countdown: no end time, no callback, an empty label.
	public void Reset()
	{
		isRunning = false;
		endTime = DateTime.MinValue;
		script = null;
		coroutineName = null;
		Show(string.Empty);
	}

	// Brings the end time forward by the given time and returns the new end time; the end, if now past, comes with the next update.
	public DateTime ShorteningTime(int hour, int minute, int second)
	{
		endTime -= new TimeSpan(hour, minute, second);
		return endTime;
	}

	void Update()
	{
		if (isRunning)
		{
			UpdateTime();
		}
	}

	private void UpdateTime()
	{
		TimeSpan rest = endTime - DateTime.Now;
		if (rest <= TimeSpan.Zero)
		{
			Finish(true);
			return;
		}
		Show(string.Format("{0:D2}:{1:D2}:{2:D2}", (int)rest.TotalHours, rest.Minutes, rest.Seconds));
	}

	private void CallBack()
	{
		if (script != null && !string.IsNullOrEmpty(coroutineName))
		{
			script.StartCoroutine(coroutineName, index);
		}
	}

	private void Show(string text)
	{
		if (label == null || text == shownText)
		{
			return;
		}
		shownText = text;
		label.Text = text;
		label.Hide(string.IsNullOrEmpty(text));
	}
}
