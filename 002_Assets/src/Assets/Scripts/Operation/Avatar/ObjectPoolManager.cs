// The game's own object pool: copies of a prefab are made ahead and handed out active; a copy given back is destroyed and a new inactive one made ready in its place.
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

	// Parent of the copies standing ready, so that they are kept inactive.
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
		// The copy given back is gone for the game, which may still hold it and expects it destroyed (it then equals null);
		// a new copy takes its place in the pool.
		prefabOf.Remove(obj);
		Object.Destroy(obj);
		PrePooled(prefab, 1);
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
