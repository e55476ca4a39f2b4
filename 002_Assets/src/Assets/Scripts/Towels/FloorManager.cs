/*
 * Keeps the tower's floor state in two static dictionaries, FloorDataList for saved floor data and
 * FloorList for the live FloorController objects, both keyed by BaseFloor plus a floor number.
 * Upper floors use keys above BaseFloor, the entrance uses BaseFloor itself, and the three monster
 * rooms use BaseFloor minus 1 to 3. Restore and friend-view code rebuild the entrance, every saved
 * floor, the roof and the rooms from FloorDataList. Building code adds a data entry and a
 * controller together, animates the new floor upward and stores it in the database. The rest is
 * staffing, residents, quick-finish actions, a per-manager to-do list of floor numbers, and floor
 * reordering that keeps that list in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class FloorManager : MonoBehaviour
{
    public enum EFloorEffect
    {
        eTensionMax = 0,
        eInstantStock,
        eMax,
    }
    /// <summary>
    /// Key of the entrance in both dictionaries; floor N above it uses BaseFloor + N, and monster
    /// room R uses BaseFloor - R.
    /// </summary>
    public const int BaseFloor = 10;

    private const int floorMovePrice = 1;

    /// <summary>
    /// Layout sizes shared by all position math; they start at zero here apart from
    /// UnderSpacerHeight, and CalcFloorPosition, the build animation and the under-room placement
    /// read them.
    /// </summary>
    public static float RoofWidth = 0f;

    public static float RoofHeight = 0f;

    public static float FloorWidth = 0f;

    public static float FloorHeight = 0f;

    public static float EntranceFloorWidth = 0f;

    public static float EntranceFloorHeight = 0f;

    public static float UnderSpacerHeight = 0.1625f;

    public static float UnderGroundWidth = 0f;

    public static float UnderGroundHeight = 0f;

    public static float AvatarMoveLimit = 0f;

    private bool isFloorBuildable = true;

    public CloudLayer CloudDimButtonUP;

    public CloudLayer CloudDimButtonDN;

    public bool isDebug;

    public float BuildSpeed = 1f;

    public GameObject roofObject;

    public GameObject entranceObject;

    public UnderGround underGround;

    public UnderSpacer underSpacer;

    public GameObject buildButton;

    public SpriteText buildCostSpriteText;

    public AudioClip seCompBuild;

    public AudioClip seResidential;

    public AudioClip seFood;

    public AudioClip seEntertainment;

    public AudioClip seService;

    public AudioClip seReatil;

    public AudioClip seDeliver;

    public AudioClip seSell;

    public AudioClip seLiveFloor;

    public AudioClip seOpenFloor;

    /// <summary>
    /// Saved floor data by key; FloorCount, cost lookups and restore loops all derive from what is
    /// in here, so adding or removing an entry changes the tower height everywhere.
    /// </summary>
    public static Dictionary<int,FloorData> FloorDataList = new Dictionary<int,FloorData>();

    /// <summary>
    /// Live controllers by the same keys as FloorDataList; filled with Dictionary.Add, which throws
    /// on a repeated key, so each key may be registered only once between clears.
    /// </summary>
    public static Dictionary<int,FloorController> FloorList = new Dictionary<int,FloorController>();

    /// <summary>
    /// Only slot 0 is filled, from the Floor_Shop resource in Awake; GetFloorSpriteCollection
    /// searches this array by name.
    /// </summary>
    private tk2dSprite[] floorSprites = new tk2dSprite[]{
        null
    };

    /// <summary>
    /// Scratch buffer for LotFloor's candidate ids; it is reset to empty strings on each call, so
    /// one call's candidates never leak into the next.
    /// </summary>
    private string[] lotListBuildFloor = new string[50];

    private float visitorFrequency;

    private int nextRankFloor;

    /// <summary>
    /// Floor numbers (and negative markers) that have pending work, kept without duplicates by
    /// AddToDoList; MoveFloorDecide renumbers entries when floors change places.
    /// </summary>
    private ArrayList mToDoList = new ArrayList();

    /// <summary>
    /// Resource names indexed by EFloorEffect value, so their order must match the enum: index 0
    /// for eTensionMax, index 1 for eInstantStock.
    /// </summary>
    private string[] mFloorEffectName = new string[]{
        "Tension_max",
        "Instant_stock"
    };

    private Transform myTransform;

    public List<CommercialFloorData> deliveryDataListForCoroutine;

    public List<int> deliveryIdxListForCoroutine;

    /// <summary>
    /// Cache of loaded effect prefabs, same indexing as mFloorEffectName; a null slot means the
    /// resource has not been loaded yet.
    /// </summary>
    private UnityEngine.Object[] mFloorEffectObject = new UnityEngine.Object[2];

    /// <summary>
    /// Set by the first FloorManager to run Awake; later instances leave it pointing at the first
    /// one.
    /// </summary>
    public static FloorManager self;

    private static readonly string PrefabPath = "FloorsRes/GenericFloor";

    public static FloorManager Instance
    {
        get
        {
            return self;
        }
    }

    /// <summary>
    /// Empties the saved-data dictionary only; FloorList is cleared separately by ClearFloorList,
    /// so callers that reset the tower call both.
    /// </summary>
    public static void ClearDataList ()
    {
        FloorDataList.Clear();
    }

    public static FloorData GetFloorData (int key)
    {
        if (!FloorDataList.ContainsKey(key))
        {
            return null;
        }
        return FloorDataList[key];
    }

    /// <summary>
    /// Linear search for the first entry whose display number matches; the key and the display
    /// number differ once floors have been reordered by MoveFloorDecide.
    /// </summary>
    public static FloorData GetDispFloorData (int key)
    {
        foreach (FloorData floorData in FloorDataList.Values)
        {
            if (floorData != null && floorData.DispFloor == key)
            {
                return floorData;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts every entry except floor type 4, which BuildUnderFloorGameObject gives to monster
    /// rooms, so the entrance is included: entrance plus three built floors gives 4. That count is
    /// also the number of the next floor to build.
    /// </summary>
    public static int FloorCount
    {
        get
        {
            int result = 0;
            foreach (FloorData floorData in FloorDataList.Values)
            {
                if (floorData != null && floorData.FloorType != 4)
                {
                    result++;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Counts entries of one industry type; the entrance and monster rooms are set up with industry
    /// -1, so they match only a query for -1.
    /// </summary>
    public static int FloorIndustryCount (int industryType)
    {
        int result = 0;
        using (Dictionary<int,FloorData>.ValueCollection.Enumerator enumerator = FloorDataList.Values.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                FloorData floorData = enumerator.Current;
                if (floorData != null && floorData.IndustryType == industryType)
                {
                    result++;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Counts only type-4 entries, the monster rooms.
    /// </summary>
    public static int UnderFloorCount
    {
        get
        {
            int result = 0;
            foreach (FloorData floorData in FloorDataList.Values)
            {
                if (floorData != null && floorData.FloorType == 4)
                {
                    result++;
                }
            }
            return result;
        }
    }

    public static void ClearFloorList ()
    {
        FloorList.Clear();
    }

    public static FloorController GetFloorController (int key)
    {
        if (!FloorList.ContainsKey(key))
        {
            return null;
        }
        return FloorList[key];
    }

    /// <summary>
    /// Same linear display-number search as GetDispFloorData, but over live controllers; returns
    /// the first match in dictionary enumeration order.
    /// </summary>
    public static FloorController GetDispFloorController (int key)
    {
        foreach (FloorController floorController in FloorList.Values)
        {
            if (floorController != null && floorController.DispFloor == key)
            {
                return floorController;
            }
        }
        return null;
    }

    public static GameObject GetFloorGameObject (int key)
    {
        if (!FloorList.ContainsKey(key))
        {
            return null;
        }
        return FloorList[key].FloorGameObject;
    }

    /// <summary>
    /// Top floor's key is BaseFloor + FloorCount - 1; with entrance and three floors that is 13.
    /// Unlike GetFloorGameObject this reads the dictionary indexer directly, which throws if that
    /// key is absent.
    /// </summary>
    public static GameObject GetHighestFloor ()
    {
        int key = FloorManager.BaseFloor + FloorManager.FloorCount - 1;
        return FloorList[key].FloorGameObject;
    }

    public static Transform GetFloorTransform (int key)
    {
        if (!FloorList.ContainsKey(key))
        {
            return null;
        }
        return FloorList[key].FloorTransform;
    }

    public float VisitorFrequency
    {
        get
        {
            return visitorFrequency;
        }
    }

    public int NextRankFloor
    {
        get
        {
            return nextRankFloor;
        }
    }

    /// <summary>
    /// Floor 0 is the entrance at Y 0, negative floors hang below EntranceController.FocusPosY one
    /// FloorHeight each, and floor N above sits at EntranceFloorHeight + (N - 1) * FloorHeight;
    /// with EntranceFloorHeight 2 and FloorHeight 1, floor 3 is at Y 4.
    /// </summary>
    public static float CalcFloorPosition (int floor)
    {
        if (floor == 0)
        {
            return 0f;
        }
        if (floor < 0)
        {
            return EntranceController.FocusPosY - Mathf.Abs(floor) * FloorHeight;
        }
        return EntranceFloorHeight + (floor - 1) * FloorHeight;
    }

    /// <summary>
    /// Top edge of the tower: the position of floor FloorCount (the slot the roof uses) plus one
    /// floor height.
    /// </summary>
    public static float MaxFloorPosition ()
    {
        float result = CalcFloorPosition(FloorCount) + FloorHeight;
        return result;
    }

    public int ToDoCount
    {
        get
        {
            return mToDoList.Count;
        }
    }

    public ArrayList ToDoList
    {
        get
        {
            return mToDoList;
        }
    }

    /// <summary>
    /// Keeps entries unique; ArrayList.Contains compares boxed ints by value, so a floor number
    /// already present is ignored.
    /// </summary>
    public void AddToDoList(int floor)
    {
        if (!mToDoList.Contains(floor))
        {
            mToDoList.Add(floor);
        }
    }

    public void RemoveToDoList(int floor)
    {
        if (mToDoList.Contains(floor))
        {
            mToDoList.Remove(floor);
        }
    }

    /// <summary>
    /// Moves the first entry to the end, cycling through pending floors; lists with fewer than two
    /// entries stay as they are.
    /// </summary>
    public void RotarionToDoList()
    {
        if (ToDoCount >= 2)
        {
            int value = (int)mToDoList[0];
            mToDoList.RemoveAt(0);
            mToDoList.Add(value);
        }
    }

    /// <summary>
    /// Stores the first instance as the singleton, caches the transform used as parent for new
    /// floors, and loads the shop sprite once.
    /// </summary>
    private void Awake()
    {
        if (self == null)
        {
            self = this;
        }
        myTransform = base.transform;
        mToDoList.Capacity = 128;
        if (floorSprites[0] == null)
        {
            floorSprites[0] = (tk2dSprite)Resources.Load("FloorsRes/Floor_Shop", typeof(tk2dSprite));
        }
    }

    /// <summary>
    /// Ensures the entrance data exists at key BaseFloor, registers the entrance controller, and
    /// places the entrance above the lower cloud layer when the tower is above the first dimension.
    /// </summary>
    private void BuildEntrance(bool isFriendFloor = false)
    {
        if (entranceObject == null)
        {
            UnityEngine.Debug.LogError("None Entrance");
            return;
        }
        // Saved entrance data is reused when present, so only a fresh tower gets the default
        // entrance record.
        int entranceKey = FloorManager.BaseFloor;
        FloorData floorData = null;
        if (!FloorDataList.ContainsKey(entranceKey))
        {
            floorData = new FloorData();
            int floorType = 3;
            int industryType = -1;
            floorData.Setup(0, "Entrance", floorType, industryType, "Entrance");
            FloorDataList.Add(entranceKey, floorData);
        }
        else
        {
            floorData = FloorDataList[entranceKey];
        }
        FloorController entranceController = entranceObject.GetComponent<FloorController>();
        if (entranceController != null)
        {
            entranceController.InitSetting(entranceKey);
            entranceController.SetEntranceFloorNumber(isFriendFloor);
            // FloorList.Add throws if the entrance key is already registered, so the caller must
            // clear FloorList or have no entrance entry before this runs.
            FloorList.Add(entranceKey, entranceController);
        }
        if (CloudDimButtonDN != null)
        {
            CloudDimButtonDN.IsMoveUp = false;
            // Above dimension 0 the lower cloud button is shown with the current dimension number,
            // and the entrance is lifted by one cloud height.
            if (MoveTowerDimension.Instance.CurrentDimension > 0)
            {
                if (CloudDimButtonDN != null)
                {
                    CloudDimButtonDN.Show();
                    string label = string.Format(LanguageLibrary.GetText("MoveTowerDimLabel"), MoveTowerDimension.Instance.CurrentDimension);
                    CloudDimButtonDN.SetLabel(label);
                    float entranceY = entranceObject.transform.position.y;
                    // The lift is applied only while the entrance still sits at the default Y, so
                    // calling this again does not stack a second cloud height on top.
                    if (entranceY == Constants.TowerDimension.DefaultEntranceY)
                    {
                        entranceY += CloudDimButtonDN.GetCloudHeight();
                    }
                    entranceObject.transform.position = new Vector3(0f, entranceY, 0f);
                }
            }
            else if (CloudDimButtonDN != null)
            {
                CloudDimButtonDN.Hide(true);
                entranceObject.transform.position = new Vector3(0f, 0f, 0f);
            }
        }
    }

    public void HideCloudLayer()
    {
        CloudDimButtonDN.Hide(true);
        CloudDimButtonUP.Hide(true);
    }

    /// <summary>
    /// Places the roof above floor roofFloor and decides what its build button shows: the
    /// next-dimension cloud, the next floor's cost, or nothing.
    /// </summary>
    private void BuildRoof(int roofFloor)
    {
        if (roofObject == null)
        {
            UnityEngine.Debug.LogError("None Roof");
            return;
        }
        CloudDimButtonUP.IsMoveUp = true;
        // When the next dimension is open the build button gives way to the upper cloud, which is
        // labelled with CurrentDimension + 2.
        if (MoveTowerDimension.Instance.IsNextDimAvailable())
        {
            roofObject.GetComponent<RoofController>().HideBuildButton();
            if (MoveTowerDimension.Instance.CurrentDimension < 6)
            {
                CloudDimButtonUP.Show();
                string label = string.Format(LanguageLibrary.GetText("MoveTowerDimLabel"), MoveTowerDimension.Instance.CurrentDimension + 2);
                CloudDimButtonUP.SetLabel(label);
                float cloudHeight = CloudDimButtonUP.GetCloudHeight();
                float roofY = CalcFloorPosition(roofFloor);
                // The roof is raised by one cloud height, or two when a lower cloud already pushes
                // the tower up. With roofY 10 and cloud height 1.5, dimension 0 puts the roof at
                // 11.5 and the cloud at 10, while a higher dimension puts the roof at 13 and the
                // cloud at 11.5.
                int cloudCount = 1;
                float cloudOffset = 0f;
                if (MoveTowerDimension.Instance.CurrentDimension > 0)
                {
                    cloudCount = 2;
                    cloudOffset = cloudHeight;
                }
                roofObject.transform.position = new Vector3(0f, roofY + cloudHeight * cloudCount, 0f);
                CloudDimButtonUP.transform.position = new Vector3(0f, roofY + cloudOffset, 0f);
            }
        }
        else
        {
            if (MoveTowerDimension.Instance.IsFinalDim())
            {
                roofObject.GetComponent<RoofController>().HideBuildButton();
            }
            else
            {
                roofObject.GetComponent<RoofController>().ShowBuildButton();
            }
            // Without the upper cloud the roof still shifts by one cloud height above dimension 0,
            // matching the lift given to the entrance and the restored floors.
            if (MoveTowerDimension.Instance.CurrentDimension > 0)
            {
                float roofY = CalcFloorPosition(roofFloor);
                float cloudHeight = CloudDimButtonUP.GetCloudHeight();
                roofObject.transform.position = new Vector3(0f, roofY + cloudHeight, 0f);
            }
            else
            {
                float roofY = CalcFloorPosition(roofFloor);
                roofObject.transform.position = new Vector3(0f, roofY, 0f);
            }
            CloudDimButtonUP.Hide(true);
        }
        // The next floor's number equals FloorCount, so that value indexes the
        // GenerateFloorLibrary cost table.
        int floor = FloorManager.FloorCount;
        if (IsNextDimMovable())
        {
            buildCostSpriteText.Text = string.Empty;
            roofObject.GetComponent<RoofController>().buildLabel.Text = LanguageLibrary.GetText("CreateNextDimLabel");
        }
        else if (MoveTowerDimension.Instance.CurrentDimension > 5 && FloorManager.FloorCount >= Constants.TowerDimension.MaxFloorPerDim + 1)
        {
            roofObject.GetComponent<RoofController>().HideBuildButton();
        }
        else
        {
            roofObject.GetComponent<RoofController>().ShowBuildButton();
            GenerateFloorData data = GenerateFloorLibrary.GetData(floor);
            roofObject.GetComponent<RoofController>().buildLabel.Text = LanguageLibrary.GetText("BuildFloor");
            if (data != null)
            {
                // Cost text uses a thousands separator, so 12345 is shown as 12,345.
                buildCostSpriteText.Text = string.Format("{0:#,0}", data.coin);
            }
            else
            {
                UnityEngine.Debug.LogError("Missing GenerateFloorData: " + floor);
            }
        }
    }

    /// <summary>
    /// Returns 1 if any floor has the id event01 and 0 otherwise; in any dimension above 0 it
    /// returns 0 without looking.
    /// </summary>
    public int GetEventFloorNum()
    {
        int eventFloorCount = 0;
        if (MoveTowerDimension.Instance.CurrentDimension > 0)
        {
            return 0;
        }
        foreach (int key in FloorDataList.Keys)
        {
            if (FloorDataList[key].FloorId == "event01")
            {
                eventFloorCount++;
                break;
            }
        }
        return eventFloorCount;
    }

    /// <summary>
    /// True once FloorCount reaches MaxFloorPerDim + 1, plus 1 more if an event01 floor exists, and
    /// never true in the final dimension. If MaxFloorPerDim were 30, a tower with an event floor
    /// needs FloorCount 32, entrance included.
    /// </summary>
    public bool IsNextDimMovable()
    {
        if (MoveTowerDimension.Instance.IsFinalDim())
        {
            return false;
        }
        int eventFloorCount = 0;
        using (Dictionary<int,FloorData>.KeyCollection.Enumerator enumerator = FloorDataList.Keys.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                int key = enumerator.Current;
                if (FloorDataList[key].FloorId == "event01")
                {
                    eventFloorCount++;
                    break;
                }
            }
        }
        if (Constants.TowerDimension.MaxFloorPerDim + eventFloorCount + 1 <= FloorManager.FloorCount)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Places the roof for the friend-tower view with no cloud offsets and picks the roof arm
    /// sprites by armLevel.
    /// </summary>
    private void BuildFriendRoof(int roofFloor, int armLevel)
    {
        if (roofObject == null)
        {
            UnityEngine.Debug.LogError("None Roof");
            return;
        }
        float roofY = CalcFloorPosition(roofFloor);
        roofObject.transform.position = new Vector3(0f, roofY, 0f);
        int floor = FloorManager.FloorCount;
        GenerateFloorData data = GenerateFloorLibrary.GetData(floor);
        if (data != null)
        {
            buildCostSpriteText.Text = string.Format("{0:#,0}", data.coin);
        }
        // An armLevel of 0 is shown as level 1, so the sprite names become body1, arm1, hand1 and
        // tank1.
        armLevel = ((armLevel != 0) ? armLevel : 1);
        // The arm parts are found by scene path, so this depends on the FloorManager/RoofFloor/Arm
        // hierarchy keeping those names.
        GameObject cachedObject = GameObject.Find("FloorManager/RoofFloor/Arm");
        tk2dSprite bodySprite = cachedObject.transform.Find("body").GetComponent<tk2dSprite>();
        tk2dSprite armSprite = cachedObject.transform.Find("body/arm").GetComponent<tk2dSprite>();
        tk2dSprite handSprite = cachedObject.transform.Find("body/arm/hand").GetComponent<tk2dSprite>();
        tk2dSprite tankSprite = cachedObject.transform.Find("body/tank").GetComponent<tk2dSprite>();
        bodySprite.spriteId = bodySprite.GetSpriteIdByName("body" + armLevel);
        armSprite.spriteId = armSprite.GetSpriteIdByName("arm" + armLevel);
        handSprite.spriteId = handSprite.GetSpriteIdByName("hand" + armLevel);
        tankSprite.spriteId = tankSprite.GetSpriteIdByName("tank" + armLevel);
    }

    private IEnumerator PreBuildCover(string floodId, int key, int index)
    {
        int process_time = 33;
        Stopwatch sw = new Stopwatch();
        sw.Start();
        long i = 0;
        while (i < 1000000)
        {
            if (process_time <= sw.ElapsedMilliseconds)
            {
                yield return null;
                sw.Reset();
                sw.Start();
            }
            i++;
        }
    }

    /// <summary>
    /// Rebuilds the live tower from FloorDataList: entrance, each upper floor, the roof at
    /// FloorCount, then the three monster rooms.
    /// </summary>
    public void RestoreFloor(bool isDimMove = false)
    {
        // A dimension move keeps the existing controller dictionary; any other restore starts from
        // an empty FloorList.
        if (!isDimMove)
        {
            FloorManager.ClearFloorList();
        }
        BuildEntrance();
        string underFloorIdPrefix = "UnderBase";
        int floor = FloorManager.FloorCount;
        // Keys BaseFloor + 1 to BaseFloor + FloorCount - 1 cover every upper floor, because
        // FloorCount includes the entrance.
        for (int index = 1; index < floor; index++)
        {
            int floorInstanceId = FloorManager.BaseFloor + index;
            if (FloorDataList.ContainsKey(floorInstanceId))
            {
                FloorData fd = FloorDataList[floorInstanceId];
                if (fd != null)
                {
                    // StartCoroutine runs PreBuildFloorCoroutine up to its only yield at once, so
                    // each floor is created and registered before the loop moves on.
                    base.StartCoroutine(PreBuildFloorCoroutine(fd.FloorId, floorInstanceId));
                }
            }
        }
        // The roof takes the slot just above the top floor, whose number is FloorCount.
        BuildRoof(floor);
        // In the player's own tower the rooms are built only when IsPetRoomLoadable is set, and
        // the flag is cleared, so a later restore skips them until it is set again.
        if (MoveTowerDimension.Instance != null && !DisplayFriendTower.IsFromFriendTower)
        {
            if (!MoveTowerDimension.Instance.IsPetRoomLoadable)
            {
                return;
            }
            MoveTowerDimension.Instance.IsPetRoomLoadable = false;
        }
        List<int> monRoomIds = CrazyTowerDatabaseHelper.Instance.SelectOpenMonsterRoom(false);
        // Room numbers run 1 to 3 and a room opens when the open-room list holds its number; the
        // UnderBase0 to UnderBase2 ids are used only when no saved data exists for that room.
        for (int idx = 0; idx < 3; idx++)
        {
            bool isMonRoomUnlocked = false;
            if (monRoomIds.Contains(idx + 1))
            {
                isMonRoomUnlocked = true;
            }
            BuildUnderFloorGameObject(idx + 1, underFloorIdPrefix + idx.ToString(), true, isMonRoomUnlocked);
        }
    }

    /// <summary>
    /// Same restore sequence as RestoreFloor, but it builds floors directly and yields a frame when
    /// a single floor took 30 ms or more. It has no isDimMove option and does not clear FloorList
    /// first.
    /// </summary>
    public IEnumerator RestoreFloorCoroutine()
    {
        BuildEntrance();
        string underFloorIdPrefix = "UnderBase";
        int floor = FloorManager.FloorCount;
        for (int index = 1; index < floor; index++)
        {
            int floorInstanceId = FloorManager.BaseFloor + index;
            if (FloorDataList.ContainsKey(floorInstanceId))
            {
                FloorData fd = FloorDataList[floorInstanceId];
                if (fd != null)
                {
                    // The stopwatch is created anew for each floor, so only the time of the floor
                    // just built decides whether to yield.
                    int process_time = 30;
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    PreBuildFloor(fd.FloorId, floorInstanceId);
                    if (process_time <= sw.ElapsedMilliseconds)
                    {
                        yield return null;
                        sw.Reset();
                        sw.Start();
                    }
                }
            }
        }
        BuildRoof(floor);
        if (MoveTowerDimension.Instance != null && !DisplayFriendTower.IsFromFriendTower)
        {
            if (!MoveTowerDimension.Instance.IsPetRoomLoadable)
            {
                yield break;
            }
            MoveTowerDimension.Instance.IsPetRoomLoadable = false;
        }
        List<int> monRoomIds = CrazyTowerDatabaseHelper.Instance.SelectOpenMonsterRoom(false);
        for (int idx = 0; idx < 3; idx++)
        {
            bool isMonRoomUnlocked = false;
            if (monRoomIds.Contains(idx + 1))
            {
                isMonRoomUnlocked = true;
            }
            BuildUnderFloorGameObject(idx + 1, underFloorIdPrefix + idx.ToString(), true, isMonRoomUnlocked);
        }
        yield return null;
    }

    /// <summary>
    /// Destroys every floor object except the entrance, wipes both dictionaries, and rebuilds an
    /// empty tower with a roof over floor 1 and three locked rooms.
    /// </summary>
    public void AllDestroyFloorObject()
    {
        using (Dictionary<int,FloorController>.ValueCollection.Enumerator enumerator = FloorList.Values.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                FloorController floorController = enumerator.Current;
                // The entrance controller is skipped here because BuildEntrance below registers it
                // again.
                if (floorController != null && floorController.Floor != FloorManager.BaseFloor)
                {
                    floorController.DestroyFloorObject();
                }
            }
        }
        FloorManager.ClearFloorList();
        FloorManager.ClearDataList();
        BuildEntrance();
        BuildRoof(1);
        for (int idx = 0; idx < 3; idx++)
        {
            BuildUnderFloorGameObject(idx + 1, string.Empty, true, false);
        }
    }

    /// <summary>
    /// Creates one generic floor object for an existing data entry at key index and positions it by
    /// its floor number; the object is dropped without registering if the prefab or its
    /// FloorController is missing.
    /// </summary>
    private void PreBuildFloor(string floorId, int index)
    {
        GameObject floorObject = UnityEngine.Object.Instantiate(Resources.Load(PrefabPath)) as GameObject;
        if (floorObject == null)
        {
            return;
        }
        FloorController floorController = floorObject.GetComponent<FloorController>();
        if (floorController == null)
        {
            return;
        }
        floorController.transform.parent = base.transform;
        floorController.Setup(index, FloorDataList[index], ShopLibrary.GetData(floorId));
        // The key minus BaseFloor gives the floor number for CalcFloorPosition, so key 13 is
        // placed as floor 3.
        int no = index - FloorManager.BaseFloor;
        float floorY = CalcFloorPosition(no);
        float cloudOffset = 0f;
        // Above the origin dimension every floor moves up by one cloud height, matching the
        // entrance and roof lift.
        if (MoveTowerDimension.Instance.CurrentDimension > Constants.TowerDimension.OriginDimension)
        {
            cloudOffset = CloudDimButtonUP.GetCloudHeight();
        }
        floorController.Position = new Vector3(0f, floorY + cloudOffset, 0f);
        FloorList.Add(index, floorController);
    }

    /// <summary>
    /// Coroutine form of PreBuildFloor with the same steps; it yields one frame after registering
    /// the floor.
    /// </summary>
    private IEnumerator PreBuildFloorCoroutine(string floorId, int index)
    {
        GameObject floorObject = UnityEngine.Object.Instantiate(Resources.Load(PrefabPath)) as GameObject;
        if (floorObject == null)
        {
            yield break;
        }
        FloorController floorCtrl = floorObject.GetComponent<FloorController>();
        if (floorCtrl == null)
        {
            yield break;
        }
        floorCtrl.transform.parent = base.transform;
        floorCtrl.Setup(index, FloorDataList[index], ShopLibrary.GetData(floorId));
        int no = index - FloorManager.BaseFloor;
        float y = CalcFloorPosition(no);
        float dimAdjustY = 0f;
        if (MoveTowerDimension.Instance.CurrentDimension > Constants.TowerDimension.OriginDimension)
        {
            dimAdjustY = CloudDimButtonUP.GetCloudHeight();
        }
        floorCtrl.Position = new Vector3(0f, y + dimAdjustY, 0f);
        FloorList.Add(index, floorCtrl);
        yield return null;
    }

    /// <summary>
    /// True when the given slot of the floor is delivering or on sale. The cast lets a missing
    /// floor through as null, but a floor that is neither missing nor commercial cannot be cast.
    /// </summary>
    public static bool IsQuickJewel (int floor, int index)
    {
        CommercialFloorData commercialFloorData = (CommercialFloorData)FloorManager.GetFloorData(floor);
        if (commercialFloorData != null && (commercialFloorData.IsDelivering(index) || commercialFloorData.IsOnSale(index)))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Compares the coin price of the next floor, indexed by FloorCount, with the player's coins;
    /// debug mode always allows the build.
    /// </summary>
    public bool CheckBuildCoin()
    {
        if (isDebug)
        {
            return true;
        }
        int floor = FloorManager.FloorCount;
        GenerateFloorData data = GenerateFloorLibrary.GetData(floor);
        double coin = data.coin;
        if (coin > ApplicationDataManager.AppData.CurrentCoin)
        {
            return false;
        }
        return true;
    }

    public bool IsFloorExists (string floorId)
    {
        using (Dictionary<int,FloorData>.ValueCollection.Enumerator enumerator = FloorDataList.Values.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                FloorData floorData = enumerator.Current;
                if (floorData != null && floorData.FloorId == floorId)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Picks a random unbuilt shop id for an industry. The first pass takes ids whose shop
    /// threshold is below FloorCount; if none qualify, a second pass takes any unbuilt id. It
    /// returns empty when every id is built or the industry is unknown.
    /// </summary>
    private string LotFloor(int industryType)
    {
        string floorId = string.Empty;
        for (int i = 0; i < 50; i++)
        {
            lotListBuildFloor[i] = string.Empty;
        }
        int floorTypeMax = 0;
        string format = string.Empty;
        // Ids are built from a format and a 1-based number: residential007 for residential, food07
        // for food, and the same two-digit form for enter, service and retail.
        switch (industryType)
        {
            case 0:
                floorTypeMax = ShopLibrary.GetFloorTypeMax(0, false);
                format = "residential{0:000}";
                break;
            case 1:
                floorTypeMax = ShopLibrary.GetFloorTypeMax(1, false);
                format = "food{0:00}";
                break;
            case 2:
                floorTypeMax = ShopLibrary.GetFloorTypeMax(2, false);
                format = "enter{0:00}";
                break;
            case 3:
                floorTypeMax = ShopLibrary.GetFloorTypeMax(3, false);
                format = "service{0:00}";
                break;
            case 4:
                floorTypeMax = ShopLibrary.GetFloorTypeMax(4, false);
                format = "retail{0:00}";
                break;
            default:
                UnityEngine.Debug.LogError("Missing IndustryType: " + industryType);
                return string.Empty;
        }
        int candidateCount = 0;
        int floor = FloorManager.FloorCount;
        // Starts at int.MaxValue so the threshold < floor test fails on the first pass; setting it
        // to 0 opens the test to every unbuilt id.
        int threshold = int.MaxValue;
        do
        {
            int builtCount = 0;
            // With FloorCount 5, an unbuilt food01 with threshold 3 becomes a candidate on the
            // first pass, while food02 with threshold 8 waits for the relaxed pass.
            for (int j = 1; j < floorTypeMax + 1; j++)
            {
                floorId = string.Format(format, j);
                ShopData data = ShopLibrary.GetData(floorId);
                // Library entries whose id is none are neither built nor offered.
                if (data.id != "none")
                {
                    if (IsFloorExists(floorId))
                    {
                        builtCount++;
                    }
                    else if (data.threshold < floor || threshold < floor)
                    {
                        // Candidates go into the 50-slot buffer, so one industry can offer at most
                        // 50 unbuilt ids at a time.
                        lotListBuildFloor[candidateCount] = floorId;
                        candidateCount++;
                    }
                }
            }
            if (candidateCount == 0)
            {
                threshold = 0;
            }
            // Stops when every id of the industry is already built, which leaves no candidates and
            // gives an empty result.
            if (builtCount >= floorTypeMax)
            {
                break;
            }
        }
        while (candidateCount == 0);
        if (candidateCount <= 0)
        {
            return string.Empty;
        }
        // Random.Range with int bounds excludes the upper bound, so every filled candidate slot
        // can be chosen and no empty slot is.
        int max = UnityEngine.Random.Range(0, candidateCount);
        floorId = lotListBuildFloor[max];
        return floorId;
    }

    /// <summary>
    /// Chooses a floor id for the industry and starts the build animation; it returns false if the
    /// guard flag is down or no id is left.
    /// </summary>
    public bool BuildFloor(int industryType, bool isNeedCost = true, bool isQuickBuild = false, bool isJewelBonus = true)
    {
        if (!isFloorBuildable)
        {
            return false;
        }
        isFloorBuildable = false;
        string floorId = string.Empty;
        // Until the restaurant tutorial step is done, choosing food always builds food01.
        if (industryType == 1 && !TutorialManager.IsFinish("t_SelectRestaurantA"))
        {
            floorId = "food01";
        }
        else
        {
            floorId = LotFloor(industryType);
        }
        // The guard flag is restored on both return paths, so a failed lot does not block later
        // builds.
        if (string.IsNullOrEmpty(floorId))
        {
            isFloorBuildable = true;
            return false;
        }
        // StartCoroutine runs the build up to its first yield at once, so the new floor's data is
        // already in FloorDataList and FloorCount below counts it.
        base.StartCoroutine(BuildFloorWithAnimation(floorId, isNeedCost, isQuickBuild, isJewelBonus));
        // So the label now shows the price of the floor after the one just started.
        int floor = FloorManager.FloorCount;
        if (IsNextDimMovable())
        {
            buildCostSpriteText.Text = string.Empty;
            roofObject.GetComponent<RoofController>().buildLabel.Text = LanguageLibrary.GetText("CreateNextDimLabel");
        }
        else
        {
            GenerateFloorData data = GenerateFloorLibrary.GetData(floor);
            if (data != null)
            {
                buildCostSpriteText.Text = string.Format("{0:#,0}", data.coin);
            }
            else
            {
                // With no price entry for the next floor, the cost text is cleared and the roof
                // build button is hidden.
                buildCostSpriteText.Text = string.Empty;
                roofObject.GetComponent<RoofController>().build.Hide(true);
            }
        }
        InputManipulation.Instance.CompulsionUpperMovePosition();
        isFloorBuildable = true;
        return true;
    }

    /// <summary>
    /// Builds a given shop id with no lot, tutorial override or label update; the camera is still
    /// moved up.
    /// </summary>
    public bool BuildFloor(string floorId, bool isNeedCost = true, bool isQuickBuild = false, bool isJewelBonus = true)
    {
        if (!isFloorBuildable)
        {
            return false;
        }
        isFloorBuildable = false;
        base.StartCoroutine(BuildFloorWithAnimation(floorId, isNeedCost, isQuickBuild, isJewelBonus));
        InputManipulation.Instance.CompulsionUpperMovePosition();
        isFloorBuildable = true;
        return true;
    }

    /// <summary>
    /// Replaces the floor stored at key floor with a newly drawn floor of the industry, keeping its
    /// controller, floor number and display position, and writes the change to the database.
    /// </summary>
    public bool ReBuildFloor(int floor, int industryType)
    {
        // The lot runs before the old entry is removed, so the floor being replaced still counts
        // as built and its own id cannot be drawn.
        string floorId = LotFloor(industryType);
        if (string.IsNullOrEmpty(floorId))
        {
            return false;
        }
        ShopData shopData = ShopLibrary.GetData(floorId);
        string dbFloorName = string.Empty;
        int dbFloorNumber = floor;
        int floorNo = 0;
        FloorData floorData = GetFloorData(dbFloorNumber);
        if (floorData != null)
        {
            dbFloorName = floorData.FloorId;
            floorNo = floorData.FloorNo;
            FloorManager.FloorDataList.Remove(dbFloorNumber);
        }
        // The controller is looked up by the same key and is given the new data; no new object is
        // created.
        FloorController floorController = GetFloorController(dbFloorNumber);
        floorData = null;
        int floorType = 0;
        // Industry 0 becomes residential data with floor type 1, and any other industry becomes
        // commercial data with floor type 2, the same rule as BuildFloorGameObject.
        if (industryType == 0)
        {
            floorData = new ResidentialFloorData();
            floorType = 1;
        }
        else
        {
            floorData = new CommercialFloorData();
            floorType = 2;
        }
        floorData.Setup(floorNo, floorId, floorType, industryType, shopData.nameEn);
        floorData.SetBuildTime(FloorManager.FloorCount);
        FloorManager.FloorDataList.Add(dbFloorNumber, floorData);
        // The display number is read before Setup and given back through MoveFloorDecide, so a
        // floor that was moved stays at its place.
        int dispFloor = floorController.DispFloor;
        floorController.Setup(dbFloorNumber, FloorManager.FloorDataList[dbFloorNumber], shopData);
        floorController.MoveFloorDecide(dispFloor);
        // The old floor id is passed with the new data so the database record under this key can
        // be updated.
        CrazyTowerDatabaseHelper.Instance.InsertFloorInfo(dbFloorName, floorData, dbFloorNumber, MoveTowerDimension.Instance.CurrentDimension);
        BriterenSoundManager.playSe(seCompBuild, 1f, 1f, false, 1);
        return true;
    }

    /// <summary>
    /// Adds the next floor, charges its price and awards the bonus, then slides the new floor up
    /// into place while the roof rises with it.
    /// </summary>
    private IEnumerator BuildFloorWithAnimation(string floorId, bool isNeedCost, bool isQuickBuild, bool isJewelBonus)
    {
        // The floor count before the build is the new floor's number and also its price index.
        int floor = FloorManager.FloorCount;
        float increaseCoeff = 0.1f;
        float delayTimeForUpdate = 0.01f;
        float initRoofYCoord = roofObject.transform.position.y;
        if (BuildFloorGameObject(floorId, false))
        {
            int key = floor;
            // The price comes from entry FloorCount, the value shown on the label before this
            // build, while the jewel bonus reads entry key + 1.
            GenerateFloorData data = GenerateFloorLibrary.GetData(key);
            if (isNeedCost && !isDebug)
            {
                double buildCost = data.coin;
                ApplicationDataManager.AppData.AddCoin(-buildCost, false, true);
            }
            if (isJewelBonus)
            {
                int jewel = GenerateFloorLibrary.GetBonusJewel(key + 1);
                ApplicationDataManager.AppData.AddJewel(jewel, 0, true, true);
            }
        }
        else
        {
            yield return null;
        }
        // Target is the new floor's slot, plus one cloud height above dimension 0.
        float targetYCoord = CalcFloorPosition(floor);
        if (MoveTowerDimension.Instance.CurrentDimension > 0)
        {
            targetYCoord += CloudDimButtonDN.GetCloudHeight();
        }
        // Key of the floor just registered by BuildFloorGameObject.
        int index = FloorManager.BaseFloor + floor;
        bool buildDone = false;
        while (!buildDone)
        {
            FloorController floorCtrl = FloorList[index];
            if (floorCtrl == null)
            {
                UnityEngine.Debug.LogError("No FloorController: " + index);
                break;
            }
            // BuildFloorGameObject placed the floor one slot lower, so it climbs one FloorHeight.
            // Each step adds 0.1 * BuildSpeed and waits 0.01 s, so with FloorHeight 1 and
            // BuildSpeed 1 it takes about ten steps.
            float curY = floorCtrl.Position.y;
            if (curY < targetYCoord)
            {
                // The roof rises by a flat 0.1 per step regardless of BuildSpeed, and is then set
                // to its exact place when the floor arrives.
                curY += increaseCoeff * BuildSpeed;
                initRoofYCoord += increaseCoeff;
                floorCtrl.Position = new Vector3(0f, curY, 0.1f);
                roofObject.transform.position = new Vector3(0f, initRoofYCoord, 0f);
                yield return new WaitForSeconds(delayTimeForUpdate);
            }
            else
            {
                // The floor is snapped to the exact target and moved from depth 0.1 to depth 0,
                // and the roof is set to the slot of floor + 1.
                buildDone = true;
                floorCtrl.Position = new Vector3(0f, targetYCoord, 0f);
                float y = CalcFloorPosition(floor + 1);
                if (MoveTowerDimension.Instance.CurrentDimension > 0)
                {
                    y += CloudDimButtonDN.GetCloudHeight();
                }
                roofObject.transform.position = new Vector3(0f, y, 0f);
                // A quick build finishes the floor at once; a normal build plays the completion
                // sound and leaves the floor to finish by its own timer.
                if (isQuickBuild)
                {
                    floorCtrl.FinishBuild();
                }
                else
                {
                    BriterenSoundManager.playSe(seCompBuild, 1f, 1f, false, 1);
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Creates the generic floor object and its data entry for the next floor number, registers
    /// both, and saves it to the database; it returns false if the prefab, the controller, or a
    /// free key is missing.
    /// </summary>
    private bool BuildFloorGameObject(string floorId, bool _isDebug)
    {
        GameObject floorObject = UnityEngine.Object.Instantiate(Resources.Load(PrefabPath)) as GameObject;
        if (floorObject == null)
        {
            return false;
        }
        FloorController floorController = floorObject.GetComponent<FloorController>();
        if (floorController == null)
        {
            return false;
        }
        floorController.SetParent(myTransform);
        // The next floor's number is FloorCount, so its key is BaseFloor + FloorCount; with
        // entrance and two floors the new key is 13.
        int floorNo = FloorManager.FloorCount;
        int floorKey = FloorManager.BaseFloor + floorNo;
        if (FloorDataList.ContainsKey(floorKey))
        {
            return false;
        }
        ShopData data = ShopLibrary.GetData(floorId);
        FloorData floorData = null;
        int floorType = 0;
        int industryType = data.IndustryType;
        if (industryType == 0)
        {
            floorData = new ResidentialFloorData();
            floorType = 1;
        }
        else
        {
            floorData = new CommercialFloorData();
            floorType = 2;
        }
        floorData.Setup(floorNo, floorId, floorType, industryType, data.nameEn);
        FloorDataList.Add(floorKey, floorData);
        floorController.Setup(floorKey, FloorDataList[floorKey], data);
        // A normal build starts one slot below its final place so the animation can raise it;
        // debug mode finishes the build and puts the floor straight in its slot.
        float y = CalcFloorPosition(floorNo - 1);
        if (_isDebug)
        {
            floorController.FinishBuild();
            y = CalcFloorPosition(floorNo);
        }
        floorController.Position = new Vector3(0f, y, 0.1f);
        FloorList.Add(floorKey, floorController);
        // The database row is written as soon as the floor exists, before the animation ends.
        CrazyTowerDatabaseHelper.Instance.InsertFloorInfo(floorData.FloorId, floorData, floorKey, MoveTowerDimension.Instance.CurrentDimension);
        return true;
    }

    /// <summary>
    /// Creates monster room roomNo at key BaseFloor - roomNo, so rooms 1 to 3 use keys 9, 8 and 7.
    /// Saved data is reused or a type-4 record is made, then the room is placed and registered.
    /// </summary>
    private bool BuildUnderFloorGameObject(int roomNo, string floorId, bool isNoneAnimation, bool isMonRoomUnlocked = false)
    {
        GameObject roomObject = UnityEngine.Object.Instantiate(Resources.Load("FloorsRes/MonsterRoom")) as GameObject;
        if (roomObject == null)
        {
            ZDLogger.DebugLog("None FloorObject", ZDLogger.ELog.eNormal);
            return false;
        }
        FloorController floorController = roomObject.GetComponent<FloorController>();
        if (floorController == null)
        {
            ZDLogger.DebugLog("None FloorController", ZDLogger.ELog.eNormal);
            return false;
        }
        floorController.SetParent(myTransform);
        int floorKey = FloorManager.BaseFloor - roomNo;
        FloorData floorData = null;
        if (FloorDataList.ContainsKey(floorKey))
        {
            floorData = FloorDataList[floorKey];
            ZDLogger.DebugLog("Load FloorData : " + floorKey, ZDLogger.ELog.eNormal);
        }
        else
        {
            floorData = new FloorData();
            floorData.Setup(roomNo, floorId, 4, -1, "MonsterRoom");
            FloorDataList.Add(floorKey, floorData);
        }
        floorController.InitSetting(floorKey);
        // Animated placement puts room 1 at 0 and each deeper room one FloorHeight lower, at depth
        // 0.1.
        float roomY = 0f - FloorHeight * (roomNo - 1);
        float z = 0.1f;
        if (isNoneAnimation)
        {
            // Static placement leaves the under spacer gap above the rooms: with FloorHeight 1,
            // room 1 is at -1.1625 and room 3 at -3.1625.
            roomY = (0f - (UnderSpacerHeight + FloorHeight * roomNo));
            // The underground object follows each room, so after the usual loop over rooms 1 to 3
            // it sits at the deepest room.
            underGround.SetPosition(new Vector3(0f, roomY, 0f));
            z = 0f;
        }
        floorController.Position = new Vector3(0f, roomY, z);
        if (InputManipulation.Instance != null)
        {
            // Each room extends the scrollable lower range by one floor height.
            InputManipulation.Instance.LengthenLowerRange(FloorHeight);
        }
        // An unlocked room is expected to carry a MonsterRoomController, which opens it.
        if (isMonRoomUnlocked)
        {
            MonsterRoomController monsterRoomController = floorController as MonsterRoomController;
            monsterRoomController.OpenRoom(true);
        }
        // FloorList.Add throws if the room key is already present, so callers rebuild rooms only
        // after the list was cleared or the rooms removed.
        FloorList.Add(floorKey, floorController);
        return true;
    }

    /// <summary>
    /// Returns a random eligible avatar object from a floor: jobless, normal residents of a
    /// residential floor, or normal workers of a commercial floor. It returns null when the floor
    /// is missing or nobody qualifies.
    /// </summary>
    public GameObject GetBelongAvatar(int floor)
    {
        GameObject result = null;
        AvatarData avatarData = null;
        int index = 0;
        int memberCount = 0;
        FloorData floorData = GetFloorData(floor);
        if (floorData != null)
        {
            ArrayList candidates = new ArrayList();
            if (floorData.IsResidential())
            {
                ResidentialFloorData residentialFloorData = (ResidentialFloorData)floorData;
                memberCount = residentialFloorData.GetMaxStay();
                for (int i = 0; i < memberCount; i++)
                {
                    avatarData = AvatarManager.GetAvatarData(residentialFloorData.stayList[i]);
                    if (avatarData != null && avatarData.IsJobless() && avatarData.IsNormal)
                    {
                        candidates.Add(residentialFloorData.stayList[i]);
                    }
                }
            }
            else if(floorData.IsCommercial())
            {
                // Commercial floors read as many work slots as the participant count.
                memberCount = floorData.ParticipantNumber;
                index = UnityEngine.Random.Range(0, memberCount);
                CommercialFloorData commercialFloorData = (CommercialFloorData)floorData;
                for (int j = 0; j < memberCount; j++)
                {
                    avatarData = AvatarManager.GetAvatarData(commercialFloorData.WorkList[j]);
                    if (avatarData != null && avatarData.IsNormal)
                    {
                        candidates.Add(commercialFloorData.WorkList[j]);
                    }
                }
            }
            // The pick uses the filtered list, so a floor with three workers of which one is
            // normal always yields that one.
            if (candidates.Count > 0)
            {
                index = UnityEngine.Random.Range(0, candidates.Count);
                result = AvatarManager.GetAvatar((string)candidates[index]);
            }
            candidates.Clear();
        }
        return result;
    }

    /// <summary>
    /// Counts the same avatars GetBelongAvatar would choose from; any floor that is not residential
    /// is read as CommercialFloorData.
    /// </summary>
    public int GetUseEventNum(int floor)
    {
        FloorData floorData = GetFloorData(floor);
        int count = 0;
        int memberCount = 0;
        if (floorData != null)
        {
            if (floorData.IsResidential())
            {
                ResidentialFloorData residentialFloorData = (ResidentialFloorData)floorData;
                memberCount = residentialFloorData.GetMaxStay();
                for (int i = 0; i < memberCount; i++)
                {
                    AvatarData avatarData = AvatarManager.GetAvatarData(residentialFloorData.stayList[i]);
                    if (avatarData != null && avatarData.IsJobless() && avatarData.IsNormal)
                    {
                        count++;
                    }
                }
            }
            else
            {
                CommercialFloorData commercialFloorData = (CommercialFloorData)floorData;
                memberCount = commercialFloorData.ParticipantNumber;
                for (int j = 0; j < memberCount; j++)
                {
                    AvatarData avatarData = AvatarManager.GetAvatarData(commercialFloorData.WorkList[j]);
                    if (avatarData != null && avatarData.IsNormal)
                    {
                        count++;
                    }
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Takes a floor number, not a key, and adds BaseFloor; floors that are not residential report
    /// 0.
    /// </summary>
    public int GetBlankBed(int floorNo)
    {
        int dikey = FloorManager.BaseFloor + floorNo;
        FloorData floorData = GetFloorData(dikey);
        if (floorData != null && floorData.IsResidential())
        {
            ResidentialFloorData residentialFloorData = (ResidentialFloorData)floorData;
            return residentialFloorData.GetBlankBed();
        }
        return 0;
    }

    /// <summary>
    /// Finishes one slot for jewels: a delivering slot is priced by the quick-delivery rule and a
    /// sale by the quick-sale rule, and delivery is checked first. The slot ends only if the player
    /// can pay, and the cost is taken after the slot ends.
    /// </summary>
    public bool QuickItem(int floor, int index)
    {
        FloorController floorController = GetFloorController(floor);
        if (floorController != null)
        {
            int jewel = 0;
            int jewelId = 0;
            if (floorController.IsDelivering(index))
            {
                jewel = floorController.CalcQuickDeliveryJewel();
                jewelId = 50;
            }
            else if (floorController.IsOnSale(index))
            {
                jewel = floorController.CalcQuickSaleJewel(index);
                jewelId = 51;
            }
            ApplicationData appData = ApplicationDataManager.AppData;
            if (appData.IsSubJewel(jewel))
            {
                floorController.EndItem(index);
                appData.AddJewel(-jewel, jewelId, true, true);
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Puts an avatar into the first free slot of a floor's stay or work list and returns that
    /// slot, or -1 if the floor is missing or adding fails.
    /// </summary>
    public static int BelongFloor(int floor, string avatarId, GameObject avatarObject = null)
    {
        int result = -1;
        int order = 0;
        FloorController floorController = GetFloorController(floor);
        FloorData floorData = GetFloorData(floor);
        if (floorData != null)
        {
            if (floorData.IsResidential())
            {
                ResidentialFloorData residentialFloorData = (ResidentialFloorData)floorData;
                order = residentialFloorData.GetEmptyOrder();
                if (residentialFloorData.AddStayList(order, avatarId))
                {
                    result = order;
                }
                // The floor display refreshes even when the add failed.
                if (floorController != null)
                {
                    floorController.SettingResidential(floorData, true);
                }
            }
            else if (floorData.IsCommercial())
            {
                CommercialFloorData commercialFloorData = (CommercialFloorData)floorData;
                order = commercialFloorData.GetEmptyOrder();
                if (commercialFloorData.AddWorkList(order, avatarId))
                {
                    result = order;
                }
                if (floorController != null)
                {
                    floorController.EmployAvatar();
                }
            }
        }
        // The avatar object is parented to the floor only after a successful add.
        if (result >= 0 && avatarObject != null)
        {
            avatarObject.transform.parent = FloorManager.GetFloorTransform(floor);
        }
        return result;
    }

    /// <summary>
    /// Moves an avatar to a commercial floor. It returns 0 on success, -1 for a missing avatar or a
    /// floor that is missing or not commercial, -2 if it already works there, and -3 if its current
    /// job's floor has a delivery running or finished in any of the four slots.
    /// </summary>
    public int EmployAvatar(int targetFloor, string avatarId)
    {
        AvatarData avatarData = AvatarManager.GetAvatarData(avatarId);
        if (avatarData == null)
        {
            return -1;
        }
        if (avatarData.WorkFloor == targetFloor)
        {
            return -2;
        }
        FloorData floorData = FloorManager.GetFloorData(targetFloor);
        if (floorData == null)
        {
            return -1;
        }
        if (!floorData.IsCommercial())
        {
            return -1;
        }
        CommercialFloorData commercialFloorData = null;
        if (avatarData.WorkFloor != Constants.AvatarRelatedConstants.NoJob)
        {
            FloorData workFloorData = FloorManager.GetFloorData(avatarData.WorkFloor);
            if (workFloorData != null && workFloorData.IsCommercial())
            {
                commercialFloorData = (CommercialFloorData)workFloorData;
            }
        }
        if (commercialFloorData != null)
        {
            for (int i = 0; i < 4; i++)
            {
                if (commercialFloorData.IsDelivering(i) || commercialFloorData.IsFinishDelivering(i))
                {
                    return -3;
                }
            }
        }
        // The avatar leaves its old work list before joining the new one, so a floor never lists
        // it twice.
        ChangeJob(avatarData.WorkFloor, avatarId);
        GameObject obj = AvatarManager.GetAvatar(avatarId);
        int order = BelongFloor(targetFloor, avatarId, obj);
        avatarData.Employ(targetFloor, order, floorData.IndustryType);
        AvatarManager.ChangeFloor(avatarId, order, null);
        // Reaching three staff on any floor completes all three staffing tutorial steps together.
        if (!TutorialManager.IsFinish("t_FullStaff3") && floorData.ParticipantNumber == 3)
        {
            TutorialManager.Finish("t_FullStaff3");
            TutorialManager.Finish("t_FullStaff");
            TutorialManager.Finish("t_FullStaff2");
        }
        CrazyTowerDatabaseHelper.Instance.UpdateAvatar(avatarId, avatarData);
        BriterenSoundManager.playSe(seLiveFloor, 1f, 1f, false, 1);
        return 0;
    }

    /// <summary>
    /// Takes an avatar off its job and back to its home floor slot. It returns false for an empty
    /// id, unknown avatar, jobless avatar, or (unless isCompulsion) a workplace with a delivery
    /// running.
    /// </summary>
    public bool DismissalAvatar(string avatarId, bool isCompulsion = false)
    {
        if (string.IsNullOrEmpty(avatarId))
        {
            return false;
        }
        AvatarData avatarData = AvatarManager.GetAvatarData(avatarId);
        if (avatarData == null)
        {
            UnityEngine.Debug.LogWarning("No AvatarData: " + avatarId);
            return false;
        }
        int workFloor = avatarData.WorkFloor;
        if (workFloor == Constants.AvatarRelatedConstants.NoJob)
        {
            return false;
        }
        CommercialFloorData commercialFloorData = null;
        FloorData floorData = GetFloorData(workFloor);
        if (floorData != null && floorData.IsCommercial())
        {
            commercialFloorData = (CommercialFloorData)floorData;
        }
        // Only running deliveries block here; unlike EmployAvatar a finished delivery does not.
        if (!isCompulsion && commercialFloorData != null)
        {
            for (int i = 0; i < 4; i++)
            {
                if (commercialFloorData.IsDelivering(i))
                {
                    return false;
                }
            }
        }
        ChangeJob(workFloor, avatarId);
        int order = 0;
        // The avatar's slot on its home residential floor becomes its order, so it returns to the
        // same bed.
        FloorData homeFloorData = GetFloorData(avatarData.InvolvedFloor);
        if (homeFloorData != null)
        {
            ResidentialFloorData residentialFloorData = (ResidentialFloorData)homeFloorData;
            order = residentialFloorData.GetOrder(avatarId);
        }
        // Industry -1 marks the avatar as having no job industry.
        avatarData.Employ(Constants.AvatarRelatedConstants.NoJob, order, -1);
        Transform floorTransform = FloorManager.GetFloorTransform(avatarData.InvolvedFloor);
        AvatarManager.ChangeFloor(avatarId, order, floorTransform);
        CrazyTowerDatabaseHelper.Instance.UpdateAvatar(avatarId, avatarData);
        return true;
    }

    /// <summary>
    /// Removes an avatar from the tower entirely: job, home stay list, avatar manager and database.
    /// Remaining residents of that home get their orders recomputed and saved.
    /// </summary>
    public bool EvictAvatar(string avatarId)
    {
        AvatarData avatarData = AvatarManager.GetAvatarData(avatarId);
        if (avatarData == null)
        {
            return false;
        }
        int workFloor = avatarData.WorkFloor;
        // A workplace with a delivery running blocks eviction; a jobless avatar skips this check.
        if (workFloor != Constants.AvatarRelatedConstants.NoJob)
        {
            CommercialFloorData commercialFloorData = null;
            FloorData floorData = GetFloorData(workFloor);
            if (floorData != null && floorData.IsCommercial())
            {
                commercialFloorData = (CommercialFloorData)floorData;
            }
            if (commercialFloorData != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (commercialFloorData.IsDelivering(i))
                    {
                        return false;
                    }
                }
            }
        }
        ChangeJob(workFloor, avatarId);
        FloorData homeFloorData = GetFloorData(avatarData.InvolvedFloor);
        ResidentialFloorData residentialFloorData = null;
        if (homeFloorData != null)
        {
            residentialFloorData = (ResidentialFloorData)homeFloorData;
            residentialFloorData.RemoveStayList(avatarId);
        }
        FloorController floorController = GetFloorController(avatarData.InvolvedFloor);
        if (floorController != null)
        {
            floorController.SettingResidential(homeFloorData, false);
        }
        // Removal happens after the stay list update, so the renumbering below sees the home floor
        // without this avatar.
        AvatarManager.RemoveAvatar(avatarId);
        CrazyTowerDatabaseHelper.Instance.DeleteAvatar(avatarId);
        // Each remaining resident's order is read again from the updated list and saved, so the
        // slot numbers stored in the database match the floor.
        string[] stayList = residentialFloorData.stayList;
        foreach (string key in stayList)
        {
            avatarData = AvatarManager.GetAvatarData(key);
            if (avatarData != null)
            {
                avatarData.LocalOrderInFloor = residentialFloorData.GetOrder(key);
                CrazyTowerDatabaseHelper.Instance.UpdateAvatar(key, avatarData);
            }
        }
        return true;
    }

    /// <summary>
    /// Removes the avatar from its commercial work list and refreshes that floor's to-do state; it
    /// returns whether the avatar was actually removed, and false for jobless avatars.
    /// </summary>
    private bool ChangeJob(int workFloor, string avatarId)
    {
        bool result = false;
        if (workFloor != Constants.AvatarRelatedConstants.NoJob)
        {
            FloorData floorData = GetFloorData(workFloor);
            if (floorData != null && floorData.IsCommercial())
            {
                CommercialFloorData commercialFloorData = (CommercialFloorData)floorData;
                result = commercialFloorData.RemoveWorkList(avatarId);
                FloorController floorController = GetFloorController(workFloor);
                if (floorController != null)
                {
                    floorController.UpdateToDo(commercialFloorData, -1, false);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Counts commercial floors with any slot delivering or on sale. minFloor gets the position of
    /// the first such floor in the dictionary's enumeration, counting every entry including the
    /// entrance and rooms; it stays 0 when none is found.
    /// </summary>
    public int CountToDoFloor(ref int minFloor)
    {
        int toDoCount = 0;
        minFloor = 0;
        int floorIndex = 0;
        foreach (FloorData floorData in FloorDataList.Values)
        {
            if (floorData != null && floorData.IsCommercial())
            {
                CommercialFloorData commercialFloorData = (CommercialFloorData)floorData;
                bool hasToDo = false;
                for (int i = 0; i < 4; i++)
                {
                    if (commercialFloorData.IsDelivering(i) || commercialFloorData.IsOnSale(i))
                    {
                        hasToDo = true;
                        // Zero doubles as "not set", so only the first matching floor sets the
                        // value.
                        if (minFloor == 0)
                        {
                            minFloor = floorIndex;
                        }
                        break;
                    }
                }
                if (hasToDo)
                {
                    toDoCount++;
                }
            }
            floorIndex++;
        }
        return toDoCount;
    }

    /// <summary>
    /// Scans upper floors from the bottom and returns the first floor number whose commercial data
    /// is in preparation or has a finished delivery; it returns 0 when none does.
    /// </summary>
    public int GetToDoMinFloor()
    {
        int floorCount = FloorManager.FloorCount;
        for (int i = 0; i < floorCount; i++)
        {
            int key = FloorManager.BaseFloor + i;
            FloorData floorData = FloorDataList[key];
            if (floorData != null && floorData.IsCommercial())
            {
                CommercialFloorData commercialFloorData = (CommercialFloorData)floorData;
                // Preparation holds for the whole floor, so when it is true the first slot check
                // already returns.
                bool isPreparing = commercialFloorData.InPreparation();
                for (int j = 0; j < 4; j++)
                {
                    if (isPreparing || commercialFloorData.IsFinishDelivering(j))
                    {
                        return i;
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Handles an avatar reaching a floor. It becomes a resident when the floor is residential with
    /// room and new avatars are allowed, and otherwise stays a visitor parented to the floor.
    /// Arrivals from a dimension other than the current one are destroyed.
    /// </summary>
    public void LiveFloor(GameObject avatarObject, int targetFloorNo, Vector3 pos, bool isElevator, bool isVip = false, int curDim = 0)
    {
        if (avatarObject == null)
        {
            return;
        }
        avatarObject.transform.parent = null;
        // The default key assumes floor numbers match keys, but a controller showing display floor
        // targetFloorNo + 1 overrides it. After reordering, target 2 may resolve to key 14 instead
        // of 12.
        int floorKey = FloorManager.BaseFloor + targetFloorNo;
        FloorController dispFloorController = GetDispFloorController(targetFloorNo + 1);
        if (dispFloorController != null)
        {
            floorKey = dispFloorController.Floor;
        }
        AvatarController avatarController = avatarObject.GetComponent<AvatarController>();
        if (avatarController == null)
        {
            return;
        }
        FloorData floorData = GetFloorData(floorKey);
        if (floorData == null)
        {
            return;
        }
        // An avatar that set out in another dimension has no place in this tower, so it is
        // destroyed.
        if(curDim != MoveTowerDimension.Instance.CurrentDimension)
        {
            UnityEngine.GameObject.Destroy(avatarObject);
            return;
        }
        bool isVisiting = true;
        if (AvatarManager.IsAddAvatar())
        {
            if (floorData.IsResidential())
            {
                ResidentialFloorData residentialFloorData = (ResidentialFloorData)floorData;
                if (residentialFloorData.IsStay())
                {
                    isVisiting = false;
                }
            }
        }
        // Visitors keep order 15; residents replace it with the slot from BelongFloor.
        int order = 15;
        // VIP arrivals always take the visitor path, even at a residential floor with space.
        if (!isVisiting && !isVip)
        {
            string avatarId = avatarController.AvatarId;
            order = FloorManager.BelongFloor(floorKey, avatarId, avatarObject);
            // An elevator arrival keeps its world position, shifted by 0.125 and 0.03 in local
            // space; other arrivals are placed at their slot position.
            if (isElevator)
            {
                avatarController.transform.position = pos;
                Vector3 localPosition = avatarController.transform.localPosition;
                localPosition.x += 0.125f;
                localPosition.y += 0.03f;
                avatarController.SetPosition(localPosition);
            }
            else
            {
                avatarController.InitPosition(order);
            }
            avatarController.IsVisitor = false;
            avatarController.PlayAnimation("wait", true, 1f, WrapMode.Loop);
            // Both registry Adds throw if the id is already present, so a new resident must not
            // already be in either list.
            AvatarManager.AvatarList.Add(avatarId, avatarController);
            AvatarData avatarData = avatarController.GetAvatarData;
            if (avatarData == null)
            {
                UnityEngine.Debug.LogError("Missing AvatarData: " + avatarId);
                return;
            }
            avatarData.LocalOrderInFloor = order;
            avatarData.InvolvedFloor = floorKey;
            avatarData.DataKey = avatarId;
            AvatarManager.AvatarDataList.Add(avatarId, avatarData);
            CrazyTowerDatabaseHelper.Instance.InsertAvatarInfo(avatarData, avatarData.DressColor);
            if (TutorialManager.IsFinish("t_Slotresident") && !TutorialManager.IsFinish("t_FullStaff") && floorData.ParticipantNumber >= 3)
            {
                TutorialManager.Finish("t_FullStaff");
            }
            BriterenSoundManager.playSe(seLiveFloor, 1f, 1f, false, 1);
        }
        else if (avatarController != null)
        {
            // The visitor path parents the avatar to the floor and applies the same local offset
            // as an elevator arrival.
            FloorController floorController = GetFloorController(floorKey);
            avatarController.Parent = floorController.FloorTransform;
            avatarController.transform.position = pos;
            Vector3 localPosition = avatarController.transform.localPosition;
            localPosition.x += 0.125f;
            localPosition.y += 0.03f;
            avatarController.SetPosition(localPosition);
            if (!isVip)
            {
                avatarController.IsCoinEffect = true;
            }
        }
    }

    public static int CalcTotalDiscountRate(int floor)
    {
        int result = 0;
        FloorController floorController = GetFloorController(floor);
        if (floorController != null)
        {
            result = floorController.UpdateDiscountRate();
        }
        return result;
    }

    /// <summary>
    /// Case-insensitive name lookup among the cached floor sprites; it returns that sprite's
    /// collection, or null for a null name or no match.
    /// </summary>
    public tk2dSpriteCollectionData GetFloorSpriteCollection (string collectionName)
    {
        if (collectionName == null)
        {
            return null;
        }
        tk2dSprite found = null;
        foreach (tk2dSprite sprite in floorSprites)
        {
            if (sprite != null && string.Compare(sprite.name, collectionName, true) == 0)
            {
                found = sprite;
                break;
            }
        }
        if (found == null)
        {
            return null;
        }
        return found.collection;
    }

    public static void QuickBuilding(int floorNo)
    {
        int institutionNo = FloorManager.BaseFloor + floorNo;
        FloorController floorController = GetFloorController(institutionNo);
        if (floorController != null)
        {
            floorController.FinishBuild();
        }
    }

    public static void ShorteningBuild(int floorNo)
    {
        int institutionNo = FloorManager.BaseFloor + floorNo;
        FloorController floorController = GetFloorController(institutionNo);
        if (floorController != null)
        {
            floorController.ShorteningBuild(3);
        }
    }

    /// <summary>
    /// Scans slots 3 down to 0 and ends the first delivering slot found, the one with the highest
    /// index; it returns that slot or -1.
    /// </summary>
    public static int QuickMaxDelivering(int floorNo)
    {
        int institutionNo = FloorManager.BaseFloor + floorNo;
        FloorController floorController = GetFloorController(institutionNo);
        if (floorController != null)
        {
            for (int i = 3; i >= 0; i--)
            {
                if (floorController.IsDelivering(i))
                {
                    floorController.EndDeliverItem(i, false);
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Ends the on-sale slot with the largest Sales value. The scan runs from slot 3 down with a
    /// strict comparison, so ties keep the higher slot. It returns -1 when nothing is on sale or
    /// every sale is 0.
    /// </summary>
    public static int QuickSellItem(int floorNo)
    {
        int maxSales = 0;
        int itemIndex = -1;
        int institutionNo = FloorManager.BaseFloor + floorNo;
        FloorController floorController = GetFloorController(institutionNo);
        if (floorController != null)
        {
            for (int i = 3; i >= 0; i--)
            {
                if (floorController.IsOnSale(i))
                {
                    CommercialFloorData commercialFloorData = (CommercialFloorData)FloorManager.GetFloorData(institutionNo);
                    if (maxSales < commercialFloorData.Sales[i])
                    {
                        maxSales = commercialFloorData.Sales[i];
                        itemIndex = i;
                    }
                }
            }
        }
        if (itemIndex >= 0)
        {
            floorController.EndSellItem(itemIndex);
        }
        return itemIndex;
    }

    public static void QuickSelling(int floorNo)
    {
        int institutionNo = FloorManager.BaseFloor + floorNo;
        FloorController floorController = GetFloorController(institutionNo);
        if (floorController != null)
        {
            floorController.QuickSelling(30f);
        }
    }

    /// <summary>
    /// Returns the floor number of a random residential floor with room for stays (owner rooms
    /// excluded) whose participant count is lowest; it returns 0 when none exists.
    /// </summary>
    public static int SearchLeastStayFloor ()
    {
        int result = 0;
        ArrayList residentialFloors = new ArrayList();
        ArrayList leastFloorNos = new ArrayList();
        ResidentialFloorData residentialFloorData = null;
        // Starting at 5 caps the minimum: if every floor has 5 or more, only floors with exactly 5
        // qualify. Counts of 2, 1 and 1 give a random pick between the two floors with 1.
        int leastParticipants = 5;
        foreach (FloorData floorData in FloorDataList.Values)
        {
            if (floorData != null && floorData.IsResidential())
            {
                residentialFloorData = (ResidentialFloorData)floorData;
                if (residentialFloorData.IsStay() && !residentialFloorData.IsOwnerRoom)
                {
                    residentialFloors.Add(residentialFloorData);
                    if (residentialFloorData.ParticipantNumber < leastParticipants)
                    {
                        leastParticipants = residentialFloorData.ParticipantNumber;
                    }
                }
            }
        }
        if (residentialFloors.Count > 0)
        {
            int count = residentialFloors.Count;
            for (int i = 0; i < count; i++)
            {
                residentialFloorData = (ResidentialFloorData)residentialFloors[i];
                if (residentialFloorData.ParticipantNumber <= leastParticipants)
                {
                    leastFloorNos.Add(residentialFloorData.FloorNo);
                }
            }
            if (leastFloorNos.Count > 0)
            {
                int max = UnityEngine.Random.Range(0, leastFloorNos.Count);
                result = (int)leastFloorNos[max];
            }
        }
        residentialFloors = null;
        leastFloorNos = null;
        return result;
    }

    /// <summary>
    /// Scans floors from the top and returns the number of the floor with the longest remaining
    /// build time over 60 seconds; a tie keeps the higher floor, and the result is 0 when none
    /// qualifies.
    /// </summary>
    public static int SearchLeastBuildingTimeFloor()
    {
        int result = 0;
        DateTime now = DateTime.Now;
        TimeSpan longestRestTime = TimeSpan.Zero;
        int topIndex = FloorManager.FloorCount - 1;
        for (int i = topIndex; i >= 0; i--)
        {
            int key = FloorManager.BaseFloor + i;
            FloorData floorData = GetFloorData(key);
            if (floorData != null && floorData.IsBuilding())
            {
                TimeSpan restTime = floorData.buildEndTime - now;
                if (restTime.TotalSeconds > 60.0 && TimeSpan.Compare(restTime, longestRestTime) > 0)
                {
                    longestRestTime = restTime;
                    result = i;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the floor whose delivering slot has the largest StartTime minus now, scanning from
    /// the top; only positive differences count, and the result is 0 when none does.
    /// </summary>
    public static int SearchMaxDeliveringTimeFloor()
    {
        int result = 0;
        DateTime now = DateTime.Now;
        TimeSpan longestRestTime = TimeSpan.Zero;
        int topIndex = FloorManager.FloorCount - 1;
        for (int i = topIndex; i >= 0; i--)
        {
            int key = FloorManager.BaseFloor + i;
            FloorData floorData = GetFloorData(key);
            if (floorData != null && floorData.IsCommercial())
            {
                CommercialFloorData commercialFloorData = (CommercialFloorData)floorData;
                for (int j = 3; j >= 0; j--)
                {
                    if (commercialFloorData.IsDelivering(j))
                    {
                        TimeSpan restTime = commercialFloorData.StartTime[j] - now;
                        if (TimeSpan.Compare(restTime, longestRestTime) > 0)
                        {
                            longestRestTime = restTime;
                            result = i;
                            // The break stops checking this floor's lower slots once one slot
                            // improved the maximum.
                            break;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the floor holding the single largest Sales value among on-sale slots, or 0 when all
    /// are 0 or none is on sale.
    /// </summary>
    public static int SearchMaxStockFloor()
    {
        int result = 0;
        int topIndex = FloorManager.FloorCount - 1;
        int maxSales = 0;
        for (int i = topIndex; i >= 0; i--)
        {
            int key = FloorManager.BaseFloor + i;
            FloorData floorData = GetFloorData(key);
            if (floorData != null && floorData.IsCommercial())
            {
                CommercialFloorData commercialFloorData = (CommercialFloorData)floorData;
                for (int j = 3; j >= 0; j--)
                {
                    if (commercialFloorData.IsOnSale(j) && maxSales < commercialFloorData.Sales[j])
                    {
                        maxSales = commercialFloorData.Sales[j];
                        result = i;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Sums Sales of on-sale slots per floor and returns the floor with the largest total, skipping
    /// floors marked IsSellQuick; a tie keeps the higher floor.
    /// </summary>
    public static int SearchMaxTotalStockFloor()
    {
        int result = 0;
        int topIndex = FloorManager.FloorCount - 1;
        int maxTotal = 0;
        for (int i = topIndex; i >= 0; i--)
        {
            int key = FloorManager.BaseFloor + i;
            FloorData floorData = GetFloorData(key);
            if (floorData != null && floorData.IsCommercial())
            {
                CommercialFloorData commercialFloorData = (CommercialFloorData)floorData;
                if (!commercialFloorData.IsSellQuick)
                {
                    int total = 0;
                    for (int j = 3; j >= 0; j--)
                    {
                        if (commercialFloorData.IsOnSale(j))
                        {
                            total += commercialFloorData.Sales[j];
                        }
                    }
                    if (maxTotal < total)
                    {
                        maxTotal = total;
                        result = i;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns every commercial floor's data; with isSuspend it first sets StartTime of each
    /// on-sale slot to now. The list holds the same objects as FloorDataList, so that change is
    /// seen everywhere.
    /// </summary>
    public static List<CommercialFloorData> CollectSavableFloorList(bool isSuspend = false)
    {
        List<CommercialFloorData> list = new List<CommercialFloorData>();
        foreach (FloorData floorData in FloorDataList.Values)
        {
            if (floorData != null && floorData.IsCommercial())
            {
                CommercialFloorData commercialFloorData = (CommercialFloorData)floorData;
                if (isSuspend)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (commercialFloorData.IsOnSale(i))
                        {
                            commercialFloorData.StartTime[i] = DateTime.Now;
                        }
                    }
                }
                list.Add(commercialFloorData);
            }
        }
        return list;
    }

    /// <summary>
    /// Hands back the first building floor through the ref parameter; when none exists the
    /// parameter keeps its incoming value.
    /// </summary>
    public static bool IsBuildingFloor(ref FloorData floorData)
    {
        foreach (FloorData candidate in FloorDataList.Values)
        {
            if (candidate != null && candidate.IsBuilding())
            {
                floorData = candidate;
                return true;
            }
        }
        return false;
    }

    public static bool IsCommercialFloor ()
    {
        foreach (FloorData floorData in FloorDataList.Values)
        {
            if (floorData != null && floorData.IsCommercial())
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsFinishDeliveringFloor ()
    {
        foreach (FloorData floorData in FloorDataList.Values)
        {
            if (floorData != null && floorData.IsCommercial())
            {
                CommercialFloorData commercialFloorData = (CommercialFloorData)floorData;
                for (int i = 0; i < 4; i++)
                {
                    if (commercialFloorData.IsFinishDelivering(i))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Marks the crazy menu as open on the first floor that matches the mission and menu index and
    /// is not open yet.
    /// </summary>
    public static void FloorUpdateFromBattle(int missionId, int cmIndex)
    {
        foreach (FloorController floorController in FloorList.Values)
        {
            if (floorController != null && !floorController.IsOpenCrazyMenu && floorController.MissionId == missionId && floorController.CrazyMenuIndex == cmIndex)
            {
                floorController.IsOpenCrazyMenu = true;
                break;
            }
        }
    }

    public static void CheckTutorial()
    {
        foreach (FloorController floorController in FloorList.Values)
        {
            if (floorController != null)
            {
                floorController.CheckTutorial();
            }
        }
    }

    public void PlayDeliverSE()
    {
        if (seSell != null)
        {
            BriterenSoundManager.playSe(seDeliver, 1f, 1f, false, 1);
        }
    }

    public void PlaySellSE()
    {
        if (seSell != null)
        {
            BriterenSoundManager.playSe(seSell, 1f, 1f, false, 1);
        }
    }

    public void PlayBuildFloorSE()
    {
        BriterenSoundManager.playSe(seCompBuild, 1f, 1f, false, 1);
    }

    public void PlayEmptyFloorSE()
    {
        BriterenSoundManager.playSe(seCompBuild, 1f, 1f, false, 1);
    }

    public void PlayOpenFloorSE()
    {
        BriterenSoundManager.playSe(seOpenFloor, 1f, 1f, false, 1);
    }

    /// <summary>
    /// Chooses the sound by industry number 0 to 4; a missing clip plays nothing and other numbers
    /// log a warning.
    /// </summary>
    public void PlayFloorSE(int floorType)
    {
        switch (floorType)
        {
            case 0:
                if (seResidential != null)
                {
                    BriterenSoundManager.playSe(seResidential, 1f, 1f, false, 1);
                }
                break;
            case 1:
                if (seFood != null)
                {
                    BriterenSoundManager.playSe(seFood, 1f, 1f, false, 1);
                }
                break;
            case 2:
                if (seEntertainment != null)
                {
                    BriterenSoundManager.playSe(seEntertainment, 1f, 1f, false, 1);
                }
                break;
            case 3:
                if (seService != null)
                {
                    BriterenSoundManager.playSe(seService, 1f, 1f, false, 1);
                }
                break;
            case 4:
                if (seReatil != null)
                {
                    BriterenSoundManager.playSe(seReatil, 1f, 1f, false, 1);
                }
                break;
            default:
                UnityEngine.Debug.LogWarning("Missing IndustryType: " + floorType);
                break;
        }
    }

    public void PlayDeleteFlooSE()
    {
        BriterenSoundManager.playSe(seCompBuild, 1f, 1f, false, 1);
    }

    /// <summary>
    /// Returns the FloorList key of the floor whose crazy menu id matches, or -1 for an empty id or
    /// no match.
    /// </summary>
    public static int SearchCrazyMenu (string cmId)
    {
        if (cmId == string.Empty)
        {
            return -1;
        }
        int index = 0;
        foreach (int key in FloorList.Keys)
        {
            FloorController floorController = FloorList[key];
            if (floorController != null && floorController.CrazyMenuId != string.Empty && cmId == floorController.CrazyMenuId)
            {
                return key;
            }
            index++;
        }
        return -1;
    }

    /// <summary>
    /// Gives every controller the tower rank for the current floor count and stores visitor
    /// frequency and the next rank floor.
    /// </summary>
    public void UpdateRank()
    {
        GenerateFloorData data = GenerateFloorLibrary.GetData(FloorManager.FloorCount);
        int rank = FloorManager.BaseFloor;
        if (data != null)
        {
            int towerRank = data.rank;
            // Once any dimension beyond the first is reached, the rank from the table is replaced
            // by the value of BaseFloor.
            if (MoveTowerDimension.Instance.MaxDimension > 0)
            {
                towerRank = rank;
            }
            foreach (FloorController floorController in FloorList.Values)
            {
                if (floorController != null)
                {
                    floorController.UpdateRank(towerRank);
                }
            }
            visitorFrequency = data.visitorFrequency;
        }
        else if (MoveTowerDimension.Instance.CurrentDimension == Constants.TowerDimension.MaxDimension - 1)
        {
            // Past the end of the table in the next-to-last dimension, floors still get a rank and
            // the visitor frequency is fixed at 5.
            using (Dictionary<int,FloorController>.ValueCollection.Enumerator enumerator = FloorList.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    FloorController floorController = enumerator.Current;
                    if (floorController != null)
                    {
                        floorController.UpdateRank(rank);
                    }
                }
            }
            visitorFrequency = 5f;
        }
        // Read every time, even when neither branch above applied.
        nextRankFloor = GenerateFloorLibrary.GetNextTowerRankFloor(FloorManager.FloorCount);
    }

    /// <summary>
    /// Builds a read-only copy of a friend's tower from FloorDataList with no dimension cloud
    /// offsets, a friend roof with the given arm level, and the friend's open rooms.
    /// </summary>
    public void BuildFriendFloor(int armLevel)
    {
        BuildEntrance(true);
        int floor = FloorManager.FloorCount;
        for (int index = 1; index < floor; index++)
        {
            int key = FloorManager.BaseFloor + index;
            if (FloorDataList.ContainsKey(key))
            {
                FloorData floorData = FloorDataList[key];
                if (floorData != null)
                {
                    GameObject floorObject = UnityEngine.Object.Instantiate(Resources.Load(PrefabPath)) as GameObject;
                    FloorController floorController = floorObject.GetComponent<FloorController>();
                    floorController.transform.parent = base.transform;
                    floorController.SetupFriendFloor(key, FloorDataList[key], ShopLibrary.GetData(floorData.FloorId));
                    int no = key - FloorManager.BaseFloor;
                    // Friend floors sit at their plain positions, without the cloud-height lift
                    // used in the player's own tower.
                    float floorY = CalcFloorPosition(no);
                    floorController.Position = new Vector3(0f, floorY, 0f);
                    FloorList.Add(key, floorController);
                }
            }
        }
        BuildFriendRoof(floor, armLevel);
        float y = 0f;
        y = 0f;
        // The underground is reset to 0 before the rooms are built, and each room then moves it
        // again.
        underGround.SetPosition(new Vector3(0f, y, 0f));
        List<int> monRoomIds = CrazyTowerDatabaseHelper.Instance.SelectOpenMonsterRoom(true);
        for (int idx = 0; idx < 3; idx++)
        {
            bool isMonRoomUnlocked = false;
            if (monRoomIds.Contains(idx + 1))
            {
                isMonRoomUnlocked = true;
            }
            BuildUnderFloorGameObject(idx + 1, string.Empty, true, isMonRoomUnlocked);
        }
        // Runs after the rooms are added, so the entrance, upper floors and rooms all switch to
        // friend-tower mode.
        foreach (FloorController floorController in FloorList.Values)
        {
            if (floorController != null)
            {
                floorController.SetupFriendTower();
            }
        }
    }

    /// <summary>
    /// Swaps display floor floor with a display floor above it. Offset 0 or more targets floor + 1
    /// + offset, and a negative offset targets floor + offset, so floor 3 with offset 0 swaps with
    /// 4. It fails when the target is above FloorCount.
    /// </summary>
    public static bool MoveFloorUp(int floor, int offset)
    {
        int targetFloor = floor;
        if (offset >= 0)
        {
            targetFloor = floor + 1 + offset;
        }
        else
        {
            targetFloor = floor + offset;
        }
        if (targetFloor > FloorManager.FloorCount)
        {
            return false;
        }
        FloorController dispFloorController = GetDispFloorController(floor);
        FloorController targetFloorController = GetDispFloorController(targetFloor);
        if (dispFloorController != null && targetFloorController != null)
        {
            // The moved floor goes up one and the target comes down one; when either display floor
            // is missing nothing moves, but the call still returns true.
            dispFloorController.MoveFloor(1);
            targetFloorController.MoveFloor(-1);
        }
        return true;
    }

    /// <summary>
    /// Mirror of MoveFloorUp: offset 0 or less targets floor - 1 + offset, so floor 4 with offset 0
    /// swaps with 3. Targets at display 1 or lower are rejected.
    /// </summary>
    public static bool MoveFloorDown(int floor, int offset)
    {
        int targetFloor = floor;
        if (offset <= 0)
        {
            targetFloor = floor - 1 + offset;
        }
        else
        {
            targetFloor = floor + offset;
        }
        if (targetFloor <= 1)
        {
            return false;
        }
        FloorController dispFloorController = GetDispFloorController(floor);
        FloorController targetFloorController = GetDispFloorController(targetFloor);
        if (dispFloorController != null && targetFloorController != null)
        {
            dispFloorController.MoveFloor(-1);
            targetFloorController.MoveFloor(1);
        }
        return true;
    }

    /// <summary>
    /// Drops every floor entry from the to-do list and keeps only the -1, -2 and -3 markers,
    /// re-added in that order.
    /// </summary>
    public void ClearTODOList()
    {
        List<int> list = new List<int>();
        if (mToDoList.Contains(-1))
        {
            list.Add(-1);
        }
        if (mToDoList.Contains(-2))
        {
            list.Add(-2);
        }
        if (mToDoList.Contains(-3))
        {
            list.Add(-3);
        }
        mToDoList.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            mToDoList.Add(list[i]);
        }
    }

    /// <summary>
    /// Moves display floor floor by offset and shifts the floors in between one step the other way,
    /// then renumbers the to-do entries, sorts them, and saves the move. To-do entries use display
    /// number - 1.
    /// </summary>
    public void MoveFloorDecide(int floor, int offset)
    {
        ApplicationDataManager.AppData.AddJewel(-1, 81, true, true);
        FloorController movedController = null;
        FloorController shiftedController = null;
        int distance = Mathf.Abs(offset);
        if (offset == 0)
        {
            return;
        }
        // Moving down: floors displayed at floor - 1 to floor - distance each move up one. The
        // moved floor drops by distance.
        if (offset < 0)
        {
            movedController = GetDispFloorController(floor);
            for (int i = 1; i <= distance; i++)
            {
                int shiftedFloor = floor - i;
                shiftedController = GetDispFloorController(shiftedFloor);
                if (shiftedController != null)
                {
                    shiftedController.MoveFloorDecide(shiftedController.DispFloor + 1);
                }
            }
            movedController.MoveFloorDecide(movedController.DispFloor - distance);
            int toDoIndex = -1;
            // The index of the moved floor's entry is taken before the loop changes any values, so
            // it still points at that entry.
            if (mToDoList.Contains(floor - 1))
            {
                toDoIndex = mToDoList.IndexOf(floor - 1);
            }
            // With floor 5 and offset -2, entries 2 and 3 become 3 and 4, and the moved floor's
            // entry 4 becomes 2.
            for (int j = 0; j < mToDoList.Count; j++)
            {
                if ((int)mToDoList[j] < floor - 1 && (int)mToDoList[j] >= floor - 1 - distance)
                {
                    mToDoList[j] = int.Parse(mToDoList[j].ToString()) + 1;
                }
            }
            if (toDoIndex != -1)
            {
                mToDoList[toDoIndex] = floor - 1 - distance;
            }
        }
        else
        {
            // Moving up: floors displayed at floor + 1 to floor + distance each move down one. The
            // moved floor rises by distance.
            movedController = GetDispFloorController(floor);
            for (int k = 1; k <= distance; k++)
            {
                int shiftedFloor = floor + k;
                shiftedController = GetDispFloorController(shiftedFloor);
                if (shiftedController != null)
                {
                    shiftedController.MoveFloorDecide(shiftedController.DispFloor - 1);
                }
            }
            movedController.MoveFloorDecide(movedController.DispFloor + distance);
            int toDoIndex = -1;
            if (mToDoList.Contains(floor - 1))
            {
                toDoIndex = mToDoList.IndexOf(floor - 1);
            }
            // With floor 3 and offset 2, entries 3 and 4 become 2 and 3, and the moved floor's
            // entry 2 becomes 4.
            for (int l = 0; l < mToDoList.Count; l++)
            {
                if ((int)mToDoList[l] >= floor && (int)mToDoList[l] < floor + distance)
                {
                    mToDoList[l] = int.Parse(mToDoList[l].ToString()) - 1;
                }
            }
            if (toDoIndex != -1)
            {
                mToDoList[toDoIndex] = floor + distance - 1;
            }
        }
        // Sorting restores ascending order after the renumbering, which can break it.
        mToDoList.Sort();
        CrazyTowerDatabaseHelper.Instance.UpdateFloorMoveInfo(floor, offset);
    }

    /// <summary>
    /// Leaves buttons enabled only on the floor whose key equals floorId and disables every other
    /// floor, the under spacer and the underground; EndFeedingMode enables them all again.
    /// </summary>
    public void StartFeedingMode(int floorId)
    {
        foreach (FloorController floorController in FloorList.Values)
        {
            if (floorController != null)
            {
                if (floorController.Floor == floorId)
                {
                    floorController.EnableButton();
                }
                else
                {
                    floorController.DisableButton();
                }
            }
        }
        if (underSpacer != null)
        {
            underSpacer.DisableButton();
        }
        if (underGround != null)
        {
            underGround.DisableButton();
        }
    }

    public void EndFeedingMode()
    {
        foreach (FloorController floorController in FloorList.Values)
        {
            if (floorController != null)
            {
                floorController.EnableButton();
            }
        }
        if (underSpacer != null)
        {
            underSpacer.EnableButton();
        }
        if (underGround != null)
        {
            underGround.EnableButton();
        }
    }

    /// <summary>
    /// Returns a random commercial floor with any slot delivering or on sale, limited to one
    /// industry unless industryType is -1; it returns null when none qualifies.
    /// </summary>
    public static FloorController RandomActiveFloor (int industryType = -1)
    {
        ArrayList activeFloors = new ArrayList();
        foreach (FloorController floorController in FloorList.Values)
        {
            if (floorController != null && floorController.CheckFloorType(2))
            {
                if (industryType != -1 && !floorController.CheckIndustryType(industryType))
                {
                    continue;
                }
                for (int i = 0; i < 4; i++)
                {
                    if (floorController.IsDelivering(i) || floorController.IsOnSale(i))
                    {
                        activeFloors.Add(floorController);
                        break;
                    }
                }
            }
        }
        if (activeFloors.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, activeFloors.Count);
            return (FloorController)activeFloors[index];
        }
        return null;
    }

    /// <summary>
    /// type must be below eMax, because both lookup arrays have two slots. The prefab is loaded on
    /// first use and cached, and each call creates a new instance under trans that removes itself
    /// when done.
    /// </summary>
    public void GeneratingEffect(EFloorEffect type, Transform trans)
    {
        int effectIndex = (int)type;
        if (mFloorEffectObject[effectIndex] == null)
        {
            string path = "FloorsRes/" + mFloorEffectName[effectIndex];
            mFloorEffectObject[effectIndex] = Resources.Load(path);
        }
        GameObject effectObject = UnityEngine.Object.Instantiate(mFloorEffectObject[effectIndex]) as GameObject;
        if (effectObject != null)
        {
            effectObject.transform.parent = trans;
            base.StartCoroutine(DestroyEffect(effectObject));
        }
    }

    /// <summary>
    /// Waits while the effect's Animation is playing, then destroys the object; an object without
    /// an Animation is destroyed at once.
    /// </summary>
    private IEnumerator DestroyEffect(GameObject obj)
    {
        if (obj != null)
        {
            Animation anim = obj.GetComponent<Animation>();
            if (anim != null)
            {
                while (anim.isPlaying)
                {
                    yield return null;
                }
            }
            UnityEngine.Object.DestroyImmediate(obj);
        }
        yield return null;
    }

}
