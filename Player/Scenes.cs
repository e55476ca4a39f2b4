// The scenes that Unity would load: for each level index the code loads, the root objects that the code reaches by
// Instance, FindObjectOfType or GameObject.Find, with the children it finds by name and the inspector fields the
// scene sets. A root is built inactive and activated last, so its Awake sees its fields set, as in a loaded scene.
using System;
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		EngineHost.RegisterLevel(0, TitleScene);
		EngineHost.RegisterLevel(1, FirstRun);
		EngineHost.RegisterLevel(2, Game);
		EngineHost.RegisterLevel(3, AfterDataClear);
		EngineHost.RegisterLevel(5, FriendTower);
		EngineHost.RegisterLevel(6, Reload);
	}

	static GameObject Root(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (Type t in components)
		{
			go.AddComponent(t);
		}
		return go;
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	static void Camera()
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);
	}

	static void TitleScene()
	{
		Camera();
		if (GameObject.Find("/" + Constants.PrefabName.PrefabNameForApplicationData) == null)
		{
			Root("LibraryManager", typeof(LibraryManager)).SetActive(true);
			GameObject patch = Root("BriterenPatchManager", typeof(BriterenPatchManager));
			patch.GetComponent<BriterenPatchManager>().SaleUrl = Constants.URLs.ServerURL + "patch/";
			patch.SetActive(true);
			Scene(Constants.PrefabName.PrefabNameForApplicationData).SetActive(true);
		}
		GameObject go = Root("Title", typeof(Title));
		Title title = go.GetComponent<Title>();
		title.backSprite = Child<tk2dSprite>(go, "Back");
		title.logoSprite = Child<tk2dSprite>(go, "Logo");
		title.purchaseAlert = Child<SpriteText>(go, "PurchaseAlert");
		title.purchaseAlertTitle = Child<SpriteText>(go, "PurchaseAlertTitle");
		title.purchaseAlertBG = Child<UIButton>(go, "PurchaseAlertBG");
		title.purchaseAlertBG_br = Child<UIButton>(go, "PurchaseAlertBG_br");
		title.bar = Child<UIGauge>(go, "Bar");
		go.SetActive(true);
	}

	// A root described in Player/Scenes/ (a big tree: its children and fields are in the description; the build copies
	// the descriptions to Resources/Scenes beside the game's), inactive until the caller activates it.
	static GameObject Scene(string name)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Scenes/" + name));
		go.name = name;
		return go;
	}

	static void FirstRun()
	{
		Game();
	}

	// The tower (levels 1 and 2): the roots kept across loads (game root, parameters, UI) are made once; then the tower,
	// its managers, and InitController last, which restores the tower in its Start.
	static void Game()
	{
		Cameras();
		if (UIController.Instance == null)
		{
			Root("CrazyTower", typeof(CrazyTower), typeof(AndroidBackButton)).SetActive(true);
			Parameters().SetActive(true);
			GameObject ui = Scene("UIController");
			ui.transform.position = UIPosition;
			ui.SetActive(true);
		}
		Root("UIManager", typeof(UIManager)).SetActive(true);
		GameObject tutorial = Root("TutorialManager", typeof(TutorialManager));
		tutorial.GetComponent<TutorialManager>().tutorialFloors = new[] { Floors("residential001", 2), Floors("food01", 1), Floors("enter01", 1), Floors("service01", 1), Floors("retail01", 1) };
		tutorial.SetActive(true);
		GameObject floors = Tower();
		Root("EventManager", typeof(EventManager)).SetActive(true);
		Root("AnalyticManager", typeof(AnalyticManager)).SetActive(true);
		Root("CoworkManager", typeof(CoworkManager)).SetActive(true);
		Root("QuararixManager", typeof(QuararixManager)).SetActive(true);
		GameObject battle = Root("BattleController", typeof(BattleController), typeof(BulletSpawner));
		battle.GetComponent<BattleController>().arm = floors.transform.Find("RoofFloor/Arm").GetComponent<ArmController>();
		battle.GetComponent<BulletSpawner>().prefab = (GameObject)Resources.Load("BattleRes/Bullet");
		battle.SetActive(true);
		Root("InitController", typeof(InitController)).SetActive(true);
	}

	// Where the UI stands, beside the tower: a shown popup window comes to x 20 and a hidden one goes to x -20 (UIWindow).
	static readonly Vector3 UIPosition = new Vector3(20f, 0f, 0f);

	// The main camera and the UI cameras of a tower scene (UIController and the menus find the UI ones by name).
	static void Cameras()
	{
		Camera();
		new GameObject("UICamera", typeof(Camera)).transform.position = UIPosition + new Vector3(0f, 0f, -10f);
		new GameObject("UIScrollViewCamera", typeof(Camera));
	}

	// What a tower scene holds, the user's or a friend's: the camera scroll, the ground and spacer under the entrance,
	// the tower (FloorManager), the elevator, the avatars and the dimensions. Returns the tower.
	static GameObject Tower()
	{
		Root("InputManipulation", typeof(InfMobileInputManager), typeof(InputManipulation)).SetActive(true);
		Root("FingerGestures", typeof(FingerGestures)).SetActive(true);
		GameObject ground = Scene("UnderGround");
		GameObject spacer = Scene("UnderSpacer");
		GameObject floors = Scene("FloorManager");
		FloorManager floorManager = floors.GetComponent<FloorManager>();
		floorManager.underGround = ground.GetComponent<UnderGround>();
		floorManager.underSpacer = spacer.GetComponent<UnderSpacer>();
		ground.SetActive(true);
		spacer.SetActive(true);
		floors.SetActive(true);
		Scene("ElevatorController").SetActive(true);
		Root("AvatarManager", typeof(AvatarManager)).SetActive(true);
		Root("AvatarPartsManager", typeof(AvatarPartsManager)).SetActive(true);
		Root("MoveTowerDimension", typeof(MoveTowerDimension)).SetActive(true);
		return floors;
	}

	// The debug menu of a development build (kept across loads): DebugManager and its pages, each registered under its label.
	public static void DebugTools()
	{
		Page<FloorDebugger>("Floor");
		Page<MonsterDebugger>("Monster");
		Page<RaidDebugger>("Raid");
		Page<TutorialDebugger>("Tutorial");
		Page<LuckyTimeDebugger>("LuckyTime");
		Page<EventDebugger>("Event");
	}

	static void Page<T>(string label) where T : ZDDebugger
	{
		T page = DebugManager.Instance.gameObject.AddComponent<T>();
		page.LabelName = label;
		DebugManager.Instance.EntryDebugger(page);
	}

	static TutorialFloorData Floors(string floorId, int num)
	{
		return new TutorialFloorData { floorId = floorId, num = num };
	}

	// GameParameter's tables that the scene sets: avatar speed and tension by tension level (Low, Normal, High, Crazy), upgrade jewels by level.
	static GameObject Parameters()
	{
		GameObject go = Root("GameParameter", typeof(GameParameter));
		GameParameter p = go.GetComponent<GameParameter>();
		p.avatarSpeed = new float[] { 20f, 15f, 10f, 8f, 6f };
		p.floorUpgradeJewel = new[] { 3, 5, 7, 10, 15, 20, 25, 30, 40 };
		p.avatarTensionRate = new[] { Rate(60, 30, 10, 0, 0), Rate(60, 20, 5, 15, 0), Rate(60, 15, 0, 15, 5), Rate(70, 0, 0, 20, 10) };
		p.avatarTensionRateNot = new[] { Rate(70, 20, 0, 0, 0), Rate(60, 10, 0, 20, 0), Rate(50, 10, 0, 25, 15), Rate(50, 0, 0, 30, 20) };
		p.tensionStockRate = new[] { Stock(0.8f), Stock(1f), Stock(1.2f), Stock(1.5f) };
		p.quickStockRate = new[] { 0, 5, 10, 20 };
		return go;
	}

	static CAvatarTensionRate Rate(int stay, int up, int dup, int down, int ddown)
	{
		return new CAvatarTensionRate { stay = stay, up = up, dup = dup, down = down, ddown = ddown };
	}

	static CTensionStockRate Stock(float rate)
	{
		return new CTensionStockRate { rate = rate };
	}

	// After a data clear: nothing but the camera; CrazyTower (kept) goes on to the first-run scene.
	static void AfterDataClear()
	{
		Camera();
	}

	// A friend's tower: the tower scene with the friend UI (DisplayFriendTower) in place of InitController.
	static void FriendTower()
	{
		Cameras();
		Tower();
		Scene("DisplayFriendTower").SetActive(true);
	}

	// The reload after a patch or a save transfer: TitleMove empties the game and goes back to the title.
	static void Reload()
	{
		Camera();
		Root("TitleMove", typeof(TitleMove)).SetActive(true);
	}
}
