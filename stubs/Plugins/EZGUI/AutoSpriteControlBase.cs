// Stand-in for EZ GUI's AutoSpriteControlBase: a control's text, enabled state and delegates; OnInput/Tap deliver a touch the kit's way.
using System;
using UnityEngine;

public abstract class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	public string text = string.Empty;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	[SerializeField]
	protected bool m_controlIsEnabled = true;
	EZInputDelegate inputDelegate;
	EZValueChangedDelegate changeDelegate;

	public virtual string Text
	{
		get { return text; }
		set { text = value; }
	}

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate += del;
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	// A touch reaches only a control that a player could hit: active, enabled, shown, with its collider on, input not locked.
	public bool Responds
	{
		get
		{
			Collider c = collider;
			return this != null && enabled && gameObject.activeInHierarchy && m_controlIsEnabled && !hidden
				&& (c == null || c.enabled) && !UIManager.InputLocked;
		}
	}

	public virtual void OnInput(POINTER_INFO ptr)
	{
		if (!Responds)
		{
			return;
		}
		ptr.targetObj = this;
		RunInputDelegates(ref ptr);
		if (ptr.evt == whenToInvoke)
		{
			Activated();
		}
	}

	// A player's tap: a press, then a release on the control.
	public void Tap()
	{
		OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS });
		OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
	}

	protected void RunInputDelegates(ref POINTER_INFO ptr)
	{
		try
		{
			inputDelegate?.Invoke(ref ptr);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	protected virtual void Activated()
	{
		RaiseValueChanged();
		InvokeMethod();
	}

	protected void RaiseValueChanged()
	{
		try
		{
			changeDelegate?.Invoke(this);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	protected void InvokeMethod()
	{
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
		{
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
		}
	}
}
