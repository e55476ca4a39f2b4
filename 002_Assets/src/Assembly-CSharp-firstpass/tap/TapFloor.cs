/*
 * Floor tap hook: Awake clears the UIButton's invoke target, SetEvent adds a handler that returns
 * early while a menu is open, and BuildFloor opens the build menu panel through UIController.
 */
using UnityEngine;

public class TapFloor : MonoBehaviour
{
	public int Index;

	private UIButton uiButton;
	
	// Use this for initialization
	private void Awake ()
	{
		uiButton = gameObject.GetComponent<UIButton>();
		// Clearing both fields keeps the button from invoking a method by name.
		uiButton.scriptWithMethodToInvoke = null;
		uiButton.methodToInvoke = string.Empty;
	}

	public void SetEvent()
	{
		IUIObject uiObj = (IUIObject)GetComponent(typeof(IUIObject));
		uiObj.AddInputDelegate(TapFloorEvent);
	}

	private void TapFloorEvent(ref POINTER_INFO ptr)
	{
		if (UIController.IsOpenMenu) {
			return;
		}
	}

	public void SetMainScr(FloorController _scr)
	{}

	public void SetIndex(int _index)
	{
		Index = _index;
	}

	public void BuildFloor()
	{
		//--------------------------------------------
		// 床タップ時に建築メニューを表示する
		UIController.Instance.CallMenu("BuildMenuPanel", 0, true, false, true);
		//--------------------------------------------
	}
}
