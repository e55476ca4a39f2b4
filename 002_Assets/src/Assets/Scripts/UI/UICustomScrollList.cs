// The game's own scroll list: EZ GUI's UIScrollList holding plain GameObjects (pooled list items), read back by index and cleared back into the pool.
using System.Collections.Generic;
using UnityEngine;

public class UICustomScrollList : UIScrollList
{
	public int ObjectCount
	{
		get { return Count; }
	}

	// The object of the item at index, or null past the end.
	public GameObject GetObject(int index)
	{
		UIListButton item = GetItem(index);
		return item != null ? item.gameObject : null;
	}

	public void CustomAddItem(GameObject obj)
	{
		AddItem(obj);
	}

	public void CustomInsertItem(GameObject obj, int position)
	{
		InsertItem(obj, position);
	}

	// Empties the list: the items go back to the object pool (moved under the pool's own object when isResetParent).
	public void CustomClearList(bool isResetParent = false)
	{
		List<GameObject> objects = new List<GameObject>();
		for (int i = 0; i < Count; i++)
		{
			objects.Add(GetObject(i));
		}
		ClearList(false);
		foreach (GameObject obj in objects)
		{
			if (obj != null)
			{
				ObjectPoolManager.DestroyPooled(obj, isResetParent);
			}
		}
	}
}
