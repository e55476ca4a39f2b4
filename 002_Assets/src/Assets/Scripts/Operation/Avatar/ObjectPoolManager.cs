// The game's own object pool: copies of a prefab are handed out active and taken back inactive, to be reused instead of instantiated and destroyed each time.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolManager
{
	private static bool isEnabled = false;

	// The inactive copies ready to hand out, by prefab, and the prefab of each copy the pool made.
	private static readonly Dictionary<GameObject, Stack<GameObject>> freeObjects =
		new Dictionary<GameObject, Stack<GameObject>>(ReferenceEqualityComparer.Instance);
	private static readonly Dictionary<GameObject, GameObject> prefabOf =
		new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);

	// Parent of the copies given back with isResetParent, so that they outlive their old parent.
	private static GameObject root = null;

	public static void EnablePoolManager()
	{
		isEnabled = true;
	}

	public static void PrePooled(GameObject prefab, int count)
	{
		if (prefab == null)
		{
			return;
		}
		for (int i = 0; i < count; i++)
		{
			GameObject obj = NewObject(prefab);
			obj.SetActive(false);
			obj.transform.parent = Root();
			Free(prefab).Push(obj);
		}
	}

	public static GameObject CreatePooled(GameObject prefab)
	{
		if (prefab == null)
		{
			return null;
		}
		if (!isEnabled)
		{
			return Object.Instantiate(prefab) as GameObject;
		}
		Stack<GameObject> free = Free(prefab);
		while (free.Count > 0)
		{
			GameObject obj = free.Pop();
			if (obj != null)
			{
				obj.transform.parent = null;
				obj.SetActive(true);
				return obj;
			}
		}
		GameObject created = NewObject(prefab);
		created.SetActive(true);
		return created;
	}

	public static void DestroyPooled(GameObject obj, bool isResetParent = false)
	{
		if (obj == null)
		{
			return;
		}
		GameObject prefab;
		if (!prefabOf.TryGetValue(obj, out prefab))
		{
			Object.Destroy(obj);
			return;
		}
		obj.SetActive(false);
		if (isResetParent)
		{
			obj.transform.parent = Root();
		}
		Stack<GameObject> free = Free(prefab);
		if (!free.Contains(obj))
		{
			free.Push(obj);
		}
	}

	public static void DeleteAll()
	{
		foreach (Stack<GameObject> free in freeObjects.Values)
		{
			foreach (GameObject obj in free)
			{
				if (obj != null)
				{
					Object.Destroy(obj);
				}
			}
		}
		freeObjects.Clear();
		prefabOf.Clear();
		if (root != null)
		{
			Object.Destroy(root);
		}
		root = null;
	}

	private static GameObject NewObject(GameObject prefab)
	{
		GameObject obj = Object.Instantiate(prefab) as GameObject;
		prefabOf[obj] = prefab;
		return obj;
	}

	private static Stack<GameObject> Free(GameObject prefab)
	{
		Stack<GameObject> free;
		if (!freeObjects.TryGetValue(prefab, out free))
		{
			free = new Stack<GameObject>();
			freeObjects[prefab] = free;
		}
		return free;
	}

	private static Transform Root()
	{
		if (root == null)
		{
			root = new GameObject("ObjectPool");
			root.SetActive(false);
		}
		return root.transform;
	}
}
