// Stand-in for EZ GUI's UIPanel and UIPanelManager: the manager holds its child panels and which one is brought in; nothing moves on screen.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Panels come and go at once: none is ever moving.
	public bool IsTransitioning
	{
		get { return false; }
	}
}

public class UIPanelManager : MonoBehaviour
{
	public UIPanel CurrentPanel { get; private set; }

	public void AddChild(GameObject go)
	{
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel == null)
		{
			panel = go.AddComponent<UIPanel>();
		}
		if (go.transform.parent != transform)
		{
			go.transform.parent = transform;
		}
	}

	public void BringIn(UIPanel panel)
	{
		CurrentPanel = panel;
		panel.gameObject.SetActive(true);
	}

	public void BringIn(string panelName)
	{
		UIPanel panel = System.Array.Find(GetComponentsInChildren<UIPanel>(true), p => p.name == panelName);
		if (panel == null)
		{
			Debug.LogWarning("UIPanelManager: no panel named " + panelName);
			return;
		}
		BringIn(panel);
	}

	public void Dismiss()
	{
		CurrentPanel = null;
	}
}
