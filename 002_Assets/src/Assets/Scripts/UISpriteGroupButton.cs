/*
 * Keeps a set of sprites and text labels in step with one UIButton's state. Each frame, Update
 * compares the button's controlState with the last state it saw and, only on a change, applies
 * each element's matching frame and color. CustomSprite turns frame names into sprite ids once,
 * guarded by isInit; the group's Init clears those flags so the ids are read again at the next
 * state change. Hide forwards to the button and to every element, and IsHidden reports only the
 * button's state.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomSprite
{
	/// <summary>
	/// True once the names are resolved to ids; the group's Init sets it back to false.
	/// </summary>
	public bool isInit = false;
	public tk2dSprite sprite;
	
	private string normal = string.Empty;
	public string over = string.Empty;
	public string active = string.Empty;
	public string disabled = string.Empty;
	
	public Color normalColor = Color.white;
	public Color overColor = Color.white;
	public Color activeColor = Color.white;
	public Color disabledColor = Color.white;
	
	/// <summary>
	/// An id of -1 means no alternate frame; Over, Active and Disabled then keep the current frame
	/// and change only the color.
	/// </summary>
	private int normalId = -1;
	private int overId = -1;
	private int activeId = -1;
	private int disabledId = -1;

	public Color color
	{
		set
		{
			sprite.color = value;
		}
	}

	public void Init()
	{
		if (sprite != null && !isInit)
		{
			// With no normal name, the frame the sprite shows at Init time becomes its normal
			// frame.
			if (normal == string.Empty)
			{
				normalId = sprite.spriteId;
			}
			else
			{
				normalId = sprite.GetSpriteIdByName(normal);
			}
			if (over != string.Empty)
			{
				overId = sprite.GetSpriteIdByName(over);
			}
			if (active != string.Empty)
			{
				activeId = sprite.GetSpriteIdByName(active);
			}
			if (disabled != string.Empty)
			{
				disabledId = sprite.GetSpriteIdByName(disabled);
			}
			isInit = true;
		}
	}
	
	public void Normal()
	{
		if (sprite != null)
		{
			// Unlike the other states, Normal always writes the frame id.
			sprite.spriteId = normalId;
			sprite.color = normalColor;
		}
	}
	
	public void Over()
	{
		if (sprite != null)
		{
			// For example, with an empty over name overId stays -1, so only overColor is applied.
			if (overId >= 0)
			{
				sprite.spriteId = overId;
			}
			sprite.color = overColor;
		}
	}
	
	public void Active()
	{
		if (sprite != null)
		{
			if (activeId >= 0)
			{
				sprite.spriteId = activeId;
			}
			sprite.color = activeColor;
		}
	}
	
	public void Disabled()
	{
		if (sprite != null)
		{
			if (disabledId >= 0)
			{
				sprite.spriteId = disabledId;
			}
			sprite.color = disabledColor;
		}
	}

	// Hide button object
	public void Hide(bool isHidden)
	{
		if(sprite != null)
		{
			sprite.Hide(isHidden);
		}
	}
}

/// <summary>
/// Text labels change only color per state, with no frame swap.
/// </summary>
[Serializable]
public class CustomSpriteText
{
	public SpriteText spriteText;

	public Color normalColor = Color.white;
	public Color overColor = Color.white;
	public Color activeColor = Color.white;
	public Color disabledColor = Color.white;

	public void Normal()
	{
		if(spriteText != null)
		{
			spriteText.Color = normalColor;
		}
	}

	public void Over()
	{
		if(spriteText != null)
		{
			spriteText.Color = overColor;
		}
	}

	public void Active()
	{
		if(spriteText != null)
		{
			spriteText.Color = activeColor;
		}
	}

	public void Disabled()
	{
		if(spriteText != null)
		{
			spriteText.Color = disabledColor;
		}
	}

	// Hide button object
	public void Hide(bool isHidden)
	{
		if(spriteText != null)
		{
			spriteText.Hide(isHidden);
		}
	}
}

public class UISpriteGroupButton : MonoBehaviour
{
	public UIButton button;

	public CustomSprite[] sprites = null;
	public CustomSpriteText[] spriteTexts = null;
	
	/// <summary>
	/// Starts at NORMAL, so a button that begins in NORMAL triggers nothing at first, while one
	/// that begins in another state is applied on the first frame.
	/// </summary>
	UIButton.CONTROL_STATE preState = UIButton.CONTROL_STATE.NORMAL;

	void Awake()
	{
		foreach (CustomSprite sprite in sprites)
		{
			if (sprite != null)
			{
				sprite.Init();
			}
		}
	}

	void Update()
	{
		// Without a state change, Update does nothing beyond this comparison.
		if(button != null && preState != button.controlState)
		{
			foreach (CustomSprite sprite in sprites)
			{
				if(sprite != null)
				{
					// A no-op once the ids are resolved; after the group's Init it reads the ids
					// again before the new state is applied.
					sprite.Init();
					switch (button.controlState)
					{
					case UIButton.CONTROL_STATE.NORMAL:
						sprite.Normal();
						break;
					case UIButton.CONTROL_STATE.OVER:
						sprite.Over();
						break;
					case UIButton.CONTROL_STATE.ACTIVE:
						sprite.Active();
						break;
					case UIButton.CONTROL_STATE.DISABLED:
						sprite.Disabled();
						break;
					}
				}
			}
		
			foreach (CustomSpriteText spriteText in spriteTexts)
			{
				if(spriteText != null)
				{
					switch (button.controlState)
					{
					case UIButton.CONTROL_STATE.NORMAL:
						spriteText.Normal();
						break;
					case UIButton.CONTROL_STATE.OVER:
						spriteText.Over();
						break;
					case UIButton.CONTROL_STATE.ACTIVE:
						spriteText.Active();
						break;
					case UIButton.CONTROL_STATE.DISABLED:
						spriteText.Disabled();
						break;
					}
				}
			}
			// Stored only after every element is updated, so the same state is not applied twice.
			preState = button.controlState;
		}
	}

	// Hide button object
	public void Hide(bool isHidden)
	{
		if(button != null)
		{
			button.Hide(isHidden);
		}

		foreach(CustomSprite sprite in sprites)
		{
			if(sprite != null)
			{
				sprite.Hide(isHidden);
			}
		}
		
		foreach(CustomSpriteText spriteText in spriteTexts)
		{
			if(spriteText != null)
			{
				spriteText.Hide(isHidden);
			}
		}
	}

	// if button is hidden or not
	public bool IsHidden()
	{		
		// Without a button this reports false, whatever the sprites show.
		if(button != null)
		{
			return button.IsHidden();
		}

		return false;
	}

	/// <summary>
	/// Only clears the flags; nothing changes on screen until the next state change, when each
	/// sprite reads its ids again and, with no normal name, takes its current frame as the normal
	/// one.
	/// </summary>
	public void Init()
	{
		foreach (CustomSprite sprite in sprites)
		{
			if(sprite != null)
			{
				sprite.isInit = false;
			}
		}
	}
}
