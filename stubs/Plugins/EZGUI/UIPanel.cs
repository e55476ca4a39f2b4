// Stand-in for EZ GUI's UIPanel and UIPanelManager: the manager holds its child panels and which one is brought in; a
// dismissed panel goes out of view sideways at once (the kit's transitions, without their motion) and comes back when
// brought in again.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	Vector3 shownAt;
	bool dismissed;

	// Panels come and go at once: none is ever moving.
	public bool IsTransitioning
	{
		get { return false; }
	}

	internal void Dismiss()
	{
		if (!dismissed)
		{
			dismissed = true;
			shownAt = transform.position;
			transform.position = shownAt + new Vector3(-100f, 0f, 0f);
		}
	}

	internal void BringIn()
	{
		if (dismissed)
		{
			dismissed = false;
			transform.position = shownAt;
		}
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

	// The current panel is dismissed and the given one brought in.
	public void BringIn(UIPanel panel)
	{
		if (CurrentPanel != null && CurrentPanel != panel)
		{
			CurrentPanel.Dismiss();
		}
		CurrentPanel = panel;
		panel.gameObject.SetActive(true);
		panel.BringIn();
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
		if (CurrentPanel != null)
		{
			CurrentPanel.Dismiss();
		}
		CurrentPanel = null;
	}
}
