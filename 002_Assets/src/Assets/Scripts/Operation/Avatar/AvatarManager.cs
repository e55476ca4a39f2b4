/*
 * Keeps the tower's avatars in two static dictionaries that share keys: AvatarDataList holds each
 * resident's data and AvatarList holds the live AvatarController built for it. Awake loads one
 * avatar prefab from an asset bundle into assetObject and, once loading ends, pre-fills an object
 * pool with copies of it. CreateAvatarObject returns null while assetObject is null, so the
 * coroutine paths poll IsLoading before they spawn anything. New residents get a random name and
 * random parts, are bound to a floor and written to the database. RestoreAvatar and
 * RestoreAvatarCoroutine rebuild controllers for data already in AvatarDataList, while visitors,
 * VIPs and first-launch avatars are spawned from the same prefab but entered in neither
 * dictionary.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Scene component whose Awake starts the prefab load; almost all state is static, so it outlives
/// the instance and is shared by every caller.
/// </summary>
public class AvatarManager : MonoBehaviour {
	/// <summary>
	/// Prefab template that every avatar is cloned or pooled from; it stays null until LoadAvatar
	/// succeeds and is reset to null in OnDestroy.
	/// </summary>
	public static GameObject assetObject = null;
    /// <summary>
    /// True from the start of LoadAvatar until it ends, whether or not the load succeeded; the
    /// spawning coroutines poll it every 0.1 seconds.
    /// </summary>
    public static bool IsLoading { get; set; }
    /// <summary>
    /// Set only by the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    private static AvatarManager self = null;
    // Avatar
    public static Dictionary< string, AvatarData > AvatarDataList = new Dictionary< string, AvatarData >();
    /// <summary>
    /// Live controllers keyed like AvatarDataList; a key can be in AvatarDataList without being
    /// here, for example after ClearAvatarList and before a restore.
    /// </summary>
    public static Dictionary<string, AvatarController> AvatarList = new Dictionary<string, AvatarController>();
	/// <summary>
	/// Upper limit on AvatarDataList entries, checked by IsAddAvatar before any new resident is
	/// spawned.
	/// </summary>
	public const int MAX_AVATAR = 1000;
    /// <summary>
    /// Number of copies pre-pooled in AwakePrePooled; CalcHouseRent also uses it as the floor
    /// offset.
    /// </summary>
    private const int POOL_INIT_AVATAR = 10;
    /// <summary>
    /// Sound played once a resident has been added.
    /// </summary>
    public AudioClip seAddFloor;

    public static AvatarManager Instance
    {
        get { return self; }
    }

    // -----------------------------------------------
    // Avatarデータ 追加/削除/取得
    // -----------------------------------------------
    public static void ClearDataList()
    {
        // Drops only the data; controllers in AvatarList and their game objects are left
        // untouched.
        AvatarDataList.Clear();
    }
    public static AvatarData GetAvatarData(string key)
    {
        // Missing keys give null instead of throwing; a null key still throws from
        // Dictionary.ContainsKey.
        if (!AvatarDataList.ContainsKey(key))
        {
            return null;
        }
        return AvatarDataList[key];
    }
    public static int AvatarCount
    {
        get { return AvatarDataList.Count; }
    }

    public static bool IsAddAvatar()
    {
        // With MAX_AVATAR at 1000, this is true for counts 0 through 999, so the 1000th entry can
        // still be added and the 1001st cannot.
        return AvatarDataList.Count < MAX_AVATAR;
    }

    // -----------------------------------------------
    // Avatarオブジェクト　追加/削除/取得
    // -----------------------------------------------
    public static void ClearAvatarList() {
        // Only forgets the controllers; their game objects are not destroyed or returned to the
        // pool.
        AvatarList.Clear();
    }
    public static AvatarController GetAvatarController(string key) {
        if (!AvatarList.ContainsKey(key)) {
            return null;
        }
        return AvatarList[key];
    }

    public static GameObject GetAvatar(string key) {
        if (!AvatarList.ContainsKey(key)) {
            return null;
        }
        // Gives the controller's AvatarGameObject, the same object RemoveAvatar hands back to the
        // pool.
        return AvatarList[key].AvatarGameObject;
    }

	void Awake()
	{
        //Instanceを生成
        if (self == null)
        {
            // Starting LoadAvatar first matters: StartCoroutine runs it up to its first yield at
            // once, so IsLoading is already true when AwakePrePooled begins and that coroutine
            // waits instead of finding a null assetObject.
            self = this;
        }

		// AssetBundle からロードする
		StartCoroutine("LoadAvatar");

        // プール有効化
        ObjectPoolManager.EnablePoolManager();

        // プールされる次第を呼び出し
        StartCoroutine("AwakePrePooled");
	}

    /// <summary>
    /// Waits for LoadAvatar to finish, then fills the pool with POOL_INIT_AVATAR copies; if the
    /// load failed, nothing is pooled.
    /// </summary>
    private IEnumerator AwakePrePooled()
    {
        while (IsLoading)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (assetObject != null)
        {
            ObjectPoolManager.PrePooled(assetObject, POOL_INIT_AVATAR);
        }
    }
	
	// シーン移動時に対象ゲームオブジェクトを削除
	void OnDestroy()
	{
		// Same bundle path that LoadAvatar uses.
		string path = "P_Avatar:Avatar";

		if(BriterenPatchManager.Instance != null)
		{
			BriterenPatchManager.Instance.ReleaseAssetBundleObject( null, path );
			BriterenPatchManager.Instance.ReleaseAssetBundleObject( null, path );
		}
        // Clearing the template makes CreateAvatarObject return null after this component is gone.
        assetObject = null;
	}

	/// <summary>
	/// Requests the prefab and checks once per frame until the bundle manager reports it done; only
	/// a Success result stores the object.
	/// </summary>
	IEnumerator LoadAvatar()
	{
		assetObject = null;

        IsLoading = true;
        string path = "P_Avatar:Avatar";

        // Once this request is made, IsDoneAssetBundleObject is polled with the same path string.
        BriterenPatchManager.Instance.LoadAssetBundleObject( null, path, false, true );
        while (!BriterenPatchManager.Instance.IsDoneAssetBundleObject(path))
        {
            yield return new WaitForEndOfFrame();
        }

        BriterenPatchManager.ResultCode res = BriterenPatchManager.Instance.CheckAssetBundleObject( path );
        if( res == BriterenPatchManager.ResultCode.Success )
        {
            assetObject = BriterenPatchManager.Instance.GetAssetBundleObject( null, path ) as GameObject;
            if( assetObject != null )
            {
                // The template is kept inactive.
                assetObject.active = false;
            }
        }
        // Cleared on failure as well, so waiters wake up and then find assetObject null.
        IsLoading = false;
	}

    /// <summary>
    /// アバターオブジェクト生成
    /// </summary>
    /// <param name="isPool">プールから生成する時はtrue</param>
    /// <returns></returns>
    public static GameObject CreateAvatarObject(bool isPool = true)
    {
        // Every spawning path depends on this null check; CreateAvatar and CreateVIP use the
        // result without testing it, so they need a finished load.
        if (assetObject == null)
        {
            return null;
        }

        GameObject newobj = null;
        if (isPool)
        {
            // The default path takes a copy from the pool filled in AwakePrePooled; CreateVisitor
            // passes false and gets a fresh Instantiate copy instead.
            newobj = ObjectPoolManager.CreatePooled(assetObject);
        }
        else
        {
            newobj = Instantiate(assetObject) as GameObject;
        }
        return newobj;
    }

    /// <summary>
    /// Until the business tutorial is finished, gives the new resident fixed stats for the first
    /// unfinished staff step, in the order t_Staff1, t_Staff2, t_Staff3. Food and Entertainment
    /// drop 9, 8, 7 as the steps advance, and Service and Retail are set to 0. When isFinish is
    /// true, that step is also marked finished, so three successive residents walk through all
    /// three steps.
    /// </summary>
    static void TutorialAvatar(AvatarData avatarData, bool isFinish)
    {
        if (TutorialManager.IsFinishBusinessTutorial())
        {
            return;
        }
        string stepID = string.Empty;
        if (!TutorialManager.IsFinish("t_Staff1"))
        {
            avatarData.Food = 9;
            avatarData.Entertainment = 9;
            avatarData.Service = 0;
            avatarData.Retail = 0;
            avatarData.FavoriteIndustry = 1;
            stepID = "t_Staff1";
        }
        else if (!TutorialManager.IsFinish("t_Staff2"))
        {
            avatarData.Food = 8;
            avatarData.Entertainment = 8;
            avatarData.Service = 0;
            avatarData.Retail = 0;
            avatarData.FavoriteIndustry = 1;
            stepID = "t_Staff2";
        }
        else if (!TutorialManager.IsFinish("t_Staff3"))
        {
            avatarData.Food = 7;
            avatarData.Entertainment = 7;
            avatarData.Service = 0;
            avatarData.Retail = 0;
            avatarData.FavoriteIndustry = 1;
            stepID = "t_Staff3";
        }

        if (isFinish)
        {
            TutorialManager.Finish(stepID);
        }
    }

    /// <summary>
    /// Returns false without spawning when the avatar cap is reached or the target floor is
    /// residential but IsStay is false. A residential floor that accepts stays gets a resident, and
    /// any other floor, including a missing one, gets a visitor. A true result only means the spawn
    /// coroutine has started; the avatar appears once loading ends.
    /// </summary>
    public bool AddAvatar(int targetFloor, bool isSNS = false, bool isTutorial = false, string snsId = "", AvatarData coworkAvatarData = null)
    {
        bool isVisitor = true;
        FloorData fd = FloorManager.GetFloorData(targetFloor);

        if (IsAddAvatar())
        {
            if (fd != null && fd.IsResidential())
            {
                ResidentialFloorData rfd = (ResidentialFloorData)fd;
                if (rfd.IsStay())
                {
                    isVisitor = false;
                }
                else
                {
                    return false;
                }
            }
        }
        else
        {
            return false;
        }

        StartCoroutine(AddAvatarCreateObject(isVisitor, fd, targetFloor, isSNS, isTutorial, snsId, coworkAvatarData)) ;
        return true;
    }

    /// <summary>
    /// Does the actual spawning for AddAvatar after waiting out IsLoading. Residents are created,
    /// registered in both dictionaries, bound to targetFloor and saved. Visitors are spawned and
    /// configured but not stored.
    /// </summary>
    private IEnumerator AddAvatarCreateObject(
        bool isVisitor
        ,FloorData fd
        , int targetFloor
        , bool isSNS = false
        , bool isTutorial = false
        , string snsId = ""
        , AvatarData coworkAvatarData = null
        )
    {
        while (IsLoading)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (assetObject == null)
        {
            yield break;
        }

        if (isVisitor == false)
        {
            // 住人
            string avatarKey = null;

            // assetObject was checked just above, so this returns an object unless the pool itself
            // fails.
            GameObject newAvatar = CreateAvatarObject();
            AvatarController avatarCtrl = newAvatar.GetComponent<AvatarController>();
            if (avatarCtrl == null) yield break;

            AvatarData avatarData = null;
            if (coworkAvatarData != null)
            {
                avatarData = coworkAvatarData;
                // Reused coworker data is keyed by last name ID followed by first name ID, the
                // same form GenerateAvatarName produces.
                avatarKey = avatarData.LastNameId + avatarData.FirstNameId;
                avatarCtrl.BuildAvatar(avatarData, false, false);
            }
            else
            {
                // ランダムで住人のデータを生成
                if (isSNS)
                {
                    avatarData = SNSController.GenerateSNSAvatar(avatarCtrl, snsId);
                    avatarKey = snsId;
                }
                else
                {
                    // Random data; GenerateAvatarName also fills avatarKey and repeats its draw
                    // until the key is not already in AvatarDataList.
                    avatarData = GenerateAvatar(avatarCtrl, ref newAvatar, ref avatarKey);
                }
                if (avatarData == null)
                    yield break;

                // Applied only to freshly made data, so reused coworker data keeps its own stats.
                TutorialAvatar(avatarData, true);
            }

            // 所属フロアに存在する事で階層間の行き来を無くす
            int localOrder = FloorManager.BelongFloor(targetFloor, avatarKey, newAvatar);
            // The slot index from BelongFloor is stored and also used below by InitPosition, so
            // the saved order and the drawn position agree.
            avatarData.LocalOrderInFloor = localOrder;
            avatarData.InvolvedFloor = targetFloor;
            avatarData.DrawingFloor = targetFloor;
            avatarData.DataKey = avatarKey;
            // Dictionary.Add throws on a duplicate key, so an SNS ID or coworker key already
            // present stops the coroutine here, before the controller is registered.
            AvatarDataList.Add(avatarKey, avatarData);

            avatarCtrl.Setup(avatarKey, avatarData, false);
            avatarCtrl.PlayAnimation("wait", true);
            avatarCtrl.InitPosition(localOrder);
            // Registered only after Setup and InitPosition, so lookups through AvatarList always
            // see a positioned controller.
            AvatarList.Add(avatarKey, avatarCtrl);

            // Show my SNS
            if (isSNS)
            {
                avatarCtrl.ShowSNS(avatarData.FacebookId, avatarData.TwitterId);
            }

            // DBにデータを入れる
            CrazyTowerDatabaseHelper.Instance.InsertAvatarInfo(avatarData, avatarData.DressColor);

            // スタッフチュートリアル
            if (TutorialManager.IsFinish("t_Slotresident")
                &&
                !TutorialManager.IsFinish("t_FullStaff"))
            {
                // Reads the floor's ParticipantNumber after the new resident was bound to it.
                if (fd.ParticipantNumber >= 3)
                {
                    TutorialManager.Finish("t_FullStaff");
                }
            }
            // 住人追加音
            BriterenSoundManager.playSe(seAddFloor, 1f, 1f, false, 1);
        }
        else
        {
            // お客さん
            GameObject newobj = CreateAvatarObject();
            if (newobj != null)
            {
                AvatarController avatarCtrl = newobj.GetComponent<AvatarController>();
                if (avatarCtrl != null)
                {
                    avatarCtrl.SetVisitor(string.Empty, false);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the controller for data that is already in AvatarDataList, building its look
    /// through BuildAvatarCoroutine. RestoreAvatarCoroutine waits on it, so avatars are rebuilt one
    /// at a time.
    /// </summary>
    private IEnumerator AddAvatarCoroutine(string key, AvatarData avatarData, bool updateTensionFlag = false )
    {
        while (IsLoading)
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameObject newAvatar = CreateAvatarObject();
        if (newAvatar != null)
        {
            // Sets the new object's local position to z = 10 for the frame skipped below.
            newAvatar.transform.localPosition = new Vector3(0, 0, 10f);
        }
        yield return null;
        if (newAvatar == null)
        {
            yield break;
        }

        AvatarController avatarCtrl = newAvatar.GetComponent<AvatarController>();

        // Jobless avatars are drawn on their home floor; employed ones on WorkFloor. For example,
        // InvolvedFloor 3 and WorkFloor 7 gives DrawingFloor 7 under floor 7's transform.
        int workFloor = avatarData.InvolvedFloor;
        if (!avatarData.IsJobless())
        {
            FloorData fdata = FloorManager.GetFloorData(avatarData.WorkFloor);
            if (fdata != null)
            {
                // The work industry is refreshed from the floor, so a saved value is overwritten
                // when the floor exists.
                avatarData.WorkIndustry = fdata.IndustryType;
            }
            workFloor = avatarData.WorkFloor;
        }

        avatarData.DrawingFloor = workFloor;
        newAvatar.transform.parent = FloorManager.GetFloorTransform(workFloor);

        avatarCtrl.Setup(key, avatarData, false);

        yield return StartCoroutine(avatarCtrl.BuildAvatarCoroutine(avatarData));

        // ネーム表示
        if (avatarData.IsNormal)
        {
            // Display names are rebuilt only for avatars without a Facebook or Twitter ID; SNS
            // avatars show their SNS names instead.
            if (string.IsNullOrEmpty(avatarData.FacebookId) &&
                string.IsNullOrEmpty(avatarData.TwitterId))
            {
                if (!string.IsNullOrEmpty(avatarData.LastNameId) && 
                    !string.IsNullOrEmpty(avatarData.FirstNameId) )
                {
                    AvatarName aName = AvatarLibrary.GetAvatarName(avatarData.LastNameId);
                    if (aName != null)
                    {
                        // The culture of the last name decides the Japanese order: "JP" puts the
                        // last name first and any other culture the first name first. The English
                        // and Korean forms are always first name then last name.
                        if (AvatarLibrary.GetAvatarName(avatarData.LastNameId).NameCul == "JP")
                        {
                            avatarData.AvatarNameJ = (AvatarLibrary.GetAvatarName(avatarData.LastNameId).NameJPN + " " + AvatarLibrary.GetAvatarName(avatarData.FirstNameId).NameJPN);
                        }
                        else
                        {
                            avatarData.AvatarNameJ = (AvatarLibrary.GetAvatarName(avatarData.FirstNameId).NameJPN + " " + AvatarLibrary.GetAvatarName(avatarData.LastNameId).NameJPN);
                        }
                        avatarData.AvatarNameE = (AvatarLibrary.GetAvatarName(avatarData.FirstNameId).NameENG + " " + AvatarLibrary.GetAvatarName(avatarData.LastNameId).NameENG);
                        avatarData.AvatarNameK = (AvatarLibrary.GetAvatarName(avatarData.FirstNameId).NameKOR + " " + AvatarLibrary.GetAvatarName(avatarData.LastNameId).NameKOR);
                    }
                }
            }
            else
            {
                // Facebook、Twitterの名前表示
                avatarCtrl.ShowSNS(avatarData.FacebookId, avatarData.TwitterId);
            }
        }

        int localOrder = avatarData.LocalOrderInFloor;
        avatarCtrl.InitPosition(localOrder);
        avatarCtrl.PlayAnimation("wait", true);
        
        // Only AvatarList is filled here, because the data is already stored; a key already in
        // AvatarList makes Dictionary.Add throw.
        AvatarList.Add(key, avatarCtrl);

        if (updateTensionFlag)
        {
            avatarData.UpdateTension();
        }
        yield return null;
    }

    /// <summary>
    /// Unlike residents, visitors built here are fresh Instantiate copies, not pooled ones, and are
    /// registered nowhere; null is returned when the prefab is not loaded or has no
    /// AvatarController.
    /// </summary>
    public AvatarController CreateVisitor(string goodsImgName, bool isCrazyMenu)
    {
        GameObject newobj = CreateAvatarObject(false);
        if (newobj != null)
        {
            AvatarController ctrl = newobj.GetComponent<AvatarController>();
            if (ctrl != null)
            {
                ctrl.SetVisitor(goodsImgName, isCrazyMenu);
                return ctrl;
            }
        }
        return null;
    }

    /// <summary>
    /// Private overload used by RestoreAvatar; it returns before the avatar exists.
    /// </summary>
    private void AddAvatar(string key, AvatarData avatarData, bool updateTensionFlag = false)
    {
        StartCoroutine(StartupAddAvatar(key, avatarData, updateTensionFlag));
    }

    /// <summary>
    /// Same rebuild as AddAvatarCoroutine except that BuildAvatar runs at once and no frame is
    /// skipped, so several of these can run side by side.
    /// </summary>
    private IEnumerator StartupAddAvatar(string key, AvatarData avatarData, bool updateTensionFlag = false)
    {
        while (IsLoading)
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameObject newAvatar = CreateAvatarObject();
        if (newAvatar == null)
        {
            yield break;
        }

        AvatarController avatarCtrl = newAvatar.GetComponent<AvatarController>();

        int workFloor = avatarData.InvolvedFloor;
        if (!avatarData.IsJobless())
        {
            FloorData fdata = FloorManager.GetFloorData(avatarData.WorkFloor);
            if (fdata != null)
            {
                avatarData.WorkIndustry = fdata.IndustryType;
            }
            workFloor = avatarData.WorkFloor;
        }

        avatarData.DrawingFloor = workFloor;
        // The object is placed under the floor transform before Setup, matching DrawingFloor.
        newAvatar.transform.parent = FloorManager.GetFloorTransform(workFloor);

        avatarCtrl.Setup(key, avatarData, false);
        avatarCtrl.BuildAvatar(avatarData, true, false);

        // ネーム表示
        if (avatarData.IsNormal)
        {
            if (string.IsNullOrEmpty(avatarData.FacebookId) &&
                string.IsNullOrEmpty(avatarData.TwitterId))
            {
                if (!string.IsNullOrEmpty(avatarData.LastNameId) &&
                    !string.IsNullOrEmpty(avatarData.FirstNameId))
                {
                    AvatarName aName = AvatarLibrary.GetAvatarName(avatarData.LastNameId);
                    if (aName != null)
                    {
                        if (AvatarLibrary.GetAvatarName(avatarData.LastNameId).NameCul == "JP")
                        {
                            avatarData.AvatarNameJ = (AvatarLibrary.GetAvatarName(avatarData.LastNameId).NameJPN + " " + AvatarLibrary.GetAvatarName(avatarData.FirstNameId).NameJPN);
                        }
                        else
                        {
                            avatarData.AvatarNameJ = (AvatarLibrary.GetAvatarName(avatarData.FirstNameId).NameJPN + " " + AvatarLibrary.GetAvatarName(avatarData.LastNameId).NameJPN);
                        }
                        avatarData.AvatarNameE = (AvatarLibrary.GetAvatarName(avatarData.FirstNameId).NameENG + " " + AvatarLibrary.GetAvatarName(avatarData.LastNameId).NameENG);
                        avatarData.AvatarNameK = (AvatarLibrary.GetAvatarName(avatarData.FirstNameId).NameKOR + " " + AvatarLibrary.GetAvatarName(avatarData.LastNameId).NameKOR);
                    }
                }
            }
            else
            {
                // Facebook、Twitterの名前表示
                avatarCtrl.ShowSNS(avatarData.FacebookId, avatarData.TwitterId);
            }
        }

        int localOrder = avatarData.LocalOrderInFloor;
        avatarCtrl.InitPosition(localOrder);
        avatarCtrl.PlayAnimation("wait", true);
        // Throws if the key is already registered, which RestoreAvatar prevents by clearing
        // AvatarList first.
        AvatarList.Add(key, avatarCtrl);

        if (updateTensionFlag)
        {
            avatarData.UpdateTension();
        }
    }

    /// <summary>
    /// Clears all controllers and starts one rebuild per stored key; each rebuild waits on
    /// IsLoading by itself, so this can be called before the prefab has loaded.
    /// </summary>
    public void RestoreAvatar()
    {
        ClearAvatarList();
        foreach (string key in AvatarDataList.Keys)
        {
            AddAvatar(key, AvatarDataList[key], true);
        }
    }

    /// <summary>
    /// Rebuilds one avatar at a time but does not clear AvatarList, so no stored key may already
    /// have a controller when this runs.
    /// </summary>
    public IEnumerator RestoreAvatarCoroutine()
    {
        foreach (string curAvatarNameId in AvatarDataList.Keys)
        {
            yield return StartCoroutine(AddAvatarCoroutine(curAvatarNameId, AvatarDataList[curAvatarNameId], true));
        }
        yield return null;
    }

    // 初回起動時に住民を生成する。
    public static GameObject CreateAvatar(bool isElevator, int gender = 0 )
    {
        // Does not wait for loading and does not check for null, so it needs assetObject to be
        // loaded already.
        GameObject newAvatar = CreateAvatarObject();

        AvatarController avatarCtrl = newAvatar.GetComponent<AvatarController>();

        // ランダムで住人のデータを生成
        string key = null;
        // The gender argument is forwarded, but GenerateAvatar picks its own from a random roll.
        AvatarData avatarData = GenerateAvatar(avatarCtrl, ref newAvatar, ref key, gender);

        TutorialAvatar(avatarData, false);
        // The avatar is set up but stored in neither dictionary; TutorialAvatar above sets
        // tutorial stats without finishing any step.
        avatarCtrl.Setup(key, avatarData, true);
        
        if (isElevator)
        {
            avatarCtrl.PlayAnimation("ride", false);
        }
        else
        {
            avatarCtrl.PlayAnimation("wait", false);
        }

        return newAvatar;
    }

    // VIP生成
    public static GameObject CreateVIP(string vipName, bool isRideElevator)
    {
        // Looks up fixed VIP data by name; missing data is logged and null returned before any
        // object is taken from the pool.
        AvatarData avatarData = VIPLibrary.GetData(vipName);
        if (avatarData == null)
        {
            Debug.LogError("Missing VIP Data: " + vipName);
            return null;
        }

        GameObject newAvatar = CreateAvatarObject();

        AvatarController avatarCtrl = newAvatar.GetComponent<AvatarController>();

        avatarCtrl.SetSprite(avatarData, Color.white, true);
        // The VIP is keyed by its AvatarId and, like CreateAvatar, stored in neither dictionary.
        avatarCtrl.Setup(avatarData.AvatarId, avatarData, true);

        if (isRideElevator)
        {
            avatarCtrl.PlayAnimation("ride", false);
        }
        else
        {
            avatarCtrl.PlayAnimation("dash", false);
        }

        return newAvatar;
    }

    /// <summary>
    /// Builds random resident data and dresses avatarCtrl to match it: picks a gender, a unique
    /// name and key, a random body and head, then adds up to two random pieces of equipment.
    /// DressColor is read back from the controller after BuildAvatar, so the saved data matches
    /// what is drawn.
    /// </summary>
    private static AvatarData GenerateAvatar(AvatarController avatarCtrl, ref GameObject avatarObject, ref string key , int gender = 0)
    {
        // Random.Range with int bounds excludes the upper bound, so tribeR is 1 to 99: values 1 to
        // 19 give gender 1, 20 to 59 give 2, 60 to 99 give 3.
        int tribeR = UnityEngine.Random.Range(1, 100);
        if (tribeR < 20) gender = 1; // 20%    男
        else if (tribeR < 60) gender = 2;       // 40%    女
        else if (tribeR < 100) gender = 3;      // 40%    双子
        else gender = 1;       

        AvatarData avatarData = new AvatarData();

        // 名前の生成
        key = GenerateAvatarName(avatarData, gender);

        // Avatarパーツの作成
        AvatarBodyData bodyData = (AvatarBodyData)AvatarPartsManager.Instance.RandomParts(AvatarPartsData.PARTS_TYPE.eBODY, gender, true);
        AvatarHeadData headData = (AvatarHeadData)AvatarPartsManager.Instance.RandomParts(AvatarPartsData.PARTS_TYPE.eHEAD, gender, true);
        
        // セットアップ
        avatarData.InitSetting();
        avatarData.Setup(bodyData);
        avatarData.HeadId = headData.Id;
        avatarData.AvatarId = bodyData.Id;
        // BuildAvatar must run before DressColor is copied.
        avatarCtrl.BuildAvatar(avatarData, false, false);
        avatarData.DressColor = avatarCtrl.DressColor;

        // 50 % で装備を取得
        AvatarEquipmentData equip = null;

        // メガネ
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            // Random.Range(0, 2) gives 0 or 1, so each equipment roll succeeds half the time.
            equip = (AvatarEquipmentData)AvatarPartsManager.Instance.RandomParts(AvatarPartsData.PARTS_TYPE.eDECO, gender, true);
            avatarCtrl.EquipParts(equip, false);
            avatarData.SetupParts(equip, false);
        }

        // ファッション
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            equip = (AvatarEquipmentData)AvatarPartsManager.Instance.RandomParts(AvatarPartsData.PARTS_TYPE.eWEAPON, gender, true);
            avatarCtrl.EquipParts(equip, false);
            avatarData.SetupParts(equip, false);
        }

        return avatarData;
    }

    /// <summary>
    /// Draws a random last name ID and first name ID until both come from the same culture and
    /// their joined key is not already in AvatarDataList, then writes the IDs and the three display
    /// names into avd and returns the key.
    /// </summary>
    private static string GenerateAvatarName(AvatarData avd, int gender)
    {

        string avatarKey = string.Empty;
        string firstName = string.Empty;
        string lastName = string.Empty;

        AvatarName firstNameData = null;
        AvatarName lastNameData = null;

        // ランダムで名前をピックアップ
        bool isLoop = true;
        while (isLoop)
        {
            // ランダム 苗字
            int ID = 0;
            if (gender == 1)//boy
            {
                // NameRange[1] bounds male last names and NameRange[0] all others. The custom
                // format "1000" puts a literal 1 before three zero-padded digits, so ID 5 becomes
                // "1005" and ID 42 "1042".
                ID = UnityEngine.Random.Range(0, AvatarLibrary.NameRange[1]);

                lastName = String.Format("{0:1000}", ID);
            }
            else
            {//girl
                ID = UnityEngine.Random.Range(0, AvatarLibrary.NameRange[0]);

                // Format "0000" zero-pads to four digits, so ID 5 becomes "0005".
                lastName = String.Format("{0:0000}", ID);
            }

            // ランダム 名前
            switch (gender)
            {
                case 1:
                    ID = UnityEngine.Random.Range(0, AvatarLibrary.NameRange[2]);
                    // First names use leading digit 2, 3 or 4 by gender, for example ID 12 for
                    // gender 2 gives "3012".
                    firstName = String.Format("{0:2000}", ID);
                    break;
                case 2:
                    ID = UnityEngine.Random.Range(0, AvatarLibrary.NameRange[3]);
                    firstName = String.Format("{0:3000}", ID);
                    break;
                case 3://double
                    ID = UnityEngine.Random.Range(0, AvatarLibrary.NameRange[4]);
                    firstName = String.Format("{0:4000}", ID);
                    break;
                default:
                    Debug.LogWarning("None Gender Update Unknow: " + gender);
                    // An unknown gender is reset to 1, so the next pass of the loop draws a male
                    // name.
                    gender = 1;
                    break;
            }

            firstNameData = AvatarLibrary.GetAvatarName(firstName);
            lastNameData = AvatarLibrary.GetAvatarName(lastName);

            // 地域語混在なしなら結合
            if (firstNameData.NameCul == lastNameData.NameCul)
            {
                // The key is last name ID then first name ID, for example "0005" + "3012" =
                // "00053012".
                avatarKey = (lastName + firstName);

                // 重複している名前でないならループを抜け出す
                if (!AvatarDataList.ContainsKey(avatarKey))
                {
                    isLoop = false;
                }
            }
        }

        avd.FirstNameId = firstName;
        avd.LastNameId = lastName;
        // As in the restore paths, a "JP" last name puts the last name first in the Japanese form
        // only.
        if (AvatarLibrary.GetAvatarName(lastName).NameCul == "JP")
        {
            avd.AvatarNameJ = (lastNameData.NameJPN + " " + firstNameData.NameJPN);
        }
        else
        {
            avd.AvatarNameJ = (firstNameData.NameJPN + " " + lastNameData.NameJPN);
        }
        avd.AvatarNameE = (firstNameData.NameENG + " " + lastNameData.NameENG);
        avd.AvatarNameK = (firstNameData.NameKOR + " " + lastNameData.NameKOR);

        return avatarKey;
    }

    public static void ChangeFloor(string avatarId, int order, Transform parent)
    {
        // The indexer throws KeyNotFoundException for an avatar without a registered controller.
        AvatarController ac = AvatarList[avatarId];

        if (parent != null)
        {
            // A null parent keeps the current parent and only resets position and animation.
            ac.Parent = parent;
        }
        ac.InitPosition(order);
        ac.PlayAnimation("wait", true);
        ac.IsInElevator = false;
    }

    public static void RemoveAvatar(string key)
    {
        GameObject avatar = GetAvatar(key);
        if (avatar != null)
        {
            // Nothing happens unless a controller is registered; data-only entries are left in
            // AvatarDataList.
            ObjectPoolManager.DestroyPooled(avatar, true);
            AvatarDataList.Remove(key);
            AvatarList.Remove(key);
        }
    }

    public static bool IsNormalAvatar()
    {
        // True as soon as any stored avatar has IsNormal set; false for an empty list.
        foreach (AvatarData data in AvatarDataList.Values)
        {
            if (data != null && data.IsNormal)
            {
                return true;
            }
        }
        return false;
    }

    // 10フロアを越えて住んでいる人から、１フロアに付き１人５０円回収
    // スタートは10フロア目から
    public static int CalcHouseRent()
    {
        int houseRent = 0;
        foreach (AvatarData data in AvatarDataList.Values)
        {
            if (data != null)
            {
                // Each resident adds (InvolvedFloor - 10) * 50: floor 13 adds 150, floor 10 adds
                // 0, and floor 4 adds -300, so the total is summed over every resident.
                int involveFloor = data.InvolvedFloor - POOL_INIT_AVATAR;
                houseRent += involveFloor * 50;
            }
        }
        return houseRent;
    }

    // TensionUp
    public static void UpdateTension()
    {
        foreach (AvatarData data in AvatarDataList.Values)
        {   
            if (data != null)
            {
                // Only changes the in-memory data; unlike FloorTensionUp and AllTensionDown, no
                // database update is made here.
                data.UpdateTension();
            }
        }
    }

    // そのフロアにいる住民全員の機嫌をMAXにする
    public static void FloorTensionUp(int floor)
    {
        // Matches on DrawingFloor, so employed residents are counted on the floor where they work,
        // not where they live.
        foreach (AvatarData avatarData in AvatarDataList.Values)
        {
            if (avatarData != null &&
                avatarData.DrawingFloor == floor)
            {
                // The database row is updated per avatar only when the helper instance exists.
                avatarData.SuperHighTension();
                if (CrazyTowerDatabaseHelper.Instance != null)
                {
                    CrazyTowerDatabaseHelper.Instance.UpdateAvatarTension(avatarData);
                }
            }
        }
    }
    public static void AllSuperHighTension()
    {
        foreach (AvatarData data in AvatarDataList.Values)
        {   
            if (data != null)
            {
                data.SuperHighTension();
            }
        }
        // One bulk database call covers every avatar after the in-memory loop.
        CrazyTowerDatabaseHelper.Instance.MaximizeAvatarTension();
    }
    public static void AllTensionDown()
    {
        foreach (AvatarData data in AvatarDataList.Values)
        {   
            if (data != null)
            {
                data.TensionDown();
                if (CrazyTowerDatabaseHelper.Instance != null)
                {
                    CrazyTowerDatabaseHelper.Instance.UpdateAvatarTension(data);
                }
            }
        }
    }

    /// <summary>
    /// Counts stored avatars whose Tension equals the argument exactly.
    /// </summary>
    public static int CountTension(int tension)
    {
        int cnt = 0;
        foreach (AvatarData data in AvatarDataList.Values)
        {
            if (data != null && data.Tension == tension)
            {
                cnt++;
            }
        }
        return cnt;
    }

    // 指定階層の住居者
    public static ArrayList ResidentList(int floor)
    {
        // Selects by home floor (InvolvedFloor); WorkerList below selects by WorkFloor instead,
        // and both give AvatarData entries in an untyped ArrayList.
        ArrayList resultList = new ArrayList();
        foreach (AvatarData data in AvatarDataList.Values)
        {
            if (data != null && data.InvolvedFloor == floor)
            {
                resultList.Add(data);
            }
        }
        return resultList;
    }

    // 指定階層の出勤労働者
    public static ArrayList WorkerList(int floor)
    {
        ArrayList resultList = new ArrayList();
        foreach (AvatarData data in AvatarDataList.Values)
        {
            if (data != null && data.WorkFloor == floor)
            {
                resultList.Add(data);
            }
        }
        return resultList;
    }
}
