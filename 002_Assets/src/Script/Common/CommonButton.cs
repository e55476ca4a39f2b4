/*
 * Forwards UI button events to UIController using this button's id and panelName; for list items,
 * it starts a coroutine by name on a script chosen through SetCallMethod.
 */
using UnityEngine;

public class CommonButton : MonoBehaviour {
	public int id = 0;
	public MonoBehaviour returnScript = null;
	public string panelName = string.Empty;
	public string param = string.Empty;
	public string methodToInvoke = string.Empty;
	
	public void SetCallMethod(MonoBehaviour src, string methodName) {
		this.returnScript = src;
		this.methodToInvoke = methodName;
	}
	
	public void CallPanel() {
		UIController.self.CallMenu(panelName, id);
	}
	
	public void ClosePanel() {
		UIController.self.CloseMenu();
	}
	
	public void EndPanel() {
		UIController.self.EndMenu(id);
	}
	
	public void TapListItem() {
		// Nothing happens until both a target script and a method name are set, and the started
		// coroutine receives id as its argument.
		if(returnScript != null && methodToInvoke != string.Empty) {
			returnScript.StartCoroutine(methodToInvoke, id);
		}
	}
}
