// Stand-in for EZ GUI's UIScrollList: really holds, inserts, removes and positions its items (top down); a tapped item becomes the selection.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : AutoSpriteControlBase
{
	public Camera renderCamera;
	public bool activateWhenAdding = true;
	public float itemSpacing;
	readonly List<UIListButton> items = new List<UIListButton>();
	float scrollPos;

	public int Count
	{
		get { return items.Count; }
	}

	public UIListButton SelectedItem { get; private set; }

	public float ScrollPosition
	{
		get { return scrollPos; }
		set { ScrollListTo(value); }
	}

	public UIListButton GetItem(int index)
	{
		return index >= 0 && index < items.Count ? items[index] : null;
	}

	// An object without a list button gets a plain UIListItem so that the list can hold it.
	static UIListButton ItemOf(GameObject go)
	{
		UIListButton item = go.GetComponent<UIListButton>();
		return item != null ? item : go.AddComponent<UIListItem>();
	}

	public void AddItem(GameObject itemGO)
	{
		InsertItem(ItemOf(itemGO), items.Count);
	}

	public void AddItem(UIListButton item)
	{
		InsertItem(item, items.Count);
	}

	public void InsertItem(GameObject itemGO, int position)
	{
		InsertItem(ItemOf(itemGO), position);
	}

	public void InsertItem(UIListButton item, int position)
	{
		if (item.List != null && item.List != this)
		{
			item.List.Release(item);
		}
		items.Remove(item);
		items.Insert(Mathf.Clamp(position, 0, items.Count), item);
		item.List = this;
		item.transform.SetParent(transform, false);
		if (activateWhenAdding)
		{
			item.gameObject.SetActive(true);
		}
		if (hidden)
		{
			item.Hide(true);
		}
		PositionItems();
	}

	public void RemoveItem(int index, bool destroy)
	{
		UIListButton item = GetItem(index);
		if (item == null)
		{
			return;
		}
		Release(item);
		if (destroy)
		{
			Object.Destroy(item.gameObject);
		}
		PositionItems();
	}

	public void ClearList(bool destroy)
	{
		foreach (UIListButton item in items.ToArray())
		{
			Release(item);
			if (destroy && item != null)
			{
				Object.Destroy(item.gameObject);
			}
		}
		scrollPos = 0f;
	}

	// Takes the item out of the list; an item kept alive is handed back unparented.
	void Release(UIListButton item)
	{
		items.Remove(item);
		if (SelectedItem == item)
		{
			SelectedItem = null;
		}
		if (item != null)
		{
			item.List = null;
			item.transform.parent = null;
		}
	}

	public void SetSelectedItem(int index)
	{
		SelectedItem = GetItem(index);
	}

	// Called by a tapped item after it became the selection: the list's own delegates and method follow.
	internal void ItemSelected()
	{
		RaiseValueChanged();
		InvokeMethod();
	}

	public void ScrollToItem(int index, float scrollTime)
	{
		float last = Offset(items.Count - 1);
		ScrollListTo(last > 0f ? Offset(index) / last : 0f);
	}

	public void ScrollListTo(float pos)
	{
		scrollPos = Mathf.Clamp01(pos);
		PositionItems();
	}

	float Offset(int index)
	{
		float offset = 0f;
		for (int i = 0; i < index && i < items.Count; i++)
		{
			offset += items[i].height + itemSpacing;
		}
		return offset;
	}

	// Lays the items out top down from the list's origin, the whole column shifted up by the scroll position.
	public void PositionItems()
	{
		items.RemoveAll(i => i == null);
		float shift = scrollPos * Offset(items.Count - 1);
		float offset = 0f;
		for (int i = 0; i < items.Count; i++)
		{
			UIListButton item = items[i];
			item.Index = i;
			Vector3 p = item.transform.localPosition;
			item.transform.localPosition = new Vector3(0f, shift - offset - item.height / 2f, p.z);
			offset += item.height + itemSpacing;
		}
	}

	public override void Hide(bool tf)
	{
		base.Hide(tf);
		foreach (UIListButton item in items)
		{
			item.Hide(tf);
		}
	}

	// Touches reach the list from its items (a drag, a press); only the input delegates run: selection comes from the items.
	public override void OnInput(POINTER_INFO ptr)
	{
		if (Responds)
		{
			RunInputDelegates(ref ptr);
		}
	}
}
