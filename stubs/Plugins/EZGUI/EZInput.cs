// Stand-in for EZ GUI's input types: POINTER_INFO, the input and value-changed delegates and IUIObject.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		MOVE,
		MOVE_OFF,
		RELEASE_OFF,
		DRAG
	}

	public INPUT_EVENT evt;
	public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZValueChangedDelegate(IUIObject obj);

public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	bool controlIsEnabled { get; set; }
	void AddInputDelegate(EZInputDelegate del);
	void AddValueChangedDelegate(EZValueChangedDelegate del);
	void OnInput(POINTER_INFO ptr);
}
