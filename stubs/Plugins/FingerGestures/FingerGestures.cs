// Stand-in for FingerGestures: a scene component that reads Input's touches each frame and raises the per-finger move/stationary events.
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public delegate void FingerMoveEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerStationaryEventHandler(int fingerIndex, Vector2 fingerPos, float elapsedTime);

	public static event FingerMoveEventHandler OnFingerMoveBegin;
	public static event FingerMoveEventHandler OnFingerMove;
	public static event FingerMoveEventHandler OnFingerMoveEnd;
	public static event FingerMoveEventHandler OnFingerStationaryBegin;
	public static event FingerStationaryEventHandler OnFingerStationary;
	public static event FingerStationaryEventHandler OnFingerStationaryEnd;

	private class Finger
	{
		public bool moving;
		public Vector2 lastPos;
		public float stationaryStart;
	}

	private readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();
	private readonly List<int> seen = new List<int>();

	void Update()
	{
		seen.Clear();
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			int id = touch.fingerId;
			Vector2 pos = touch.position;
			seen.Add(id);
			Finger finger;
			if (!fingers.TryGetValue(id, out finger))
			{
				finger = new Finger { lastPos = pos, stationaryStart = Time.time };
				fingers[id] = finger;
				if (OnFingerStationaryBegin != null) OnFingerStationaryBegin(id, pos);
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					Release(id, finger);
				}
				continue;
			}

			bool moved = pos != finger.lastPos;
			finger.lastPos = pos;
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				Release(id, finger);
			}
			else if (moved)
			{
				if (!finger.moving)
				{
					finger.moving = true;
					if (OnFingerStationaryEnd != null) OnFingerStationaryEnd(id, pos, Time.time - finger.stationaryStart);
					if (OnFingerMoveBegin != null) OnFingerMoveBegin(id, pos);
				}
				if (OnFingerMove != null) OnFingerMove(id, pos);
			}
			else if (finger.moving)
			{
				finger.moving = false;
				finger.stationaryStart = Time.time;
				if (OnFingerMoveEnd != null) OnFingerMoveEnd(id, pos);
				if (OnFingerStationaryBegin != null) OnFingerStationaryBegin(id, pos);
			}
			else if (OnFingerStationary != null)
			{
				OnFingerStationary(id, pos, Time.time - finger.stationaryStart);
			}
		}
		foreach (int id in new List<int>(fingers.Keys))
		{
			if (!seen.Contains(id))
			{
				Release(id, fingers[id]);
			}
		}
	}

	private void Release(int id, Finger finger)
	{
		fingers.Remove(id);
		if (finger.moving)
		{
			if (OnFingerMoveEnd != null) OnFingerMoveEnd(id, finger.lastPos);
		}
		else if (OnFingerStationaryEnd != null)
		{
			OnFingerStationaryEnd(id, finger.lastPos, Time.time - finger.stationaryStart);
		}
	}
}
