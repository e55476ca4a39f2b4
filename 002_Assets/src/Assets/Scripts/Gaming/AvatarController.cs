/*
 * Drives one avatar object: it sets it up as a staff member, a random visitor or a raid enemy,
 * places it on a floor's movement line, plays Unity legacy animations by name and moves it
 * sideways each frame. Update does nothing until Setup has run and mAvatarData is non-null.
 * PlayAnimation writes isMove, moveSpeed, isNextAnimation and animationTime, and Move and
 * UpdateAnimation read them each frame. Facing is stored as the root transform's Y rotation (0 or
 * 180), and Flip plus FlipReserve swap direction-specific sprites. OnDisable resets the state so a
 * pooled object can be set up again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アバター制御クラス
/// ※アバターの移動や、アニメーション再生等を担う。
/// </summary>
public class AvatarController : AvatarPartsController
{
	// ---------------------------------------------
	// const
	// ---------------------------------------------
	/** 移動マージン X */
	private const float mMoveMargin_x = 0.15f;
	/** 被害出る日数 */
	private const int FixedDamageResidential = 3;

	// ---------------------------------------------
	// variable
	// ---------------------------------------------
	/** アバターID */
	private string avatarId = string.Empty;

	/** アバターデータ */
	private AvatarData mAvatarData = null;

	/** 移動を行うか */
	private bool isMove = false;

	/** 移動速度 */
	private float moveSpeed = 0f;

	/** 遷移アニメーション */
	private bool isNextAnimation = false;

	/** カリングを無しにするアニメーション */
	private bool isNonCullingAnimation = false;

	// cache
	/** Transform */
	private Transform myTransform = null;
	/** Animation */
	private Animation myAnimation = null;
	/** 再生中のアニメーション */
	private AnimationState currentAnimation = null;
	/** 今再生してるアニメーションの速度 */ 
	private float currentAnimationSpeed = 1f;
	/** 前回のゲームスピード */
	private float preGameSpeed = 0f;

	// ui
	/** サムネイルアイコン */
	public string prefabThumbnailIconName = null;
	/// <summary>
	/// Created on first use by ShowSNS from prefabThumbnailIconName and parented under this avatar;
	/// OnDisable destroys it and clears the reference.
	/// </summary>
	private ThumbnailController thumbnailCtrl = null;

	/** 当たり判定エフェクト */
	public delegate void Callback();
	/// <summary>
	/// Called by OnHitEffect only when something is assigned; a null delegate means a hit produces
	/// nothing.
	/// </summary>
	public Callback onHitEffect = null;

	/** 商品画像アイコン */
	public string prefabPurchaseIconName = null;
	/// <summary>
	/// Only SetVisitor creates this; Move clears its IsDestroy flag before destroying a non-pooled
	/// visitor.
	/// </summary>
	private PurchaseIcon purchaseIcon = null;
	
	/** 来館者フラグ */
	private bool isVisitor = false;
	/** 敵フラグ */
	private bool isEnemy = false;
	/** エレベーター中フラグ */
	private bool isInElevator = false;
	/** コインのエフェクトを出す */
	private bool isCoinEffect = false;

	/** 移動ライン */
	private int floorMoveLine = 0;
	
	/** アニメーションタイム */
	private float animationTime = 0f;

    /** アプリケーションオブジェクト */
    private ApplicationData myAppData;

	/** セットアップ済みかどうか */
	private bool isSetup = false;

	// 戦闘用
	/** 戦闘中かどうか */
	private bool isBattle = false;

	/** 攻撃状態（0 : 準備中、1 : 攻撃開始） */
	private int btState = 0;

	private static Dictionary<string, int> lo = null;

	// culling
	/** カリング判定用 */
	private CullingPoint cullingPoint = null;
	/** 見えていた時間 */
	private float visibleTime = 0f;

	// animation speed
	/** アーチャーの攻撃アニメーションスピード */
	private float attackAnimSpeed = 1f;

	/** オブジェクトプールで管理されているか */
	private bool isPoolObject = true;


	public string AvatarId {
		get { return avatarId; }
	}

	public AvatarData GetAvatarData {
		get { return mAvatarData; }
	}

	public bool IsMove {
		get { return isMove; }
	}

	/// <summary>
	/// Writes straight to the cached transform, so it only works after Awake has filled
	/// myTransform.
	/// </summary>
	public Transform Parent {
		set {
			myTransform.parent = value;
		}
	}

	/// <summary>
	/// Holds the state PlayAnimation last started; UpdateAnimation rescales its speed whenever the
	/// global game speed changes.
	/// </summary>
	public AnimationState CurrentAnimation {
		get { return currentAnimation; }
		set { currentAnimation = value; }
	}

	public GameObject AvatarGameObject {
		get { return this.gameObject; }
	}

	public bool IsVisitor {
		get { return isVisitor; }
		set { isVisitor = value; }
	}

	public bool IsEnemy {
		get { return isEnemy; }
		set { isEnemy = value; }
	}

	public bool IsInElevator {
		get { return isInElevator; }
		set { isInElevator = value; }
	}

	public bool IsCoinEffect {
		get { return isCoinEffect; }
		set { isCoinEffect = value; }
	}

	/// <summary>
	/// Holds the order value last used by GetFloorMoveLine, including the +5 offset given to
	/// non-visitors, not a coordinate.
	/// </summary>
	public int FloorMoveLine {
		get { return floorMoveLine; }
	}

	/// <summary>
	/// True only while Battle's state machine is in AttackStart, meaning between starting an attack
	/// clip and returning to wait.
	/// </summary>
	public bool IsAttack() {
		return btState == (int)BattleCtrlData.AttackState.AttackStart;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake() {
		// スプライトアニメパーツのオブジェクトを取得
		InitSpritePartsSetting();

		// transform のcache
		myTransform = this.transform;
		// The missing-component checks here only log; Awake keeps going.
		if (myTransform == null) {
			Debug.LogError("Missing Transform");
		}

		// animation の cache
		myAnimation = this.animation;
		if (myAnimation == null) {
			Debug.LogError("Missing Animation");
		}
		// Animation starts disabled; UpdateAnimation turns it on after the culling point has been
		// visible for over 0.5 s, or PlayAnimation turns it on at once for non-culling clips.
		myAnimation.enabled = false;

		// culling 判定オブジェクトを取得
		cullingPoint = myTransform.Find("CullingPoint").GetComponent<CullingPoint>();
		if (cullingPoint == null) {
			Debug.LogError("Missing CullingPoint");
		}

		// アプリケーションオブジェクトのshortcut
		myAppData = ApplicationDataManager.AppData;
	}

	/// <summary>
	/// 有効時処理
	/// </summary>
	private void OnEnable() {
		// Reactivates every child because OnDisable hid each part object individually.
		this.gameObject.SetActiveRecursively(true);
	}

	/// <summary>
	/// 無効時処理
	/// </summary>
	private void OnDisable() {
		// サムネイル画像を削除
		if (thumbnailCtrl != null) {
			Destroy(thumbnailCtrl.gameObject);
			thumbnailCtrl = null;
		}
		isMove = false;

		if (myAnimation != null) {
			myAnimation.Stop();
		}
		isNextAnimation = false;
		animationTime = 0f;

		isBattle = false;
		btState = (int)BattleCtrlData.AttackState.Ready;

		isVisitor = false;
		
		// 全パーツを非表示
		foreach (GameObject obj in parts) {
			if (obj != null) {
				obj.active = false;
			}
		}

		// With isSetup false, Update skips movement, animation and battle until Setup is called
		// again.
		isSetup = false;
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="uid">one's uid.</param>
	/// <param name="_avd">avatar data.</param>
	public void Setup(string uid, AvatarData _avd, bool _isVisitor, string layerName = "Default") {
		// The layer is applied to every part sprite and the culling point before anything else is
		// configured.
		SetLayer(layerName);

		this.avatarId = uid;
		this.mAvatarData = _avd;

		// The object is renamed to the uid, so every visitor object is named "Visitor".
		this.gameObject.name = uid;

		// 向き
		SetDirection((int)EAvatarDirection.eRight);

		// 初期位置
		SetPosition(Vector3.zero);

		// 大きさ
		SetScale(1f);

		// Resetting the root rotation to identity leaves it facing right (IsRight tests Y == 0),
		// consistent with the SetDirection call above.
		rootTransform.localPosition = Vector3.zero;
		rootTransform.localRotation = Quaternion.identity;

		isVisitor = _isVisitor;
		isInElevator = false;
		isBattle = false;
		btState = (int)BattleCtrlData.AttackState.Ready;

		// From here Update starts driving this avatar, provided avatar data is also present.
		isSetup = true;
	}

	/// <summary>
	/// 来館者として作成
	/// </summary>
	/// <param name="goodsImgName"></param>
	public void SetVisitor(string goodsImgName = "", bool isCrazyMenu = false) {
		// Setup stores null avatar data, so BuildRandomAvatar always allocates a fresh AvatarData
		// for a visitor.
		Setup("Visitor", null, true);

		BuildRandomAvatar();

		// 商品画像アイコンの作成
		if (!string.IsNullOrEmpty(prefabPurchaseIconName)) {
			GameObject icon = Instantiate(Resources.Load(prefabPurchaseIconName)) as GameObject;
			if (icon != null) {
				purchaseIcon = icon.GetComponent<PurchaseIcon>();
				if (purchaseIcon != null) {
					purchaseIcon.transform.parent = myTransform;
					purchaseIcon.Setup(goodsImgName, isCrazyMenu);
				}
			}
		}

		SetPosition(0f, 0f, 0f);
		// An empty goods name gives a walking visitor, otherwise a visiting one; both pass false
		// so no automatic walk/wait switching happens.
		if (string.IsNullOrEmpty(goodsImgName)) {
			PlayAnimation("walk", false, 1f, WrapMode.Loop);
		}
		else {
			PlayAnimation("visit", false, 1f, WrapMode.Loop);
		}

		// A non-pooled avatar is removed with Destroy in Move instead of being returned to the
		// object pool.
		isPoolObject = false;
	}

	/// <summary>
	/// レイド侵略者として作成
	/// </summary>
	/// <param name="ped"></param>
    public void SetRaidEnemy(PetEnemyData ped) {
		// The enemy's look id selects VIP data, whose dress colour is applied by SetSprite before
		// Setup stores the data.
		AvatarData avd = VIPLibrary.GetData(ped.Looks);

      SetSprite(avd, avd.DressColor, true, true);
      Setup(ped.PetEnemyId, avd, true);

		// The sprites are rebuilt from the same data without the saved dress colour, then the skin
		// colour is set directly from the data.
		BuildAvatar(avd, false, true);
		SetSkinColor(avd.SkinColor, true);

		SetPosition(0f, 0f, 0f);

		isPoolObject = false;
		// isEnemy makes Move and the automatic animation switching in UpdateAnimation skip this
		// avatar, leaving both to outside code.
		isEnemy = true;
	}
	
	/// <summary>
	/// フロア移動ライン計算 Y
	/// </summary>
	/// <param name="order"></param>
	/// <returns></returns>
	public static float CalcFloorMoveLineY(int order) {
		// Each step of order lowers Y by 0.003: order 0 gives 0.06, order 5 gives 0.045.
		float floorMoveLine = 0.06f - 0.003f * order;	// ナナメる場所
		return floorMoveLine;
	}
	
	/// <summary>
	/// フロア移動ライン計算 Z
	/// </summary>
	/// <param name="order"></param>
	/// <returns></returns>
	public static float CalcFloorMoveLineZ(int order) {
		// Each step of order moves Z by -0.15: order 0 gives -0.5, order 5 gives -1.25.
		float floorMoveLineZ = -0.5f + -0.15f * order;
		return floorMoveLineZ;
	}

	/// <summary>
	/// 移動ラインラインを返す
	/// </summary>
	/// <param name="order"></param>
	/// <returns></returns>
	public Vector3 GetFloorMoveLine(int order) {
		// フロアのローカル順を元にZ座標を計算
		if (!isVisitor) {
			// Non-visitors use lines shifted by 5, so staff order 0 gets y 0.045 and z -1.25,
			// while visitor order 0 gets 0.06 and -0.5.
			order += 5;
		}
		float floorMoveLine = CalcFloorMoveLineY(order);
		float floorMoveLineZ = CalcFloorMoveLineZ(order);
		Vector3 result = new Vector3(0f, floorMoveLine, floorMoveLineZ);

		// 最初のフロアの移動ラインを返す
		this.floorMoveLine = order;
		
		// Only Y and Z are meaningful; callers set or keep X themselves. The stored floorMoveLine
		// is the shifted order.
		return result;
	}

	/// <summary>
	/// Set position argument of Vector3
	/// </summary>
	/// <param name="pos"></param>
	public void SetPosition(Vector3 pos) {
		myTransform.localPosition = pos;
	}

	public void SetPosition(float x, float y, float z) {
		SetPosition(new Vector3(x, y, z));
	}

	/// <summary>
	/// フロアの場所にステータスX座標をずらした場所にアバターを配置
	/// </summary>
	/// <param name="order">フロアの座標</param>
	public void InitPosition(int order) {
		Vector3 moveLine = GetFloorMoveLine(order);
		// Random.Range(0f, 1f) puts the starting X between -0.2 and 0.8.
		moveLine.x = -0.2f + Random.Range(0f, 1f);  // 画面の左端から配置

		// 自身のオブジェクトをアバターの自然な姿勢のライン上へ移動
		SetPosition(moveLine);
	}
	
	/// <summary>
	/// sns画像を呼び出し、同時に表示
	/// </summary>
	/// <param name="twitterId"></param>
	/// <param name="facebookId"></param>
	public void ShowSNS(string facebookId, string twitterId) {
		// The thumbnail is built at most once per enable; later calls only refresh the icons.
		if (thumbnailCtrl == null && !string.IsNullOrEmpty(prefabThumbnailIconName)) {
			GameObject icon = Instantiate(Resources.Load(prefabThumbnailIconName)) as GameObject;
			if (icon != null) {
				thumbnailCtrl = icon.GetComponent<ThumbnailController>();
				if (thumbnailCtrl != null) {
					thumbnailCtrl.transform.parent = myTransform;
					// A fixed local offset relative to the avatar places the icon.
					thumbnailCtrl.transform.localPosition = new Vector3(-0.15f, 0.2f, -0.1f);
				}
			}
		}
		if (thumbnailCtrl != null) {
			thumbnailCtrl.ShowIcon(facebookId, twitterId);
		}
	}

	/// <summary>
	/// 全てのスプライトのレイヤーを変更
	/// </summary>
	/// <param name="layerName">レイヤー名</param>
	public void SetSNSLayer(string layerName) {
		if (thumbnailCtrl != null) {
			thumbnailCtrl.SetLayer(layerName);
		}
	}

	/// <summary>
	/// Build avatar by avatar data.
	/// </summary>
	/// <param name="avd">Avatar data.</param>
	/// <param name="isSaveData">保存された服の色を使うか否か</param>
	public void BuildAvatar(AvatarData avd, bool isSaveData, bool multiDeco = false) {
		// Both colours stay white on the VIP branch, so VIP avatars get white dress and skin tint
		// here.
		Color dressColor = Color.white;
		Color skinColor = Color.white;

		//----------------------------------------------
		// 通常アバター
		if (avd.IsNormal) {
			// アバターデータ
			AvatarBodyData abd = AvatarLibrary.GetAvatarData(avd.AvatarId);

			// 頭データ
			AvatarHeadData ahd = AvatarLibrary.GetAvatarHeadData(avd.HeadId);

			// Body data is applied to the avatar data before the colours and reverse ids are read
			// from it.
			avd.Setup(abd);
			skinColor = ahd.RGBColor;
			// This inherited field is compared with 1 below to decide the second argument of
			// SetSkinColor.
			isBody2SkinColor = abd.IsBody2SkinColor;

			// isSaveData picks the stored dress colour; otherwise the body's default colour is
			// used.
			if (isSaveData) {
				dressColor = avd.DressColor;
			}
			else {
				dressColor = abd.DefaultColor;
			}

			// 左右反転
			avd.WeaponLReverse = GetEquipReverse(avd.WeaponL);
			// Reverse sprite ids for each weapon and decoration are resolved here so FlipReserve
			// can swap them when the avatar turns left.
			avd.WeaponRReverse = GetEquipReverse(avd.WeaponR);
			avd.DecoHReverse = GetEquipReverse(avd.DecoH);
			avd.DecoBReverse = GetEquipReverse(avd.DecoB);
		}
		//----------------------------------------------
		// VIPアバター
		else {
			AvatarData vipData = VIPLibrary.GetData(avd.AvatarId);
			// For VIP avatars only the reversed body id is copied from the library; equipment
			// reverse ids are left unchanged.
			avd.BodyIdReverse = vipData.BodyIdReverse;
		}

		// Sprites are set first, then skin colour, so the tint lands on the freshly assigned
		// sprites.
		SetSprite(avd, dressColor, false, multiDeco);
		SetSkinColor(skinColor, isBody2SkinColor == 1);
	}
	
	/// <summary>
	/// Build avatar by avatar data.
	/// </summary>
	/// <param name="avd">Avatar data.</param>
	public IEnumerator BuildAvatarCoroutine(AvatarData avd) {
		// Does the same as BuildAvatar with isSaveData true and multiDeco false, but spreads the
		// work over frames for use with StartCoroutine.
		Color dressColor = Color.white;
		Color skinColor = Color.white;

		//----------------------------------------------
		// 通常アバター
		if (avd.IsNormal) {
			// アバターデータ
			AvatarBodyData abd = AvatarLibrary.GetAvatarData(avd.AvatarId);

			// 頭データ
			AvatarHeadData ahd = AvatarLibrary.GetAvatarHeadData(avd.HeadId);

			// Yields one frame after the library lookups and before applying them.
			yield return null;

			avd.Setup(abd);
			skinColor = ahd.RGBColor;
			isBody2SkinColor = abd.IsBody2SkinColor;

				// The coroutine always uses the stored dress colour.
				dressColor = avd.DressColor;

			// 左右反転
			avd.WeaponLReverse = GetEquipReverse(avd.WeaponL);
			avd.WeaponRReverse = GetEquipReverse(avd.WeaponR);
			avd.DecoHReverse = GetEquipReverse(avd.DecoH);
			avd.DecoBReverse = GetEquipReverse(avd.DecoB);
		}
		//----------------------------------------------
		// VIPアバター
		else {
			AvatarData vipData = VIPLibrary.GetData(avd.AvatarId);
			avd.BodyIdReverse = vipData.BodyIdReverse;
		}

		SetSprite(avd, dressColor, false, false);
		SetSkinColor(skinColor, isBody2SkinColor == 1);
		yield return null;
	}

	/// <summary>
	/// ランダムでアバターを着飾る
	/// </summary>
	public void BuildRandomAvatar() {
		// The integer Random.Range excludes its maximum, so sex is 1, 2 or 3, and it filters head,
		// body and weapon picks.
		int sex = Random.Range(1, 4);
		AvatarHeadData headData = (AvatarHeadData)AvatarPartsManager.Instance.RandomParts(AvatarPartsData.PARTS_TYPE.eHEAD, sex, false);
		AvatarBodyData bodyData = (AvatarBodyData)AvatarPartsManager.Instance.RandomParts(AvatarPartsData.PARTS_TYPE.eBODY, sex, false);

		// Existing avatar data is reused; only a null reference gets a new, initialised object.
		if (mAvatarData == null) {
			mAvatarData = new AvatarData();
			mAvatarData.InitSetting();
		}

		mAvatarData.Setup(bodyData);
		mAvatarData.HeadId = headData.Id;

		SetSprite(mAvatarData, bodyData.DefaultColor, false, false);
		isBody2SkinColor = bodyData.IsBody2SkinColor;
		SetSkinColor(headData.RGBColor, isBody2SkinColor == 1);

		AvatarEquipmentData equipData = null;
		// Random.Range(0, 2) yields 0 or 1, so each weapon hand gets a random item with a 50%
		// chance on its own.
		if (Random.Range(0, 2) == 1) {
			equipData = (AvatarEquipmentData)AvatarPartsManager.Instance.RandomParts((int)AvatarPart.eWeaponL, sex, false);
			EquipParts(equipData, false);
		}
		if (Random.Range(0, 2) == 1) {
			equipData = (AvatarEquipmentData)AvatarPartsManager.Instance.RandomParts((int)AvatarPart.eWeaponR, sex, false);
			EquipParts(equipData, false);
		}
	}

	/// <summary>
	/// 全てのスプライトのレイヤーを変更
	/// </summary>
	/// <param name="layerName">レイヤー名</param>
	public void SetLayer(string layerName) {
		foreach (GameObject obj in parts) {
			if (obj != null) {
				obj.layer = LayerMask.NameToLayer(layerName);
			}
		}
		if (cullingPoint != null) {
			cullingPoint.gameObject.layer = LayerMask.NameToLayer(layerName);
		}
	}

	/// <summary>
	/// setting avator scale
	/// </summary>
	/// <param name="scale"></param>
	public void SetScale(float scale) {
		myTransform.localScale = new Vector3(scale, scale, scale);
	}

	/// <summary>
	/// vector3でのスケール設定
	/// </summary>
	/// <param name="scale"></param>
	public void SetScale(Vector3 scale) {
		myTransform.localScale = scale;
	}

	/// <summary>
	/// スプライトのスケール設定（アバターのスケールには影響を与えない）
	/// </summary>
	/// <param name="scale"></param>
	public void SetSpriteScale(float scale) {
		// Only the tk2dSprite scale of each part changes; the avatar transform and part positions
		// keep their values.
		SetSpriteScale(new Vector3(scale, scale, scale));
	}

	/// <summary>
	/// スプライトのスケール設定（アバターのスケールには影響を与えない）
	/// </summary>
	/// <param name="scale"></param>
	public void SetSpriteScale(Vector3 scale) {
		foreach (GameObject obj in parts) {
			if (obj != null) {
				tk2dSprite spr = obj.GetComponent<tk2dSprite>();
				if (spr != null) {
					spr.scale = scale;
				}
			}
		}
	}
	
	/// <summary>
	/// play animation called by name
	/// </summary>
	/// <param name="animName">アニメーションファイル名.</param>
	public void PlayAnimation(string animName, bool isNextAnimation = true, float animSpeed = 1f, 
	                          WrapMode mode = WrapMode.Loop) {
		// 反転を戻す
		ResetTransform(IsRight());

		// Movement and non-culling flags are reset on every call; only the cases below set them
		// again.
		isNonCullingAnimation = false;

		isMove = false;

		// Visitors and avatars without data use High tension for name suffixes and speed.
		int tension = (int)Tension.High;

		if (mAvatarData != null && !isVisitor) {
			tension = mAvatarData.Tension;
		}

		float aTime = 0f;

		switch (animName) {
			// ダッシュ
		case "dash":
			isMove = true;
			// Dash speed uses fixed level 4 with the second flag false, unlike walk.
			moveSpeed = GameParameter.AvatarSpeed(4, false);

			isNonCullingAnimation = true;
			break;
			// 歩く
		case "walk":
			// Walk runs 5 to 10 seconds before UpdateAnimation switches it when isNextAnimation is
			// true.
			aTime = Random.Range(5f, 10f);
			isMove = true;
			// The tension number is appended as a decimal, so tension 2 plays "walk_2".
			animName = string.Format(animName + "_{0:D}", tension);
			moveSpeed = GameParameter.AvatarSpeed(tension, true);
			break;
			// 待機
		case "wait":
			isMove = false;
			// Wait runs 2 to 5 seconds and gets the same tension suffix, such as "wait_2".
			aTime = Random.Range(2f, 5f);
			animName = string.Format(animName + "_{0:D}", tension);
			break;
			// 乗る
		case "ride":
			isNonCullingAnimation = true;
			break;
			// 降りる
		case "getdown":
			isNonCullingAnimation = true;
			break;
			// 見学
		case "visit":
			isNonCullingAnimation = true;
			break;
			// 吊るさ
		case "hanged":
			isNonCullingAnimation = true;
			break;

		// Other names, such as "attack00" or "wait_EV", play unchanged with animationTime 0, so
		// the timer never switches them.
		default:
			break;
		}

		// カリング無しのアニメーション
		if (isNonCullingAnimation) {
			// Non-culling clips enable the component at once, and UpdateAnimation skips its
			// visibility check while the flag is set.
			myAnimation.enabled = true;
		}

		this.isNextAnimation = isNextAnimation;
		animationTime = aTime;
		// Clip speed is the requested speed times the game speed: 1.5 at game speed 2 plays at 3.
		// The base speed and game speed are kept so UpdateAnimation can rescale later.
		myAnimation[animName].speed = animSpeed * CrazyTower.GameSpeed;
		myAnimation.Play(animName);
		myAnimation.wrapMode = mode;
		currentAnimation = myAnimation[animName];
		this.currentAnimationSpeed = animSpeed;
		this.preGameSpeed = CrazyTower.GameSpeed;
	}

	/// <summary>
	/// アバター向き切り替え
	/// </summary>
	/// <param name="_dir"></param>
	public void SetDirection(int _dir) {
		// 正常な値を受け取る
		if (_dir != (int)EAvatarDirection.eLeft && _dir != (int)EAvatarDirection.eRight) {
			// Values other than left or right are ignored.
			return;
		}

		int nowDir = (int)EAvatarDirection.eLeft;
		if (IsRight()) {
			nowDir = (int)EAvatarDirection.eRight;
		}

		// Flip always toggles, so it is only called when the requested facing differs from the
		// current one.
		if (nowDir != _dir) {
			// 現在と違う方向を指定された場合、切り替え
			Flip(false);
		}
	}

	/// <summary>
	/// 向きが右かどうか
	/// </summary>
	/// <returns>The right.</returns>
	public bool IsRight() {
		// localRotatonはデフォルトで右向き 
		if (rootTransform.localRotation.eulerAngles.y == 0f) {
			// Flip only writes 0 or 180, so an exact comparison with 0 tells right from left.
			return true;
		}
		return false;
	}

	/// <summary>
	/// アバターの向きを反転
	/// </summary>
	/// <param name="isHorizontal">横方向に反転するか否か</param>
	public void Flip(bool isHorizontal = false) {
		// 回転
		Quaternion rotate = rootTransform.localRotation;

		Vector3 euler = rotate.eulerAngles;
		// eulerAngles returns 0–360, so Y 0 becomes 180 (left) and 180 becomes 0 (right).
		if (euler.y <= 0f) {
			euler.y = 180f;
			// Swaps direction-specific sprites for the new facing using this avatar's data.
			FlipReserve(EAvatarDirection.eLeft);
		}
		else {
			euler.y = 0f;
			FlipReserve(EAvatarDirection.eRight);
		}
		rotate.eulerAngles = euler;
		rootTransform.localRotation = rotate;

		// スプライトのz座標を反転
		foreach (Transform tf in partsTransform) {
			if (tf != null) {
				Vector3 localPos = tf.localPosition;
				// A 180° turn about Y maps local Z to its negative in parent space; negating each
				// part's Z keeps the parts' depth order as it was.
				localPos.z *= -1;
				tf.localPosition = localPos;
			}
		}
	}

	/// <summary>
	/// 見学時の座標を向き変更時のZ座標に再設定
	/// </summary>
	public void ReSettingZPos() {
		foreach (Transform tf in partsTransform) {
			if (tf != null) {
				Vector3 localPos = tf.localPosition;
				localPos.z *= 1;
				tf.localPosition = localPos;
			}
		}
	}

  
  /// <summary>
	/// 特定のエフェクトを発生させる
	/// </summary>
	/// <param name="effectName"></param>
	public void CreateEffect(string effectName) {
		// Only "spit" has a left variant: facing left turns it into "spit_L".
		if (effectName == "spit" && !IsRight()) {
			effectName += "_L";
		}
		EffectSpawner.Create(effectName, this.gameObject);
	}

	/// <summary>
	/// コインエフェクト
	/// </summary>
	public void CoinEffect() {

		// At most one coin effect is spawned per set of the flag, because the flag is cleared
		// after every call.
		if (isCoinEffect)
			EffectSpawner.Create("coin", root.gameObject);

		isCoinEffect = false;
	}
  
	/// <summary>
	/// アバターを移動させる
	/// </summary>
	private void Move() {
		// Only animations that set isMove (dash, walk) move the avatar.
		if (!isMove) {
			return;
		}

		// 敵は外部で移動させる
		if (isEnemy) {
			// Enemies are positioned by outside code.
			return;
		}

		// The target lies 0.15 past the edge in the facing direction: with AvatarMoveLimit 1,
		// right-facing aims at 2.15 and left-facing at -0.45.
		float leftEdge = FloorManager.AvatarMoveLimit + FloorManager.AvatarMoveLimit;
		float rightEdge = -0.3f;

		// 行き先を決める
		float destX;
		if (IsRight()) {
			destX = leftEdge + mMoveMargin_x;
		}
		else {
			destX = rightEdge - mMoveMargin_x;
		}

		// アバターの座標を実際取得
		Vector3 moveLine = myTransform.localPosition;
		// MoveTowards advances by moveSpeed × deltaTime and never passes destX.
		moveLine.x = Mathf.MoveTowards(moveLine.x, destX, moveSpeed * Time.deltaTime);

		// 訪問者は画面の右側に行ったらDestroy
		if (isVisitor) {
			// A visitor is removed once X passes AvatarMoveLimit + 0.3, without writing the
			// position that frame; pooled objects go back to the pool, others are destroyed.
			if (moveLine.x > FloorManager.AvatarMoveLimit + 0.3f) {
                if (isPoolObject)
                {
                    ObjectPoolManager.DestroyPooled(this.gameObject, true);
                }
                else
                {
                    if (purchaseIcon != null)
                    {
                        purchaseIcon.IsDestroy = false;
                    }

                    Destroy(this.gameObject);
                }
			}
			else {
				myTransform.localPosition = moveLine;
			}
		}
		else {
			// Staff that would step past either edge turn around and keep their old position;
			// because the target lies beyond the edge, this is how they bounce.
			if (moveLine.x < rightEdge || moveLine.x > leftEdge) {
				// 端っこに来たら向きが変わる
				Flip();
			}
			else {
				myTransform.localPosition = moveLine;
			}
		}
	}

	/// <summary>
	/// cache Updates
	/// </summary>
	private void Update() {
		// Avatars without data and every avatar during pause get no per-frame processing.
		if (mAvatarData == null) {
			return;
		}

        if (myAppData.IsPause)
        {
            return;
        }

		if (isSetup) {
			// 移動
			Move();

			// アニメーションの更新
			UpdateAnimation();

			// 訪問者か？エレベータ内・防衛・侵略者は処理を行わない
			if (isVisitor || isInElevator) {
				// Visitors and avatars in an elevator move and animate but never take part in
				// battle.
				return;
			}

			// 戦闘処理
			if (myAppData.IsBattleMode()) {
				// The first battle frame runs BattleSetting, which sets isBattle; later frames run
				// Battle.
				if (!isBattle) {
					BattleSetting();
				}
				else {
					Battle();
				}
				return;
			}

			// 拠点防衛処理
			if (myAppData.IsRaidMode()) {
				// In raid mode the battle state is left as it is, with no BattleEnd.
				return;
			}

			// 戦闘終了設定
			if (isBattle) {
				// BattleEnd runs once after battle mode ends, because it clears isBattle.
				BattleEnd();
			}
		}
	}

	/// <summary>
  /// 特定のアニメーションの更新
  /// </summary>
	private void UpdateAnimation() {
		// Visibility culling applies only when the current clip is not a non-culling one.
		if (!isNonCullingAnimation && cullingPoint != null) {
			if (cullingPoint.IsVisible()) {
				if (!myAnimation.enabled) {
					visibleTime += Time.deltaTime;
					// The 0.5 s must build up while continuously visible, because becoming
					// invisible resets visibleTime to zero.
					if (visibleTime > 0.5f) {
						// 訪問者を見えるアニメーションを遅延させるのは
						// 立っている訪問者と、見えて時すぐにアニメーションする訪問者のアニメーションを合わせない用に
						// 見えてアニメーションを再生するまでに0.5f秒かかることを意図してる
						myAnimation.enabled = true;
					}
				}
			}
			else {
				myAnimation.enabled = false;
				visibleTime = 0f;
			}
		}

		if (myAnimation.enabled) {
			// Speed is rescaled only when the game speed has changed: base 1 with game speed going
			// from 1 to 2 makes the clip play at 2.
			if (currentAnimation != null && currentAnimation.enabled && preGameSpeed != CrazyTower.GameSpeed) {
					currentAnimation.speed = currentAnimationSpeed * CrazyTower.GameSpeed;
					preGameSpeed = CrazyTower.GameSpeed;
			}

			// 訪問者
			if (!isVisitor) {
				// 戦闘訪問中は戦闘を優先させる
				if (myAppData.IsBattleMode()) {
					// Non-visitors in battle or raid mode skip the timed walk/wait switching so
					// those modes control animation.
					return;
				}

				// 災害時は災害のアニメーションを優先させる
				if (myAppData.IsRaidMode()) {
					return;
				}
			}

			// 敵は外部でアニメーションを処理
			if (isEnemy) {
				return;
			}

			// 次のアニメーションを再生するフラグが立ってたらアニメーションを再度再生
			if (isNextAnimation && animationTime > 0f) {
				// When the timer runs out, a moving avatar switches to wait and a standing one to
				// walk; both calls pass true and set a new random time, so the cycle repeats.
				animationTime -= Time.deltaTime;
				if (animationTime <= 0f) {
					if (isMove) {
						PlayAnimation("wait", true, 1f, WrapMode.Loop);
					}
					else {
						PlayAnimation("walk", true, 1f, WrapMode.Loop);
					}
				}
			}
		}
	}

	/// <summary>
	/// エレベータに乗る
	/// </summary>
	public void ElvRide() {
		// PlayAnimation clears isMove, and isInElevator stops Update from running battle logic;
		// the root offset is reset while riding.
		PlayAnimation("wait_EV", false, 1f, WrapMode.Loop);
		isInElevator = true;
		rootTransform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// エレベータから降りる
	/// </summary>
	public void ElvGetDown()
	{
		// Walking resumes with timed switching; X and Y are kept and only Z moves to the avatar's
		// floor line, which also updates FloorMoveLine.
		PlayAnimation("walk", true, 1f, WrapMode.Loop);
		isInElevator = false;
		if (mAvatarData != null)
		{
			// アバターをライン状に移動させる
			Vector3 moveLine = GetFloorMoveLine(mAvatarData.LocalOrderInFloor);

			// スケジュール状に進んでいってZ座標を変更する
			SetPosition(myTransform.localPosition.x, myTransform.localPosition.y, moveLine.z);
		}
	}

	/// <summary>
	/// 見学終了
	/// </summary>
	public void EndVisit() {
		// Walks without timed switching, then overrides the walk speed PlayAnimation set with the
		// High tension speed using the false flag.
		PlayAnimation("walk", false, 1f, WrapMode.Loop);
		if (purchaseIcon != null) {
			purchaseIcon.Display();
		}
		moveSpeed = GameParameter.AvatarSpeed((int)Tension.High, false);
	}

	/// <summary>
	/// フロア内の戦闘参加状態に初期化する
	/// </summary>
	private void BattleSetting() {
		// フロア上に降りたっている係員は位置をフロアの左端へ移動して待機させる
		Vector3 moveLine = new Vector3(-0.25f, myTransform.localPosition.y, myTransform.localPosition.z);
		// Staff line up from X -0.25 in steps of 0.1 by floor order, so order 3 stands at 0.05;
		// the attack speed is cached and facing set right before isBattle is raised.
		moveLine.x += 0.1f * mAvatarData.LocalOrderInFloor;
		SetPosition(moveLine);

		// 待機させる
		PlayAnimation("wait", false, 1f, WrapMode.Loop);

		// アクションスピード
		attackAnimSpeed = GetAttackSpeed();

		// 右向きにする
		SetDirection((int)EAvatarDirection.eRight);

		// 戦闘中にする
		isBattle = true;
	}

	/// <summary>
	/// フロア内の戦闘処理
	/// </summary>
	private void Battle() {
		// 敵が出現していない or 攻撃対象が死亡していたらアニメーションを止める
		EnemyController enemy = BattleController.Instance.Enemy;
		// With no enemy, every state is left unchanged.
		if (enemy == null) {
			return;
		}

		// 死ぬ or 死んだ
		if (enemy.IsDead) {
			// 攻撃開始中なら待機中へ
			if (btState == (int)BattleCtrlData.AttackState.AttackStart) {
				// A dead enemy ends an attack in progress; an avatar already waiting is left
				// alone.
				PlayAnimation("wait", false, 1f, WrapMode.Loop);
				btState = (int)BattleCtrlData.AttackState.Ready;
			}
			return;
		}

		// Y座標の位置（左から右へ進む）
		float height = 0f;
		float top = 0f;
		float bottom = 0f;
		float battleWait = 0f;

		// Attacks are only evaluated while the enemy is moving.
		if (!enemy.IsMove) {
			return;
		}

		// AttackRect fills all four values by reference; only top and bottom are used here.
		enemy.AttackRect(ref height, ref top, ref battleWait, ref bottom);
		// World Y is compared because the enemy's band is given in world terms across floors.
		Vector3 myPos = myTransform.position;
		string attackName = "attack00";

		// 攻撃準備中の場合
		if (btState == (int)BattleCtrlData.AttackState.Ready) {
			// 攻撃命中予想位置に来ていたら攻撃開始
			if (myPos.y <= top && myPos.y >= bottom) {
				// In Ready, an attack starts when world Y lies within the band, both ends
				// included, and plays once at the cached attack speed.
				PlayAnimation(attackName, false, attackAnimSpeed, WrapMode.Once);
				btState = (int)BattleCtrlData.AttackState.AttackStart;
			}
		}
		// 攻撃開始中の場合
		else if (btState == (int)BattleCtrlData.AttackState.AttackStart) {
			// 攻撃中に命中予想位置から外れたら終了
			if (myPos.y < top && myPos.y > bottom) {
				if (!myAnimation.IsPlaying(attackName)) {
					PlayAnimation(attackName, false, attackAnimSpeed, WrapMode.Once);
				}
			}
			else {
				if (!myAnimation.IsPlaying(attackName)) {
					// 攻撃アニメーション終了中に命中予想位置から外れたら待機へ
					PlayAnimation("wait", false, 1f, WrapMode.Loop);
					btState = (int)BattleCtrlData.AttackState.Ready;
				}
			}
		}
	}

  /// <summary>
  /// 戦闘モード終了時の初期化処理
  /// </summary>
	private void BattleEnd() {
		// 戦闘中を解除する
		isBattle = false;
		// Passing true to PlayAnimation brings back the timed walk/wait cycle.
		btState = (int)BattleCtrlData.AttackState.Ready;

		// 待機させる
		PlayAnimation("wait", true, 1f, WrapMode.Loop);
	}

	/// <summary>
	/// アニメーションスピード取得
	/// </summary>
	private float GetAttackSpeed() {
		// Speed is 0.2 + 0.2 × workParam: jobless staff use 3 and get 0.8, Food 2 gives 0.6, and
		// no matching commercial floor gives 0.2.
		float workParam = 0f;

		// 無職の係員の攻撃アニメーションスピードは最大値で戦闘させる
		if (mAvatarData.IsJobless()) {
			workParam = 3f;
		}
		// 職場のアクションスピードから0.2f ~ 0.8fをアニメーションスピードとする
		else {
			// 商業フロアなら業態でパラメータを取る。※商業フロア以外はありえない
			FloorData floorData = FloorManager.GetFloorData(mAvatarData.WorkFloor);
			// A missing or non-commercial work floor, or an unlisted industry type, leaves
			// workParam 0.
			if (floorData != null && floorData.IsCommercial()) {
				switch (floorData.IndustryType) {
					// 飲食業
				case (int)Constants.EIndustryType.eFood:
					workParam = (float)mAvatarData.Food;
					break;
					// 娯楽業
				case (int)Constants.EIndustryType.eEntertainment:
					workParam = (float)mAvatarData.Entertainment;
					break;
					// サービス業
				case (int)Constants.EIndustryType.eService:
					workParam = (float)mAvatarData.Service;
					break;
					// 小売業
				case (int)Constants.EIndustryType.eRetail:
					workParam = (float)mAvatarData.Retail;
					break;
				default:
					break;
				}
			}
		}

		float temp = 0.2f + 0.2f * workParam;

		return temp;
	}

	/// <summary>
	/// ラベル - 攻撃エフェクト
	/// </summary>
	private void ThrowBullet() {
        if (myAppData.IsPause)
        {
            return;
        }

		// 攻撃対象にする弾丸の作成
		GameObject blt = BulletSpawner.Create((int)SpecialAreaConst.eForceFieldProperty.ePunish, (int)SpecialAreaConst.eForceFieldEmployer.eBad);
		if (blt != null) {
			BulletController bc = blt.GetComponent<BulletController>();
			if (bc != null) {
				// Jobless staff fire level 1 bullets without shop data; others take the work
				// floor's level and shop.
				int level = 1;
				if (mAvatarData.IsJobless()) {
				}
				else {
					FloorData floor = FloorManager.GetFloorData(mAvatarData.WorkFloor);
					level = floor.Level;
					bc.SetShopData(ShopLibrary.GetData(floor.FloorId), mAvatarData.LocalOrderInFloor);
				}

				// Damage is (int)(10 × (1 + 0.2 × (level − 1))): level 1 gives 10, level 6 gives
				// 20. The bullet then starts at this avatar's world position on its drawing floor,
				// at a tension-based speed.
				float power = 1f + 0.2f * (level - 1);
				int attackDamage = (int)(10 * power);

				// 現在の座標で弾丸の初期化
				bc.InitSetting(mAvatarData.DrawingFloor, attackDamage, myTransform.position, GetTensionBulletSpeed());

				// 攻撃SE
				CrazyTower.PlaySE_AttackAvatar();
			}
		}
	}

	/// <summary>
	/// 係員テンションを更新
	/// </summary>
	public void UpdateTension()
	{
		// UpdateTension, SuperHighTension and TensionDown forward to the avatar data and need
		// mAvatarData to be set.
		mAvatarData.UpdateTension();
	}

	/// <summary>
	/// クレイジーモードの気分にさせる
	/// </summary>
	public void SuperHighTension()
	{
		mAvatarData.SuperHighTension();
	}

	/// <summary>
	/// テンションを下げる
	/// </summary>
	public void TensionDown()
	{
		mAvatarData.TensionDown();
	}

	/// <summary>
	/// テンションに基づいた弾丸のスピードを取得
	/// </summary>
	/// <returns>The tension bullet speed.</returns>
	private float GetTensionBulletSpeed() {
		float bulletSpeed = 1f;
		// Higher tension gives a smaller value: Low 2, Normal 1.5, High 1, Crazy 0.8; any other
		// tension keeps 1.
		switch (mAvatarData.Tension) {
		case (int)Tension.Low:
			bulletSpeed = 2f;
			break;
		case (int)Tension.Normal:
			bulletSpeed = 1.5f;
			break;
		case (int)Tension.High:
			bulletSpeed = 1f;
			break;
		case (int)Tension.Crazy:
			bulletSpeed = 0.8f;
			break;
		}
		return bulletSpeed;
	}

	/// <summary>
	/// ヒットメソッドを呼び出す
	/// </summary>
	public void OnHitEffect() {
		// Nothing happens unless a callback has been assigned.
		if (onHitEffect != null) {
			onHitEffect();
		}
	}

	/// <summary>
	/// 左前足と右前足が入れ替わるアイテムの入れ替え
	/// </summary>
	/// <param name="eAvatarDirection">右方向か左方向か</param>
	public void FlipReserve(EAvatarDirection eAvatarDirection) {
		// Uses this avatar's own data; a null value makes the overload below return at once.
		FlipReserve(eAvatarDirection, this.mAvatarData);
	}

	/// <summary>
	/// 左前足と右前足が入れ替わるアイテムの入れ替え (来館者用。アバターデータが必要なので)
	/// </summary>
	/// <param name="eAvatarDirection">右方向か左方向か</param>
	/// <param name="avatarData">アバターデータ</param>
	public void FlipReserve(EAvatarDirection eAvatarDirection, AvatarData avatarData) {
		if (avatarData == null) {
			return;
		}
		// The body is swapped only when its reverse id passes IsReverse: facing left uses the
		// reversed body with "Deco_Air" as the second sprite, and facing right restores BodyId and
		// BodyId2.
		string bodyIdReverse = avatarData.BodyIdReverse;

		// アバターの本体は 反転 OR partsPathFormat によって制御
		if (IsReverse(bodyIdReverse)) {
			// 左方向へ
			if (eAvatarDirection == EAvatarDirection.eLeft) {
				SetSpriteBody(bodyIdReverse, "Deco_Air");

			// 右方向へ
			} else {
				SetSpriteBody(avatarData.BodyId, avatarData.BodyId2);
			}
		}

		// 左方向へ
		if (eAvatarDirection == EAvatarDirection.eLeft) {
			// Each weapon or decoration with a valid reverse id gets its reversed sprite when
			// facing left.
			if (IsReverse(avatarData.WeaponLReverse)) {
				SetSpriteWeaponL(avatarData.WeaponLReverse);
			}
			if (IsReverse(avatarData.WeaponRReverse)) {
				SetSpriteWeaponR(avatarData.WeaponRReverse);
			}
			if (IsReverse(avatarData.DecoHReverse)) {
				SetSpriteDecoH(avatarData.DecoHReverse);
			}
			if (IsReverse(avatarData.DecoBReverse)) {
				SetSpriteDecoB(avatarData.DecoBReverse);
			}

		// 右方向へ
		} else {
			// Facing right restores the normal sprite, but only for items whose reverse id is
			// valid, so items without a reverse id are never touched.
			if (IsReverse(avatarData.WeaponLReverse)) {
				SetSpriteWeaponL(avatarData.WeaponL);
			}
			if (IsReverse(avatarData.WeaponRReverse)) {
				SetSpriteWeaponR(avatarData.WeaponR);
			}
			if (IsReverse(avatarData.DecoHReverse)) {
				SetSpriteDecoH(avatarData.DecoH);
			}
			if (IsReverse(avatarData.DecoBReverse)) {
				SetSpriteDecoB(avatarData.DecoB);
			}
		}
	}
}
