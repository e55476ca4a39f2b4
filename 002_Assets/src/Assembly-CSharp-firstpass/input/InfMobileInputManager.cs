// The game's own touch dispatcher: each frame it reads the engine's Input touches (the mouse when there are none) and hands down, move, end, tap, flick, pinch and the back key to the registered InfMobileInputInterface objects.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one touch's state across frames: Dispatch turns each phase into receiver calls and records
/// start time, moved distance and the last move, which the Ended case uses to choose tap, flick or
/// neither. Two or more fingers produce only pinch changes.
/// </summary>
public class InfMobileInputManager : MonoBehaviour
{
	// A touch that moved at most this far (pixels) and lasted at most this long (seconds) is a tap.
	const float TapMoveMax = 10f;
	const float TapTimeMax = 0.5f;

	// A release faster than this (pixels per second) is a flick.
	const float FlickSpeedMin = 1000f;

	private static InfMobileInputManager self = null;

	private readonly List<InfMobileInputInterface> receivers = new List<InfMobileInputInterface>();
	private bool isEnabled = true;
	private bool isTouching = false;
	private float touchStartTime;
	private float movedDistance;
	private Vector2 lastPosition;
	private Vector2 lastDelta;
	private float lastMoveTime;
	/// <summary>
	/// -1 means no previous two-finger distance, so the first frame of a pinch reports nothing.
	/// </summary>
	private float pinchDistance = -1f;
	private float lastUpdateTime;
	/// <summary>
	/// Real seconds between the last two Update calls, measured even while disabled; the flick
	/// speed divides by it.
	/// </summary>
	private float frameTime;

	/// <summary>
	/// Created on first use on a new GameObject; OnDestroy clears it so the next access creates
	/// another.
	/// </summary>
	public static InfMobileInputManager Instance
	{
		get
		{
			if (self == null)
			{
				GameObject obj = new GameObject("InfMobileInputManager");
				self = obj.AddComponent<InfMobileInputManager>();
			}
			return self;
		}
	}

	void OnDestroy()
	{
		if (self == this)
		{
			self = null;
		}
	}

	public void addInputInterface(InfMobileInputInterface receiver)
	{
		// Null and repeated receivers are skipped, so each gets one call per event.
		if (receiver != null && !receivers.Contains(receiver))
		{
			receivers.Add(receiver);
		}
	}

	public void Enable()
	{
		SetEnabled(true);
	}

	public void Disable()
	{
		SetEnabled(false);
	}

	/// <summary>
	/// Either way the touch in progress is dropped: the next move or end first reports a new down.
	/// </summary>
	private void SetEnabled(bool enabled)
	{
		isEnabled = enabled;
		isTouching = false;
		pinchDistance = -1f;
		foreach (InfMobileInputInterface receiver in Receivers())
		{
			receiver.inputEnabled(enabled);
		}
	}

	// The receivers still alive (a destroyed component drops out).
	private List<InfMobileInputInterface> Receivers()
	{
		// A receiver that is a destroyed Unity object compares equal to null through Unity's
		// equality operator and is removed; callers loop over the returned copy.
		receivers.RemoveAll(r => r is Object && (Object)r == null);
		return new List<InfMobileInputInterface>(receivers);
	}

	void Update()
	{
		frameTime = Time.realtimeSinceStartup - lastUpdateTime;
		lastUpdateTime = Time.realtimeSinceStartup;
		if (!isEnabled)
		{
			return;
		}

		// The back key is reported before any touch of the same frame.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			foreach (InfMobileInputInterface receiver in Receivers())
			{
				receiver.inputTouchBackButton();
			}
		}

		Touch[] touches = Input.touches;
		// Only the first two fingers are measured, and the change since the last frame is sent:
		// 200 then 230 pixels reports +30. Returning here means no touch or mouse dispatch in that
		// frame.
		if (touches.Length >= 2)
		{
			float distance = (touches[0].position - touches[1].position).magnitude;
			if (pinchDistance >= 0f)
			{
				float change = distance - pinchDistance;
				foreach (InfMobileInputInterface receiver in Receivers())
				{
					receiver.inputTouchPinch(change);
				}
			}
			pinchDistance = distance;
			return;
		}
		// Reset so the next pinch starts without a jump.
		pinchDistance = -1f;

