// The scenes that Unity would load: for each level index the code loads, the root objects that the code reaches by
// Instance, FindObjectOfType or GameObject.Find, with the children it finds by name. No art.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		EngineHost.RegisterLevel(0, Title);
		EngineHost.RegisterLevel(1, FirstRun);
		EngineHost.RegisterLevel(2, Game);
		EngineHost.RegisterLevel(3, AfterDataClear);
		EngineHost.RegisterLevel(5, FriendTower);
		EngineHost.RegisterLevel(6, Reload);
	}

	static void Title()
	{
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
	}

	static void FirstRun()
	{
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
	}

	static void Game()
	{
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
	}

	static void AfterDataClear()
	{
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
	}

	static void FriendTower()
	{
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
	}

	static void Reload()
	{
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
	}
}
