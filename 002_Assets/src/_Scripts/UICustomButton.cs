/*
 * Routes taps on a button to a coroutine, started by name on a caller-supplied MonoBehaviour and
 * given the stored index. Every other pointer event goes to an attached scroll list, so dragging
 * over the button still reaches the list.
 */
using UnityEngine;

public class UICustomButton : UIButton
{
	private int customIndex = 0;
	private MonoBehaviour customSrc = null;
	private string customCoroutine = null;
    private UIScrollList uiScrollList = null;
	private bool isSetup = false;

	public void CustomSetup(int index, MonoBehaviour src, string coroutine)
	{
		this.customIndex = index;
		this.customSrc = src;
		this.customCoroutine = coroutine;

		// Clearing the button's own invoke target leaves TapEvent as the only tap handler. The
		// isSetup flag stops repeated setups from adding TapEvent again, which would start the
		// coroutine more than once per tap.
		scriptWithMethodToInvoke = null;
		methodToInvoke = string.Empty;
		if( !isSetup ) {
			AddInputDelegate(TapEvent);
		}
		isSetup = true;
	}

    public void CustomSetSclollList(UIScrollList _list)
    {
        uiScrollList = _list;
    }

	private void TapEvent(ref POINTER_INFO ptr)
	{
		if( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
			if( customSrc != null && customCoroutine != string.Empty ) {
				customSrc.StartCoroutine(customCoroutine, customIndex);
			}
		} else {
			if(uiScrollList != null){
				uiScrollList.OnInput(ptr);
			}
		}
	}
}