		if (touches.Length == 1)
		{
			Touch touch = touches[0];
			Vector2 delta = touch.deltaPosition;
			// When the engine reports a move with zero delta, the delta is rebuilt from the last
			// dispatched position.
			if (touch.phase == TouchPhase.Moved && delta == Vector2.zero)
			{
				delta = touch.position - lastPosition;
			}
			Dispatch(touch.phase, touch.position, delta);
		}
		else
		{
			// With no touch, mouse button 0 stands in, and a held button reports a move only when
			// the pointer changed position.
			Vector2 mouse = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			if (Input.GetMouseButtonDown(0))
			{
				Dispatch(TouchPhase.Began, mouse, Vector2.zero);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				Dispatch(TouchPhase.Ended, mouse, mouse - lastPosition);
			}
			else if (Input.GetMouseButton(0) && mouse != lastPosition)
			{
				Dispatch(TouchPhase.Moved, mouse, mouse - lastPosition);
			}
		}
	}

	/// <summary>
	/// lastPosition is set after every phase, so the next delta is measured from here.
	/// </summary>
	private void Dispatch(TouchPhase phase, Vector2 pos, Vector2 delta)
	{
		List<InfMobileInputInterface> list = Receivers();
		float now = Time.realtimeSinceStartup;
		switch (phase)
		{
			case TouchPhase.Began:
				isTouching = true;
				touchStartTime = now;
				movedDistance = 0f;
				lastDelta = Vector2.zero;
				lastMoveTime = now;
				foreach (InfMobileInputInterface receiver in list)
				{
					receiver.inputTouchDown(pos);
				}
				break;

			case TouchPhase.Moved:
				if (!isTouching)
				{
					// A move with no down first reports a down where the move started, pos minus
					// delta.
					Dispatch(TouchPhase.Began, pos - delta, Vector2.zero);
				}
				// This sums the path length, not the net distance: 6 pixels right then 6 left
				// gives 12, past the tap limit.
				movedDistance += delta.magnitude;
				foreach (InfMobileInputInterface receiver in list)
				{
					receiver.inputTouchMove(pos);
					receiver.inputTouchMoveDelta(delta);
				}
				lastDelta = delta;
				lastMoveTime = now;
				break;

			case TouchPhase.Ended:
				if (!isTouching)
				{
					Dispatch(TouchPhase.Began, pos, Vector2.zero);
				}
				isTouching = false;
				if (delta != Vector2.zero)
				{
					movedDistance += delta.magnitude;
					lastDelta = delta;
					lastMoveTime = now;
				}
				foreach (InfMobileInputInterface receiver in list)
				{
					receiver.inputTouchEnd(pos);
				}
				// Both limits must hold: 8 pixels over 0.3 s is a tap, while 8 pixels over 0.7 s
				// falls through to the flick test.
				if (movedDistance <= TapMoveMax && now - touchStartTime <= TapTimeMax)
				{
					foreach (InfMobileInputInterface receiver in list)
					{
						receiver.inputTouchTap(pos);
					}
				}
				else if (now - lastMoveTime <= frameTime * 1.5f)
				{
					// The speed of the last frame's move.
					Vector2 velocity = lastDelta / Mathf.Max(frameTime, 0.001f);
					// Reached only when the last move came within 1.5 frames of the release; a
					// last delta of 20 pixels in a 0.016 s frame gives 1250 pixels per second,
					// enough for a flick, and receivers get that velocity.
					if (velocity.magnitude >= FlickSpeedMin)
					{
						foreach (InfMobileInputInterface receiver in list)
						{
							receiver.inputTouchFlick(velocity);
						}
					}
				}
				break;

			case TouchPhase.Canceled:
				// A cancel gives neither tap nor flick.
				isTouching = false;
				foreach (InfMobileInputInterface receiver in list)
				{
					receiver.inputTouchCancel(pos);
				}
				break;
		}
		lastPosition = pos;
	}
}
