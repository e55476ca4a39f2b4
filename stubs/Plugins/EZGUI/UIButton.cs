// Stand-in for EZ GUI's UIButton: holds its control state; a tap runs the input delegates and then methodToInvoke.
public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	CONTROL_STATE state = CONTROL_STATE.NORMAL;

	public CONTROL_STATE controlState
	{
		get { return m_controlIsEnabled ? state : CONTROL_STATE.DISABLED; }
	}

	public void SetControlState(CONTROL_STATE s)
	{
		state = s;
	}

	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set
		{
			m_controlIsEnabled = value;
			state = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED;
		}
	}

	public override void OnInput(POINTER_INFO ptr)
	{
		if (!Responds)
		{
			return;
		}
		state = ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG ? CONTROL_STATE.ACTIVE : CONTROL_STATE.NORMAL;
		base.OnInput(ptr);
	}
}
