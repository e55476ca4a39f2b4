/*
 * Drives one skill button from two flags: the Enable and Lock setters both recompute whether the
 * button takes taps and how it is tinted, SetGauge writes the gauge fill, and SetIcon creates or
 * swaps a skill icon placed under the frame object. OnSetup resets the flags and gauge, and Hide
 * forwards to whichever parts are present.
 */
using UnityEngine;

public class UIRaidSkillButton : MonoBehaviour
{
	#region Inspector Variables
	public AudioClip seButton; // playSE on tap button

	public UIButton button;
	public UISpriteGroupButton groupButton;
	public SpriteText cost;

	public UICustomProgressBar gauge;

	public bool enable;
	public GameObject frame;
	#endregion

	#region Member Variables
	UISkillIcon icon;

	bool isEnable;
	bool isLock;
	#endregion

	// Use this for initialization
	void Awake()
	{

	}

	/// <summary>
	/// Resets to enabled, unlocked and an empty gauge, but does not call SetButtonEnable, so the
	/// button keeps its current state until Enable or Lock is next set.
	/// </summary>
	public void OnSetup()
	{
		isEnable = true;
		isLock = false;
		gauge.Value = 0.0f;
	}

	// Hide button object
	public void Hide(bool isHidden)
	{
		if(button != null)
		{
			button.Hide(isHidden);
		}
		
		if(gauge != null)
		{
			gauge.Hide(isHidden);
		}

		if(groupButton != null)
		{
			groupButton.Hide(isHidden);
		}

		if(icon != null)
		{
			icon.Hide(isHidden);
		}
	}

	public bool Enable
	{
		set
		{
			isEnable = value;
			// The button takes taps only when enabled and not locked; for example, Enable true
			// with Lock true leaves it off.
			SetButtonEnable(isEnable && !isLock);
		}
		get
		{
			return isEnable;
		}
	}

	public bool Lock
	{
		set
		{
			isLock = value;
			SetButtonEnable(isEnable && !isLock);
		}
		get
		{
			return isLock;
		}
	}

	void SetButtonEnable(bool enable)
	{
		// Acts only on a change, so setting the same value again leaves the color untouched.
		if(button.controlIsEnabled != enable)
		{
			button.controlIsEnabled = enable;

			if(enable)
			{
				// A usable button gets a fully transparent color; an unusable one gets black at
				// alpha 0.5.
				button.Color = Color.clear;
			}
			else
			{
				button.Color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
			}
		}
	}

	public void SetGauge(float volume)
	{
		gauge.Value = volume;
	}

	public void SetIcon(string iconName)
	{
		if(icon != null)
		{
			// A different name destroys the old icon object and creates a new one; the same name
			// keeps the existing icon.
			if(icon.Name != iconName)
			{
				Destroy(icon.gameObject);
				icon = RaidManager.CreateSkillIcon(iconName);
			}
		}
		else
		{
			icon = RaidManager.CreateSkillIcon(iconName);
		}

		// On every path the icon is shown and placed under the frame at zero local offset and unit
		// scale.
		icon.Hide(false);

		icon.transform.parent = frame.transform;
		icon.transform.localPosition = Vector3.zero;
		icon.transform.localScale = Vector3.one;
	}
}
