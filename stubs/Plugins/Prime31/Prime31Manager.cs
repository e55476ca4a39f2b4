// Stand-in for prime31's plugin manager objects: a DontDestroyOnLoad object named after the manager that raises the plugin's answers on the next frame, as the device's messages would arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Prime31Manager<T> : MonoBehaviour where T : Prime31Manager<T>
{
	private static readonly Queue<Action> pending = new Queue<Action>();
	private static T instance;

	internal static void Post(Action raise)
	{
		pending.Enqueue(raise);
		if (instance == null)
		{
			instance = FindObjectOfType(typeof(T)) as T;
		}
		if (instance == null)
		{
			GameObject go = new GameObject(typeof(T).Name);
			DontDestroyOnLoad(go);
			instance = go.AddComponent<T>();
		}
	}

	protected void Update()
	{
		for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
		{
			pending.Dequeue()();
		}
	}
}
