/*
 * Runs one floor of a tower scene. Awake finds the floor's child sprites and labels. Setup, or
 * SetupFriendFloor for a read-only friend view, then fills them from FloorData and ShopData. After
 * that, Update polls FloorManager for the same floor number each frame to refresh icons, the
 * button state and sales. A commercial floor moves each of its four items through stocking
 * (StartDeliverItem, timed by UIElapsedTime and ended by EndDeliverItem), selling (StartSellItem,
 * then Visitor coroutines that spend Sales and add coins) and sell-out (EndSellItem); a
 * residential floor shows its occupancy and spawns a robot. UpdateToDo recomputes the alert icon
 * and the to-do entry after these state changes, and most changes are written back through
 * CrazyTowerDatabaseHelper for the current dimension. InitSetting has to run before most other
 * members, because mFloor and the mFloorData snapshot are set there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// フロア制御コンポーネント.
/// </summary>
public class FloorController : MonoBehaviour
{
	// 座標.
	protected Transform myTransform;

	// アプリケーションデータ.
	protected ApplicationData myAppData;

	// ショップSprite.
	protected tk2dSprite floorSprite;

	// フロア表示テキスト(店の名前、フロア番号).
	protected SpriteText floorSptiteText;

	// エレベータスペース上のフロア表示テキスト.
	protected SpriteText floorName;

	// フロアボタン.
	protected UIButton mFloorButton = null;

	// エレベータスペースのテクスチャ.
	protected tk2dSprite elvSpaceSprite;

	// フロアがセットアップされているかどうか.
	protected bool isSetup;

	// カリング情報.
	protected CullingPoint cullingPoint;

	//収容可能人数残り
	private tk2dSprite stayFrameSprite;
	//収容可能人数
	private SpriteText nowStayNumLabel;
	//収容可能人数残り
	private SpriteText maxStayNumLabel;

	// シャッターオブジェクト.
	public Shutter shutter;

	// 警告アイコン.
	public tk2dSprite alertIcon;
	/// <summary>
	/// Sprite ids for the alert icon's "stock" and "sellout" frames, looked up once in Awake so
	/// UpdateToDo can switch frames by id; they keep the int default 0 when alertIcon is
	/// unassigned.
	/// </summary>
	private int stockSpriteId;
	private int selloutSpriteId;
	/// <summary>
	/// Alert visibility saved by BattleSetting and restored by BattleEnd; SettingAlertIcon(int)
	/// also uses it once, keeping the icon hidden and then clearing the flag.
	/// </summary>
	private bool isHiddenAlertIcon;

	// 経過時間ホルダ.
	protected UIElapsedTime uiElapsedTime;

	// 看板のスプライト.
	protected tk2dSprite mSignboardHanging;
	// 看板のスプライトに表示するキャラクター.
	protected SpriteText mSignboardHangingLabel;

	// 商店データ.
	private ShopData mShopData;

	// ビルのフロア数.
	protected int mFloor;
	// 表示フロア数.
	private int mDispFloor;

	// フロアデータ.
	protected FloorData mFloorData;

	// 入荷し終わる時刻.
	private System.DateTime deliveryEndTime;

	// SS
	protected float width;
	/// <summary>
	/// Filled by GetSpriteSize from the floor sprite's mesh; both stay 0 unless InitSprite(true) or
	/// GetSpriteSize is called.
	/// </summary>
	protected float height;

	// フロア設定終了後の初期売り物フラグ.
	private bool isFirstSale = false;

	// イベント情報.
	private EventParameter eventParam = null;
	// 店舗の赤い看板の文言.
	public SpriteText signboardLabel;
	// 宝石部分のフレーム.
	private tk2dSprite jewelFrame;
	// 宝石のアイコン.
	private tk2dSprite jewelIcon;
	// 宝石の数.
	private SpriteText jewelLabel;
	// フロアポップアップ.
	protected UIPopUpMenu mPopup = null;
	// 戦闘中かどうか.
	private bool isBattle = false;
	// ロボット.
	private RobotController robot = null;

	// レベル.
	public SpriteText levelLabel;
	/// <summary>
	/// levelLabel and levelFrame are shown and hidden together by HideFloorLevel, which uses both
	/// without null checks, so both must be assigned before UpdateDiscountRate or DeleteShop runs.
	/// </summary>
	public tk2dSprite levelFrame;
	// 割引率.
	private int discountRateValue;
	// 経営メニュー.
	private bool isOpenCrazyMenu;
	// 一時停止中に建築完了していた際にポップアップを表示するか.
	private bool isSuspendPopUp;

	// フレンドタワーかどうか
	protected bool isFriendTower;

	/// <summary>
	/// 売り物アイコン.
	/// </summary>
	public tk2dSprite[] goodsIcon = new tk2dSprite[4];
	/// <summary>
	/// Both icon arrays are indexed by item slot 0 to 3, the same slots as ItemStatus, Sales and
	/// WorkList checks in the floor data; slot 3 is the item the crazy menu unlocks rather than a
	/// clerk.
	/// </summary>
	public tk2dSprite[] goodsStateIcon = new tk2dSprite[4];
	// 売り物ステータス.
	private int[] goodsState = new int[4];
	// ミッションID.
	private int missionId = -1;
	// 経営メニューID.
	private string cmId = string.Empty;
	/// <summary>
	/// cmId is item 3's id from the shop data, and cmIndex is the index MissionLibrary writes back
	/// by ref for it; both are reset by InitSetting, and CheckOpenCrazyMenu does nothing while
	/// missionId or cmIndex is negative.
	/// </summary>
	private int cmIndex = -1;

	// 状態判定すべきビジター.
	private bool[] isNextVisitor = new bool[]{ true, true, true, true };
	// the visitor on its way for each item, stopped when the item sells out.
	private IEnumerator[] visitors = new IEnumerator[4];
	// 売り切れ状態リスト
	private int[] sellList = new int[]{0, 0, 0, 0};

	/// <summary>
	/// Last values written to the occupancy labels, so HideResidentialInfo rewrites text and starts
	/// the pop animation only when a count changes; InitSetting resets both to -1 so the next real
	/// value is always written.
	/// </summary>
	private int preStayNum = -1;
	private int preStayMax = -1;

	/// <summary>
	/// Timer frame and label created by QuickSelling; Update counts the floor's SellQuickTime down
	/// into the label and destroys the frame once it goes below zero.
	/// </summary>
	private tk2dSprite mQuickSellTimeFrame;
	private SpriteText mQuickSellTimeLabel;

	/// <summary>
	/// value_speed is the box's horizontal speed in world units per second in SalesStartProduction,
	/// and value_a is the fixed x² coefficient of its parabola; being negative, it bends the path
	/// upward between the alert icon and the goods icon.
	/// </summary>
	private float value_speed = 1.5f;
	private float value_a = -0.5f;

	/// <summary>
	/// GameObject.
	/// </summary>
	/// <value>The floor game object.</value>
	public GameObject FloorGameObject {
		get { return this.gameObject; }
	}

	/// <summary>
	/// transform.
	/// </summary>
	/// <value>The floor transform.</value>
	public Transform FloorTransform {
		get { return myTransform; }
	}

	/// <summary>
	/// 親オブジェクトを設定.
	/// </summary>
	/// <param name="_parent">parent.</param>
	public void SetParent(Transform _parent)
	{
		myTransform.parent = _parent;
	}

	/// <summary>
	/// 座標.
	/// </summary>
	/// <value>The position.</value>
	public Vector3 Position {
		get { return myTransform.position; }
		set { myTransform.position = value; }
	}

	/// <summary>
	/// ローカル座標.
	/// </summary>
	/// <value>The local position.</value>
	public Vector3 LocalPosition {
		get { return myTransform.localPosition; }
		set { myTransform.localPosition = value; }
	}

	/// <summary>
	/// フロア名を取得.
	/// </summary>
	/// <value>The name of the floor.</value>
	public string FloorName {
		// Returns an empty string when Awake found no "FloorName" child.
		get {
			if (floorName != null) {
				return floorName.text;
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// カラー付きフロア名を取得.
	/// </summary>
	/// <value>The name of the color floor.</value>
	public string ColorFloorName {
		get {
			string result = string.Empty;
			if (floorName != null) {
				// Prefixes the industry colour string and appends "[#FFFFFF]" so that text after
				// the name returns to white; it reads mShopData, so it needs InitSetting(floor,
				// sd) or SetupFriendFloor to have run first.
				result = string.Format("{0:S}{1:S}[#FFFFFF]", mShopData.IndustryColor.ToString(), floorName.text);
			}
			return result;
		}
	}

	/// <summary>
	/// フロアネームを設定.
	/// </summary>
	/// <param name="_name">name.</param>
	/// <param name="col">Col.</param>
	public void SetFloorName(string _name, Color col)
	{
		// Does nothing when the FloorName label is missing, so callers need no null check.
		if (floorName != null) {
			floorName.color = col;
			floorName.Text = _name;
		}
	}

	/// <summary>
	/// 収容人数情報表示非表示
	/// </summary>
	/// <param name="isHidden">表示非表示</param>
	private void HideResidentialInfo(bool isHidden, int now = -1, int max = -1, bool isProduction = false)
	{
		// The frame and both labels always take the given visibility, but text only changes for a
		// real and new value: with preStayNum 2, a call with now = 3 writes "3" and stores 3,
		// while a second call with 3 leaves the text alone and starts no animation.
		if (stayFrameSprite != null) {
			stayFrameSprite.Hide (isHidden);
		}

		if (nowStayNumLabel != null && maxStayNumLabel != null) {
			nowStayNumLabel.Hide (isHidden);
			maxStayNumLabel.Hide (isHidden);

			// now = -1 (the default) only toggles visibility; the pop animation starts only when
			// the count changed and isProduction is set.
			if(now >= 0 && preStayNum != now){
				nowStayNumLabel.Text = now.ToString ();
				preStayNum = now;

				if(isProduction){
					StartCoroutine(StayNumProduction(now));
				}
			}

			// A max of 0 or the default -1 leaves the capacity label unchanged.
			if(max > 0 && preStayMax != max){
				maxStayNumLabel.Text = max.ToString ();
				preStayMax = max;
			}

		}
	}

	/// <summary>
	/// Scales the current-occupancy label from 8 down to 1 over 0.4 seconds; after 0.2 s the scale
	/// is 8 + (1 - 8) × 0.5 = 4.5, and because Lerp clamps t at 1, the last step sets exactly 1 and
	/// ends the loop.
	/// </summary>
	private IEnumerator StayNumProduction(int num){
		float deltaTime = 0;
		float scale = 8;
		while(scale > 1){
			scale = Mathf.Lerp (8.0f, 1.0f, deltaTime / 0.4f);
			nowStayNumLabel.transform.localScale = Vector3.one * scale;
			deltaTime += Time.deltaTime;
			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// 商売情報表示非表示
	/// </summary>
	/// <param name="isHidde">表示非表示</param>
	private void HideCommercialInfo(bool isHidde)
	{
		// Setting goodsState to -1, a value no item status takes, makes the next SettingGoodsIcon
		// call for each slot see a change and show the state icon again.
		for (int i=0; i<4; i++) {
			if (goodsStateIcon[i] != null) {
				goodsStateIcon[i].Hide (isHidde);
			}
			if (goodsIcon[i] != null) {
				goodsIcon[i].Hide (isHidde);
			}
			goodsState [i] = -1;
		}
	}

	/// <summary>
	/// ミッションIDを取得.
	/// </summary>
	/// <value>The mission id.</value>
	public int MissionId {
		get {
			return missionId;
		}
	}

	/// <summary>
	/// クレイジーメニューIDを取得.
	/// </summary>
	/// <value>The crazy menu identifier.</value>
	public string CrazyMenuId {
		get {
			return cmId;
		}
	}

	/// <summary>
	/// クレイジーメニューインデックスを取得.
	/// </summary>
	/// <value>The index of the crazy menu.</value>
	public int CrazyMenuIndex {
		get {
			return cmIndex;
		}
	}

	/// <summary>
	/// フロア番号取得.
	/// </summary>
	/// <value>The floor.</value>
	public int Floor {
		get {
			return mFloor;
		}
	}

	/// <summary>
	/// 画面表示フロア番号取得.
	/// </summary>
	/// <value>The disp floor.</value>
	public int DispFloor {
		get {
			return mDispFloor;
		}
	}

	/// <summary>
	/// Only commercial floors react: the floor data is switched into quick selling, and a timer
	/// prefab from Resources is placed under the floor at a fixed local offset for Update to count
	/// down.
	/// </summary>
	public void QuickSelling(float time = 30){
		if (mFloorData != null && mFloorData.IsCommercial()) {
			CommercialFloorData data = (CommercialFloorData)mFloorData;
			data.QuickSelling (time);

			GameObject obj = Instantiate (Resources.Load ("FloorsRes/QuickSellTime")) as GameObject;
			if (obj != null) {
				obj.transform.parent = myTransform;
				obj.transform.localPosition = new Vector3(-0.05f, 0.355f, -0.05f);
				mQuickSellTimeFrame = obj.GetComponent<tk2dSprite>();
				mQuickSellTimeLabel = obj.transform.Find ("Label").GetComponent<SpriteText> ();

			}
		}
	}

	/// <summary>
	/// フロアレベル表示非表示設定
	/// </summary>
	/// <param name="isHidden">表示非表示</param>
	private void HideFloorLevel(bool isHidden)
	{
		levelLabel.Hide (isHidden);
		levelFrame.Hide (isHidden);
	}

	/// <summary>
	/// 割引率を取得.
	/// </summary>
	/// <value>The discount rate value.</value>
	public int DiscountRate {
		get { return discountRateValue; }
	}

	/// <summary>
	/// 経営メニュー開いているかチェック.
	/// </summary>
	/// <value><c>true</c> if this instance is open crazy menu; otherwise, <c>false</c>.</value>
	public bool IsOpenCrazyMenu {
		get {
			return isOpenCrazyMenu;
		}
		set {
			isOpenCrazyMenu = value;
		}
	}

	/// <summary>
	/// Sprite 初期化.
	/// </summary>
	/// <param name="getSize">If set to <c>true</c> get size.</param>
	protected void InitSprite(bool getSize = false)
	{
		// フロア画像を取得.
		floorSprite = this.GetComponent<tk2dSprite>();
		// Uses a tk2dSprite on the floor object itself when there is one, and otherwise the
		// "FloorSprite" child, the same child Awake searches for the CullingPoint.
		if (floorSprite == null) {
			Transform obj = myTransform.Find ("FloorSprite");
			if (obj != null) {
				floorSprite = obj.GetComponent<tk2dSprite>();
			}
		}

		if (getSize) {
			GetSpriteSize();
		}
	}

	/// <summary>
	/// スプライトのサイズを取得
	/// </summary>
	protected void GetSpriteSize()
	{
		// サイズ取得.
		if (floorSprite != null) {
			// Writes the mesh size into the width and height fields by ref; they are unchanged
			// when there is no floor sprite.
			floorSprite.GetMeshSize (ref width, ref height);
		}
	}

	/// <summary>
	/// ボタン初期化.
	/// </summary>
	/// <param name="w">The width.</param>
	/// <param name="h">The height.</param>
	protected void InitButton(float w, float h)
	{
		// Sizes the floor button and sets its local y to half the height, keeping x and z; for h =
		// 2 the button ends up at y = 1.
		if (mFloorButton != null) {
			mFloorButton.Setup (w, h);
			Vector3 pos = mFloorButton.transform.localPosition;
			pos.y = h / 2;
			mFloorButton.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// 起動時処理.
	/// </summary>
	protected virtual void Awake()
	{
		// 座標取得.
		myTransform = this.transform;

		// テクスチャ初期化.
		InitSprite ();

		// アプリケーションデータ取得.
		myAppData = ApplicationDataManager.AppData;

		// フロアボタン.
		if (mFloorButton == null) {
			// Each child lookup in Awake runs only while its field is still null, so a value
			// already assigned before Awake is kept; a missing child just leaves the field null,
			// and later code null-checks most of these fields.
			Transform obj = myTransform.Find ("FloorButton");
			if (obj != null) {
				mFloorButton = obj.GetComponent<UIButton>();
			}
		}

		// エレベータスペースを取得.
		if (elvSpaceSprite == null) {
			Transform obj = myTransform.Find ("ElvSpace");
			if (obj != null) {
				elvSpaceSprite = obj.GetComponent<tk2dSprite>();
			}
		}

		// エレベータスペース上のフロアテキスト取得.
		if (floorSptiteText == null) {
			Transform obj = myTransform.Find ("ElvSpace/FloorNum");
			if (obj != null) {
				floorSptiteText = obj.GetComponent<SpriteText>();
			}
		}

		// フロアテキスト取得.
		if (floorName == null) {
			Transform obj = myTransform.Find ("FloorName");
			if (obj != null) {
				floorName = obj.GetComponent<SpriteText>();
			}
		}

		// 分かりづらいが、FloorSpriteの中にCullingPointが設置されています.
		if (cullingPoint == null) {
			// Visitor calls cullingPoint.IsVisible() without a null check, so floors that sell
			// items need a CullingPoint on the "FloorSprite" child.
			Transform obj = myTransform.Find ("FloorSprite");
			if (obj != null) {
				cullingPoint = obj.GetComponent<CullingPoint>();
			}
		}

		// 警告アイコン.
		if (alertIcon != null) {
			// スプライトIDを取得しておく.
			stockSpriteId = alertIcon.GetSpriteIdByName("stock");
			// Resolving the two alert frames here lets UpdateToDo and SettingAlertIcon switch
			// frames by id.
			selloutSpriteId = alertIcon.GetSpriteIdByName("sellout");
		}

		// 経過時間ホルダ.
		if (uiElapsedTime == null) {
			Transform obj = myTransform.Find ("ElapsedTime");
			if (obj != null) {
				uiElapsedTime = obj.GetComponent<UIElapsedTime>();
			}
		}

		// 看板.
		if (mSignboardHanging == null) {
			Transform obj = myTransform.Find ("SignboardHanging");
			if (obj != null) {
				mSignboardHanging = obj.GetComponent<tk2dSprite>();
			}
		}

		// 看板の文字.
		if (mSignboardHangingLabel == null) {
			Transform obj = myTransform.Find ("SignboardHanging/Label");
			if (obj != null) {
				mSignboardHangingLabel = obj.GetComponent<SpriteText>();
			}
		}

		// 宝石枠フレーム.
		if (jewelFrame == null) {
			Transform obj = myTransform.Find ("QuickFrame");
			if (obj != null) {
				jewelFrame = obj.GetComponent<tk2dSprite>();
			}
		}

		// 宝石アイコン.
		if (jewelIcon == null) {
			Transform obj = myTransform.Find ("QuickFrame/JewelIcon");
			if (obj != null) {
				jewelIcon = obj.GetComponent<tk2dSprite>();
			}
		}

		// 宝石の数.
		if (jewelLabel == null) {
			Transform obj = myTransform.Find ("QuickFrame/JewelNum");
			if (obj != null) {
				jewelLabel = obj.GetComponent<SpriteText>();
			}
		}

		//収容可能人数枠フレーム.
		if (stayFrameSprite == null) {
			Transform obj = myTransform.Find ("ElvSpace/StayFrame");
			if (obj != null) {
				stayFrameSprite = obj.GetComponent<tk2dSprite> ();
			}
		}

		//収容人数表示オブジェクト取得
		if (maxStayNumLabel == null) {
			Transform obj = myTransform.Find ("ElvSpace/StayFrame/MaxStayNum");
			if (obj != null) {
				maxStayNumLabel = obj.GetComponent<SpriteText> ();
			}
		}

		//収容人数表示オブジェクト取得
		if (nowStayNumLabel == null) {
			Transform obj = myTransform.Find ("ElvSpace/StayFrame/NowStayNum");
			if (obj != null) {
				nowStayNumLabel = obj.GetComponent<SpriteText> ();
			}
		}

		// セットアップフラグを初期化.
		isSetup = false;
	}

	/// <summary>
	/// Unity calls Start after Awake and before the first Update; friend-tower floors keep their
	/// goods icons as SetupFriendFloor left them.
	/// </summary>
	void Start()
	{
		if (isFriendTower) {
			return;
		}
		// ショップオブジェクト作成後アクティブなのでここで呼ぶ
		HideCommercialInfo (true);
	}


	//-------------------------------------------------------------------------
	/// <summary>
	/// フロア設定
	/// </summary>
	/// <param name="floor"></param>
	public virtual void InitSetting(int floor)
	{
		// Restarts per-floor bookkeeping for a new floor number: mission and crazy-menu ids go
		// back to "none", the tap handler is wired, occupancy is hidden, and mFloorData is fetched
		// once. IsDelivering, IsOnSale and similar checks later read this snapshot, while other
		// methods call FloorManager.GetFloorData again each time.
		mFloor = floor;
		missionId = -1;
		cmId = string.Empty;
		cmIndex = -1;

		// フロアタッチイベント設定.
		if (mFloorButton != null) {
			// The button calls back by method name, so the string must match TapFloorButton,
			// including in overriding subclasses.
			mFloorButton.scriptWithMethodToInvoke = this;
			mFloorButton.methodToInvoke = "TapFloorButton";
		}

		// 収容人数表示非表示
		HideResidentialInfo (true);

		// Resetting after hiding guarantees that the next SettingResidential writes both numbers
		// even if they equal the previous floor's.
		preStayMax = -1;
		preStayNum = -1;

		// Snapshot read by the Is* checks, ShorteningDelivering, ShorteningSellItem, RandomQuick,
		// TapFloorButton and the type checks.
		mFloorData = FloorManager.GetFloorData(mFloor);
	}

	/// <summary>
	/// フロア番号、ショップデータ設定.
	/// </summary>
	/// <param name="floor">Floor.</param>
	/// <param name="sd">Sd.</param>
	public void InitSetting(int floor, ShopData sd)
	{
		// Adds the shop data on top of the floor-only setup; sd and its item 3 must be non-null,
		// because item 3's id becomes cmId and looks up the crazy-menu mission.
		InitSetting (floor);
		mShopData = sd;

		// missionId stays -1 when MissionLibrary returns no mission, which keeps
		// CheckOpenCrazyMenu from querying the database.
		ItemData itemData = mShopData.GetItemData (3);
		cmId = itemData.Id;
		MissionData missionData = MissionLibrary.GetDataForCrazyMenuName (itemData.Id, ref cmIndex);
		if (missionData != null) {
			missionId = missionData.Id;
		}
	}

	/// <summary>
	/// エントランス用のフロア表示名をセットアップ (ポップアップなどで使用するので1フロアUi側では使わないように).
	/// </summary>
	/// <param name="isFriendFloor">セットするflがフレンド側かどうか.</param>
	public void SetEntranceFloorNumber(bool isFriendFloor = false){
		// Dimension 0 shows 1, and dimension d shows d × 129 + 2, so dimension 2 shows 260; the
		// friend view uses FriendDimension, the own tower CurrentDimension.
		if (isFriendFloor) {
			// entranceからのフロア表示名をセットアップ,	
			if (MoveTowerDimension.Instance.FriendDimension == 0) {
				mDispFloor = 1;
			}
			else {
				mDispFloor = MoveTowerDimension.Instance.FriendDimension * 129 + 2;
			}
			if(floorSptiteText != null)
				floorSptiteText.Text = mDispFloor.ToString();

		} else {
			// entranceからのフロア表示名をセットアップ,	
			if (MoveTowerDimension.Instance.CurrentDimension == 0) {
				mDispFloor = 1;
			}
			else {
				mDispFloor = MoveTowerDimension.Instance.CurrentDimension * 129 + 2;
			}
			if(floorSptiteText != null)
				floorSptiteText.Text = mDispFloor.ToString();
		}
	}

	/// <summary>
	/// フロアデータ、ショップデータを使用してフロアをセットアップ.
	/// </summary>
	/// <param name="floor">フロア番号</param>
	/// <param name="fd">フロアデータクラス</param>
	/// <param name="sd">ショップデータクラス</param>
	public void Setup(int floor, FloorData fd, ShopData sd)
	{
		// フロアにデータを設定
		InitSetting (floor, sd);

		//-------------------
		// 変数定義.
		//-------------------
		Color c_color = Color.white;
		string floor_name = string.Empty;
		string floor_sprite_name = string.Empty;

		// ディメンジョンごとにフロア表示名を変える
		int adjust = 1;
		if (MoveTowerDimension.Instance.CurrentDimension > 0) {
			adjust = MoveTowerDimension.Instance.CurrentDimension * 129 + 2;
		}
		// The display number is floor + adjust - 10; in dimension 0, floor 15 shows 6, and in
		// dimension 1 (adjust 131), floor 12 shows 133.
		mDispFloor = floor + adjust - 10;

		if (floorSptiteText != null) {
			floorSptiteText.Text = mDispFloor.ToString();
		}
		// The display number is also written into the floor data, and MoveFloorDecide later keeps
		// both in step.
		fd.DispFloor = mDispFloor;

		// 看板の状態をセットアップ.
		SettingSignboardHanging(string.Empty);

		// 警告の消しやり忘れ対策で無条件で消しておく
		alertIcon.Hide (true);

		//-------------------
		// Start.
		//-------------------
		// フロアが工事中か確認.
		if (fd.IsBuilding()) {
			// 終了時刻設定(もう終了時刻を過ぎていたら終了処理も実行される).
			uiElapsedTime.SetEndTime(fd.buildEndTime, this, "EndBuilding", floor);

			// The construction frame is set only while the build timer is still running; the name,
			// object name and hanging sign are set either way.
			if (!uiElapsedTime.IsTimeOver())
			{
				floorSprite.spriteId = floorSprite.GetSpriteIdByName("construction");
			}
			floor_name = LanguageLibrary.GetText("UnderConstruction");
			floor_sprite_name = mDispFloor.ToString() + "construction";

			SettingSignboardHanging (LanguageLibrary.GetText ("BuildingFloor"));
		}
		// フロアが空かチェック(適しないショップタイプにしたら空になる).
		else if (fd.IsEmpty()) {
			floor_name = LanguageLibrary.GetText("EmptyFloor");
			floorSprite.spriteId = floorSprite.GetSpriteIdByName("construction");
			floor_sprite_name = mDispFloor.ToString() + "empty";
		}
		// 商売を行っていればデータからSpriteを作成.
		else {
			// GetSpriteFromCollection switches the existing floorSprite to the shop's collection
			// and returns that same component.
			floorSprite = GetSpriteFromCollection(sd.spriteCollectionName, sd.id);
			c_color = sd.IndustryColor;
			floor_name = sd.GetName(MoveTowerDimension.Instance.CurrentDimension);
			// The GameObject is renamed to the display number plus the shop's nameEn, for example
			// "6" followed by nameEn for display floor 6.
			floor_sprite_name = mDispFloor.ToString() + sd.nameEn;
		}
		// フロア名を設定.
		SetFloorName(floor_name, c_color);

		// Sprite色を戻す.
		floorSprite.color = Color.white;

		// オブジェクト名をセットしておく.
		this.gameObject.name = floor_sprite_name;

		// 店舗の看板をアレする.
		SetupSignBoard (fd);

		// クレイジーメニューが開いているかチェック.
		CheckOpenCrazyMenu();

		// 商業かどうかで表示を変える
		if (fd.IsCommercial()) {
			// 商業フロア.
			CommercialFloorData cfd = (CommercialFloorData)fd;

			// アイテム表示.
			for (int i=0; i<4; i++) {
				bool isHide = (!(cfd.IsSetClerk(i) || i == 3)); // 4つ目のアイテム(レジ)は、クレイジーメニューで装着するのでfalse. StateIconだけ表示する.

				// ホバリング表示アイテム設定.
				SettingGoodsIcon(i, isHide, cfd.ItemStatus[i]);
				// Every goods icon, used or not, gets the shop's image for its slot, so
				// goodsIcon[0..3] must all be assigned.
				goodsIcon[i].spriteId = goodsIcon[i].GetSpriteIdByName(mShopData.GetGoodsImageName(i));

				// 配達中アイテム.
				if (cfd.IsDelivering(i)) {
					// 配達終了時刻.
					deliveryEndTime = cfd.StartTime[i];

					// 経過時間.
					System.TimeSpan timeSpan = deliveryEndTime - System.DateTime.Now;

					// 入荷完了しているかチェック.
					if (System.TimeSpan.Compare(timeSpan, System.TimeSpan.Zero) <= 0) {
						// 終了処理.
						EndDeliverItem(i);
					}
					// 配達中アイテム.
					else {
						// 終了時刻設定.
						uiElapsedTime.SetEndTime(deliveryEndTime, this, "EndDelivering", i);

						// One deliveryEndTime field serves all four slots, so after this loop it
						// holds the end time of the last slot found delivering. Slots whose end
						// time has already passed are finished at once, and the others get a
						// UIElapsedTime callback to EndDelivering.
						SettingSignboardHanging (LanguageLibrary.GetText ("InStockLabel"));
					}
				}
			}
			// 警告アイコン設定.
			UpdateToDo(cfd, -1);
		}
		// 商業でないなら住居.
		else {
			// 収容人数表示.
			SettingResidential (fd);

			// 商売情報表示非表示.
			foreach (tk2dSprite icon in goodsStateIcon) {
				// Residential floors hide every goods state icon, because Update returns before
				// touching them on non-commercial floors.
				if (icon != null) {
					icon.Hide (true);
				}
			}
		}

		// 割引率を更新.
		UpdateDiscountRate();

		// セットアップ終了フラグを設定.
		isSetup = true;
	}

	/// <summary>
	/// ロボットを生成.
	/// </summary>
	private IEnumerator GeneratingRobot(){
		// Only one robot per floor: an existing one ends the coroutine, while a failed load leaves
		// robot null, so a later SettingResidential can try again.
		if (robot != null) {
			yield break;
		}

		string path = string.Format ("P_Avatar:Robo");

		// AssetBundle読み込み
		BriterenPatchManager.Instance.LoadAssetBundleObject (this.gameObject, path);
		// Polls the patch manager once per frame until the bundle for the "P_Avatar:Robo" path is
		// done.
		while (!BriterenPatchManager.Instance.IsDoneAssetBundleObject (path)) {
			yield return new WaitForEndOfFrame ();
		}

		// AssetBundleオブジェクトロード結果チェック
		BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundleObject (path);

		// エラーチェック.
		if(resultCode == BriterenPatchManager.ResultCode.Success){
			// 更新されたパッチファイルから読み込んだ
			GameObject assetObject = BriterenPatchManager.Instance.GetAssetBundleObject (this.gameObject, path) as GameObject;
			// The robot is instantiated at the world origin and then parented to the floor;
			// assigning transform.parent in Unity keeps that world position. It is then
			// initialised with this floor's number.
			if (assetObject) {
				GameObject obj = Instantiate(assetObject, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
				if(obj != null){
					obj.transform.parent = myTransform;

					robot =  obj.GetComponent<RobotController>();
					if(robot != null){
						robot.InitSetting (mFloor);
					}
				}
			}
		}
	}
	/// <summary>
	/// Acts only on a finished residential floor; a null, building or commercial floor leaves the
	/// display untouched.
	/// </summary>
	public void SettingResidential(FloorData fd, bool isProduction = false){
		// nullチェック.
		if (fd == null) {
			return;
		}

		// 工事中ではない && 住居用フロア.
		if (!fd.IsBuilding () && fd.IsResidential ()) {
			ResidentialFloorData data = (ResidentialFloorData)fd;
			// Occupancy is capacity minus blank beds: 4 beds with 1 blank shows 3 against 4.
			int nowStay = data.GetMaxStay () - data.GetBlankBed();

			// 収容人数表示
			HideResidentialInfo (false, nowStay, data.GetMaxStay (), isProduction);

			// Started by name, so a StopCoroutine("GeneratingRobot") call can stop it.
			StartCoroutine("GeneratingRobot");
		}
	}

	/// <summary>
	/// 割引率を計算して更新.
	/// </summary>
	/// <returns>The discount rate.</returns>
	public int UpdateDiscountRate()
	{
		// The rate is built from the floor level plus the skill each worker has for the floor's
		// industry. For example, level 25 gives 25 / 10 = 2 by integer division, and a food floor
		// (IndustryType 1) with workers whose Food is 3 and 5 gives 2 + 3 + 5 = 10.
		int result = 0;

		// フロア取得.
		FloorData data = FloorManager.GetFloorData(mFloor);
		// Without floor data the result is 0 and the level display is left as it was.
		if (data != null) {
			// フロアレベルに応じた値を加算.
			result += data.Level / 10;

			// 商店、フロアなのかをチェック.
			if (data.IsCommercial()) {
				CommercialFloorData commercialData = (CommercialFloorData)data;

				// ワーカーに応じた値を加算.
				for (int i=0; i<commercialData.ParticipantNumber; i++) {
					// Only the first ParticipantNumber entries of WorkList count, and ids without
					// avatar data add nothing.
					string avatarId = commercialData.WorkList[i];
					AvatarData avatarData = AvatarManager.GetAvatarData(avatarId);
					if (avatarData != null) {
						// 店舗ごとの値を取得.
						switch (commercialData.IndustryType) {
						// フードビジネス.
						case 1:
							result += avatarData.Food;
							break;
						// エンタメビジネス.
						case 2:
							result += avatarData.Entertainment;
							break;
						// サービスビジネス.
						case 3:
							result += avatarData.Service;
							break;
						// リテールビジネス.
						case 4:
							result += avatarData.Retail;
							break;
						default:
							break;
						}
					}
				}

				// レベル表示.
				Color colo = mShopData.IndustryColor;
				// The level badge takes the shop's industry colour and appears only for commercial
				// floors; other floors hide it.
				levelLabel.color = colo;
				levelLabel.Text = "Lv " + data.Level;
				HideFloorLevel(false);
			}
			else {
				HideFloorLevel(true);
			}
		}

		// 割り引き率を保持しておく.
		discountRateValue = result;
		return result;
	}

	/// <summary>
	/// 配達終了時刻との差分を取得.
	/// </summary>
	/// <returns>The deliverly remain span.</returns>
	public System.TimeSpan GetDeliverlyRemainSpan()
	{
		// Measured against the single shared deliveryEndTime, so the value is for whichever slot
		// last set it, and it goes negative once that time has passed.
		System.TimeSpan timeSpan = deliveryEndTime - System.DateTime.Now;
		return timeSpan;
	}

	/// <summary>
	/// 指定アイテムの配達状況(0～1)を取得.(配達中以外を選択した時の値は保証しない).
	/// </summary>
	/// <returns>The deliverly remain span.</returns>
	public float GetDeliverlyProgress(int index)
	{
		// 商店以外ではゼロ値.
		FloorData data = FloorManager.GetFloorData(mFloor);
		if (data == null) {
			return 0.0f;
		}
		if (!data.IsCommercial()) {
			return 0.0f;
		}

		// 終了タイマー取得.
		CommercialFloorData cfd = (CommercialFloorData)data;
		// Progress is 1 minus remaining time over the slot's full delivery time: 150 s left of 600
		// gives 1 - 0.25 = 0.75. The remaining time comes from the shared deliveryEndTime, not
		// from the indexed slot, and the value rises above 1 after the end time.
		System.TimeSpan timeSpan = deliveryEndTime - System.DateTime.Now;
		float terminateTime = (float)timeSpan.TotalSeconds;

		// 総時間.
		float totalTime = cfd.GetTimeSecond (index);

		// 経過時間.
		return 1.0f - (terminateTime / totalTime);
	}

	/// <summary>
	/// 配達を即時完了するためのジェエルの数を計算.
	/// </summary>
	/// <returns>The quick delivery jewel.</returns>
	public int CalcQuickDeliveryJewel()
	{
		// 配達終了時刻との差分を取得.
		System.TimeSpan timeSpan = GetDeliverlyRemainSpan();
		// Whole minutes are rounded up when seconds remain: 4 min 10 s gives 4 and then 5, while
		// exactly 4:00 stays 4; sub-second remainders do not count.
		int totalMinute = (int)timeSpan.TotalMinutes;
		// 秒単位で切り上げ.
		if (timeSpan.Seconds > 0) {
			totalMinute++;
		}

		// 配達即時完了に必要な宝石の数を取得.
		int jewel = Mathf.CeilToInt(totalMinute / Constants.JewelValue.DeliverlyTime);
		// After the end time both parts are negative or zero, so the cost is clamped to 0 instead
		// of going negative.
		if (jewel < 0) {
			jewel = 0;
		}

		return jewel;
	}

	/// <summary>
	/// 売りを即時完了するためのジュエルの数を計算.
	/// </summary>
	/// <returns>The quick delivery jewel.</returns>
	public int CalcQuickSaleJewel(int index)
	{
		// 商店かどうか確認.
		FloorData fd = FloorManager.GetFloorData(mFloor);
		if(fd != null && fd.IsCommercial())
		{
			CommercialFloorData cfd = (CommercialFloorData)fd;
			// Commercial floors delegate to the floor data, and every other floor costs 0.
			return cfd.CalcQuickSaleJewel(index);
		}
		return 0;
	}

	/// <summary>
	/// ホバリング表示アイテム設定.
	/// </summary>
	/// <param name="index">Index.</param>
	private void SettingGoodsIcon(int index, bool isHidden, int state=0)
	{
		// The state icon is only ever shown here, and only when the state differs from the last
		// one recorded, so after HideCommercialInfo sets -1 it reappears on the next call. The
		// goods icon is visible only at state 3.
		if (goodsStateIcon [index] != null && goodsIcon [index] != null) {
			if(goodsState[index] != state){
				goodsStateIcon [index].Hide (false);
				goodsState [index] = state;
			}

			if (state == 3) {
				goodsIcon [index].Hide (false);
			} else {
				goodsIcon [index].Hide (true);
			}
		}
	}

	/// <summary>
	/// The open crazy menu.
	/// </summary>
	public bool CheckOpenCrazyMenu()
	{
		// Without a mission or index the method returns false and leaves isOpenCrazyMenu
		// unchanged; otherwise it stores and returns whether the battle record's crazy-menu entry
		// at cmIndex is non-zero.
		if (missionId >= 0 && cmIndex >= 0) {
			// ミッション情報取得.
			BattleScoreData battleScoreData = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo (missionId);
			// 探しているメニューが開いているかチェック.
			if(battleScoreData.getCrazyMenu (cmIndex) != 0){
				isOpenCrazyMenu = true;
				return true;
			}
			isOpenCrazyMenu = false;
		}
		return false;
	}

	/// <summary>
	/// 通常毎フレーム処理.
	/// </summary>
	private void Update()
	{
		// Friend-tower floors run no per-frame logic, and missing or empty floors stop before any
		// battle or sales handling.
		if (isFriendTower) {
			return;
		}
		// フロア等データを取得.
		FloorData fd = FloorManager.GetFloorData(mFloor);
		if (fd == null	||
			fd.IsEmpty()) {
			return;
		}

		// フロアが建築中かどうか
		if (fd.IsBuilding () && jewelLabel != null && !jewelLabel.IsHidden()) {
			// The quick-build jewel cost is refreshed every frame while the jewel label is
			// visible, so the price follows the shrinking build time.
			int jewel = fd.CalcQuickBuildJewel ();
			jewelLabel.Text = jewel.ToString ();
		}

		// 戦闘モードかどうか.
		if (myAppData.IsBattleMode())
		{
			// Battle and raid modes both switch the floor into its battle layout once, using
			// isBattle as the guard, and skip everything below, so no sales advance during a
			// battle.
			if (!isBattle) {
				// 戦闘設定.
				BattleSetting();
			}
			return;
		}
		// レイドモードかどうか.
		if(myAppData.IsRaidMode())
		{
			if (!isBattle) {
				// 戦闘設定.
				BattleSetting();
			}
			return;
		}

		// バトル終了.
		if (isBattle) {
			// The first frame outside battle or raid restores the alert icon, robot and button.
			BattleEnd();
		}

		// フロアボタンの状態を更新.
		UpdateFloorButton();

		// 商業でなければ何もしない.
		if (!fd.IsCommercial()) {
			return;
		}
		CommercialFloorData cfd = (CommercialFloorData)fd;

		// 販売中アイテムの数.
		int index = 0;

		// 全てのビジターが状態を確認したらtrue.
		bool isAllCheck = true;		
		// クレイジーメニューを開いている.
		bool isCM = false;
		// A slot takes part if it has a clerk; slot 3 without a clerk also takes part, but only
		// when an earlier slot had one and the crazy menu is open. With a clerk on slot 0 and the
		// menu open, slot 3 joins; with no clerks at all, slot 3 is hidden even if the menu is
		// open.
		for (int i=0; i<4; i++) {
			// クレイジーメニューの対象でもあるかどうかをチェック.
			if (cfd.IsSetClerk (i) || (isCM && i == 3 && isOpenCrazyMenu)) {
				isCM = true;

				// 売り物の状態を取得.
				int status = cfd.ItemStatus [i];

				// アイテム表示設定.
				SettingGoodsIcon(i, false, status);	

				// Only items in state 3 with stock left go into the candidate list, and index
				// counts them; entries past index keep old values but are never read.
				if(status == 3 && cfd.Sales[i] > 0){
					// 売り物リストを作る
					sellList[index] = i;
					index++;
				}

				// 全てのビジターが状態OKか確認.
				if(!isNextVisitor[i]){
					// While any taking-part slot still has a Visitor running, no new visitor
					// starts, so a floor serves one visitor at a time.
					isAllCheck = false;
				}
			}
			else{
				// 雇われてないビジターを非表示.
				SettingGoodsIcon(i, true);	
			}
		}

		// クイック販売の残り時間.
		if (cfd.IsSellQuick) {
			// The label shows the remaining quick-sell seconds with two decimals before this
			// frame's time is taken off; below zero the mode ends and the timer object created by
			// QuickSelling is destroyed.
			if (mQuickSellTimeLabel != null) {
				mQuickSellTimeLabel.Text = string.Format("{0:f2}", cfd.SellQuickTime);
			}
			cfd.SellQuickTime -= Time.deltaTime;
			if (cfd.SellQuickTime < 0.0f) {
				cfd.IsSellQuick = false;
				Destroy(mQuickSellTimeFrame.gameObject);
				mQuickSellTimeFrame = null;
				mQuickSellTimeLabel = null;
			}
		}

		// リストの数がゼロでなければ.
		if (isAllCheck && index > 0) {
			// Random.Range with ints excludes the upper bound: with items 0 and 2 on sale,
			// sellList starts [0, 2] and r is 0 or 1.
			int r = Random.Range(0, index);
			int n = sellList[r];
				
			isNextVisitor[n] = false;
			// The running enumerator is kept per slot so that EndSellItem and ShorteningSellItem
			// can stop this exact coroutine.
			StartCoroutine(visitors[n] = Visitor(cfd, n));
		}
	}

	private IEnumerator Visitor(CommercialFloorData cfd, int index)
	{
		// One visitor cycle sells one unit. It waits a random delay, spawns an avatar only if the
		// floor is visible, takes one from Sales, adds the unit price, then waits the rest of the
		// cycle before freeing the slot for the next visitor.
		float waitTime = 0.0f;
		// The random lead-in is skipped during quick selling and for the first visitor after
		// StartSellItem, so those appear at once.
		if(!cfd.IsSellQuick && !isFirstSale ){
			// 3秒以下で３秒以内にビジターを出現させるランダム処理
			waitTime = Random.Range (0.0f, FloorManager.Instance.VisitorFrequency - 1.0f);

			if (waitTime > 0.0f) {
				yield return new WaitForSeconds (waitTime);
			}
		}

		// カリングチェック.
		if (cullingPoint.IsVisible ()) {
			// ロード中は待機.
			while (AvatarManager.IsLoading) {
				yield return new WaitForSeconds(0.1f);
			}
			
			// ビジター生成.
			AvatarController avatarCtrl = AvatarManager.Instance.CreateVisitor(mShopData.GetGoodsImageName(index), index == 3);
			// Avatars start at x = -0.25 on one of five move lines (Random.Range(0, 5) gives 0 to
			// 4); a culled floor or a failed spawn still sells the unit below.
			if (avatarCtrl != null) {
				// フロアに生成.
				avatarCtrl.Parent = myTransform;

				// 表示位置を決める. 画面外から湧いて出てくる
				int order = Random.Range(0, 5);
				Vector3 initPos = avatarCtrl.GetFloorMoveLine(order);
				initPos.x = -0.25f;
				avatarCtrl.SetPosition(initPos);
			}
		}

		// 販売数を減らす.
		cfd.Sales[index]--;
		// 売り物終了
		if (cfd.Sales[index] <= 0) {
			// 販売終了処理.
			EndSellItem(index);
		}

		// 単価分のコインを加算.
		int unitPrice = GameParameter.Instance.GoodsUnitPrice(index);
		// The unit price is added after EndSellItem may have run, so the last unit is paid here,
		// and EndSellItem adds no bulk money because Sales is already 0.
		myAppData.AddCoin(unitPrice, false, false);
		
		// 次の販売までの待ち時間.
		if (!cfd.IsSellQuick) {
			// Keeps a full cycle near VisitorFrequency: with a frequency of 3 and a lead-in of 1.2
			// s, the second wait is 1.8 s; quick selling waits a fixed 1 s.
			waitTime = FloorManager.Instance.VisitorFrequency - waitTime;
		}
		else{
			waitTime = 1.0f;
		}
		
		// The slot is marked ready again only after this wait, which is what keeps Update from
		// starting overlapping visitors.
		yield return new WaitForSeconds(waitTime);

		// 次の売り物発生.
		isNextVisitor[index] = true;

		// フロア設定終了後の初期売り物フラグをオフにしておく.
		isFirstSale = false;

		yield return null;
	}

	/// <summary>
	/// Refreshes the alert icon and to-do entry after a worker change on a commercial floor.
	/// </summary>
	public void EmployAvatar(){
		// フロア等データを取得.
		FloorData data = FloorManager.GetFloorData(mFloor);
		if (data != null && data.IsCommercial()) {
			CommercialFloorData cfd = (CommercialFloorData)data;
			// 警告アイコン設定.
			UpdateToDo(cfd, -1);
		}
	}
	//-------------------------------------------------------------------------
	/// <summary>
	/// アイテム配達を開始する.
	/// </summary>
	/// <param name="floorNum"></param>
	/// <param name="itemIndex">商品のインデックス.</param>
	/// <param name="avatarId">Avatar identifier.</param>
	public int StartDeliverItem(int floorNum, int itemIndex, string avatarId, bool isAutoPlay=false, bool isTest=false)
	{
		// Return codes: -3 no floor data, -1 not enough coins, -2 slot already in state 1, 0
		// started (or, with isTest, only the checks passed), -4 started and finished at once by
		// the instant-stock roll.
		CommercialFloorData fd = (CommercialFloorData)FloorManager.GetFloorData(mFloor);
		if (fd == null)
		{
			return -3;
		}

		// マイナス後の所持金を算出する.
		float dr = FloorManager.CalcTotalDiscountRate(mFloor) / 100.0f;
		int maxCntainItemPrice = mShopData.GetPrice(itemIndex, fd.Level, dr);
		if (!myAppData.IsSubCoin(maxCntainItemPrice))
		{
			return -1;
		}

		// A slot already in state 1 is refused, so a second delivery cannot overwrite a running
		// one.
		if (fd.ItemStatus [itemIndex] == 1) {
			return -2;
		}

		// isTest returns after the price and state checks, before any timer, coin or database
		// change.
		if (isTest) {
			return 0;
		}

		if (!TutorialManager.IsFinish ("t_Flow")) {
			TutorialManager.Finish ("t_Flow");
		}

		// 終了時刻設定
		int second = fd.GetTimeSecond(itemIndex);
		// The shared deliveryEndTime is moved to this slot's end, and UIElapsedTime calls
		// EndDelivering with the slot index when it is reached.
		deliveryEndTime = System.DateTime.Now.AddSeconds(second);
		if (uiElapsedTime != null) {
			uiElapsedTime.SetEndTime (deliveryEndTime, this, "EndDelivering", itemIndex);
		}

		// 看板メッセージの表示.
		SettingSignboardHanging(LanguageLibrary.GetText("InStockLabel"));

		// 入荷タイプのやつ.
		float stockRate = GetItemStockRate();
		// The stock rate from worker tension is passed into the floor data when delivery starts.
		fd.SetupDelivering (itemIndex, deliveryEndTime, stockRate);

		// 警告アイコン設定.
		UpdateToDo (fd);

		floorSprite.color = Color.white;

		// 所持金からアイテムの値段を引く
		myAppData.AddCoin(-maxCntainItemPrice, false, true);

		// 即時完了.
		int cnt = 0;
		// Counts workers at tension 3; at least one is needed for the instant-stock roll below.
		foreach(string _avatarId in fd.WorkList) {
			AvatarData avd = AvatarManager.GetAvatarData (_avatarId);
			if (avd != null) {
				if (avd.Tension == 3) {
					cnt++;
				}
			}
		}

		// フロア情報を更新.
		if (!isAutoPlay) {
			// Auto-play skips this database write, and the EndDeliverItem call below skips its
			// write the same way.
			CrazyTowerDatabaseHelper.Instance.UpdateFloorInfoDelivery (fd, itemIndex, MoveTowerDimension.Instance.CurrentDimension);
		}

		int resultValue = 0;
		// Random.Range(0, 100) yields 0 to 99, so a QuickStockRate of 30 succeeds on 30 of 100
		// values; the rate is looked up by the count of tension-3 workers minus one.
		if (cnt > 0 && UnityEngine.Random.Range (0, 100) < GameParameter.QuickStockRate (cnt - 1)) {
			FloorManager.Instance.GeneratingEffect (FloorManager.EFloorEffect.eInstantStock, myTransform);
			EndDeliverItem (itemIndex, isAutoPlay);
			resultValue = -4;
		}

		// 入荷SE.
		FloorManager.Instance.PlayDeliverSE();

		return resultValue;
	}
	
	/// <summary>
	/// Coroutine form of StartDeliverItem that reports through callbacks instead of a return value.
	/// It writes no delivery database entry and plays no sound, and it queues the floor data and
	/// slot on FloorManager's coroutine lists one frame later.
	/// </summary>
	public IEnumerator StartDeliverItemCoroutine(int itemIndex, System.Action<int> result, System.Action<int> consumeCoin)
	{
		// The caller first hears a coin use of 0, so a refusal leaves it with no amount.
		consumeCoin (0);

		// 初期化がアレでnullを返してくる場合があるのでごめん
		CommercialFloorData fd = (CommercialFloorData)FloorManager.GetFloorData (mFloor);
		
		if (fd == null)
		{
			result (-3);
			yield break;
		}
		
		// マイナス後の所持金を算出する.
		float rate = FloorManager.CalcTotalDiscountRate(mFloor) / 100.0f;
		int price = mShopData.GetPrice(itemIndex, fd.Level, rate);
		
		if (!myAppData.IsSubCoin(price))
		{
			result (-1);
			// 再表示ではじめて警告アイコンの表示が有るか無いかわからない
			UpdateToDo(fd, -1);
			yield break;
		}

		// The price is reported once the coin check has passed.
		consumeCoin(price);

		if (fd.ItemStatus [itemIndex] == 1) {
			result (-2);
			yield break;
		}
		
		if (!TutorialManager.IsFinish ("t_Flow")) {
			TutorialManager.Finish ("t_Flow");
		}
		
		// 終了時刻設定
		int second = fd.GetTimeSecond(itemIndex);
		deliveryEndTime = System.DateTime.Now.AddSeconds(second);
		if (uiElapsedTime != null) {
			uiElapsedTime.SetEndTime (deliveryEndTime, this, "EndDelivering", itemIndex);
		}
		
		// 看板メッセージの表示.
		SettingSignboardHanging(LanguageLibrary.GetText("InStockLabel"));
		
		// 入荷タイプのやつ.
		float stockRate = GetItemStockRate();
		fd.SetupDelivering (itemIndex, deliveryEndTime, stockRate);
		
		// 警告アイコン設定.
		UpdateToDo (fd);
		
		floorSprite.color = Color.white;
		
		// Coins are taken with the third AddCoin argument false, where StartDeliverItem passes
		// true.
		myAppData.AddCoin(-price, false, false);
		
		// 即時完了.
		int cnt = 0;
		foreach(string _avatarId in fd.WorkList) {
			AvatarData avd = AvatarManager.GetAvatarData (_avatarId);
			if (avd != null) {
				if (avd.Tension == 3) {
					cnt++;
				}
			}
		}

		// result may be called twice: first with 0, then with -4 when the instant-stock roll
		// succeeds.
		result (0);

		if (cnt > 0 && UnityEngine.Random.Range (0, 100) < GameParameter.QuickStockRate (cnt - 1)) {
			FloorManager.Instance.GeneratingEffect (FloorManager.EFloorEffect.eInstantStock, myTransform);
			EndDeliverItem (itemIndex, true);
			result (-4);
		}

		yield return null;

		// 配達情報をリストに積んでおく.
		if (FloorManager.Instance.deliveryDataListForCoroutine == null || FloorManager.Instance.deliveryIdxListForCoroutine == null) {
			FloorManager.Instance.deliveryDataListForCoroutine = new List<CommercialFloorData>();
			FloorManager.Instance.deliveryIdxListForCoroutine = new List<int>();
		}

		// Both lists get one entry per delivery, in the same order, so an index into one matches
		// the other; they are created together when either is missing.
		FloorManager.Instance.deliveryDataListForCoroutine.Add (fd);
		FloorManager.Instance.deliveryIdxListForCoroutine.Add (itemIndex);
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// アイテム売りを開始する.
	/// </summary>
	/// <param name="floorNum"></param>
	public void StartSellItem(int floorNum, int itemIndex, bool isAutoPlay=false)
	{
		// セールスチュートリアル時の制御
		// (セールスCまたはセールスDを終了済ならチュートリアルを表示しない)
		if (!TutorialManager.IsFinish ("t_StockfinishA")) {
			// Finishing the first selling tutorial also marks the second as done, so neither is
			// shown after the player has sold once.
			TutorialManager.Finish ("t_StockfinishA");
			TutorialManager.Finish ("t_StockfinishB");
		}

		CommercialFloorData fd = (CommercialFloorData)FloorManager.GetFloorData(mFloor);
		if (fd == null) {
			return;
		}

		// The floor data switches the slot to selling; visitor generation in Update picks it up on
		// the next frame.
		fd.SetupSale (itemIndex);

		// 販売SE.
		FloorManager.Instance.PlaySellSE();

		// 警告アイコン設定.
		UpdateToDo (fd, itemIndex, isAutoPlay);


		// 最高テンションエフェクト
		if (itemIndex == 3) {
			// Starting slot 3 raises every worker's tension to its highest level and plays the
			// max-tension effect on the floor.
			foreach (string avatarId in fd.WorkList) {
				AvatarData avatarData = AvatarManager.GetAvatarData (avatarId);
				if (avatarData != null) {
					avatarData.SuperHighTension ();
				}
			}

			// 最高テンションエフェクト.
			FloorManager.Instance.GeneratingEffect(FloorManager.EFloorEffect.eTensionMax, myTransform);
		}
			
		// Makes the first Visitor after this sale skip its random lead-in.
		isFirstSale = true;

		if (!isAutoPlay) {
			CrazyTowerDatabaseHelper.Instance.UpdateFloorInfoSell (fd, itemIndex, MoveTowerDimension.Instance.CurrentDimension);
		}
	}

	/// <summary>
	/// Auto-play form of StartSellItem: no tutorial, sound, effect or database write; UpdateToDo
	/// runs with isAutoPlay, so the box flight is skipped and empty slots raise no sold-out alert.
	/// </summary>
	public IEnumerator StartSellItemCoroutine(int itemIndex)
	{
		CommercialFloorData fd = (CommercialFloorData)FloorManager.GetFloorData(mFloor);
		if (fd == null) {
			yield break;
		}

		// Unlike StartSellItem, this path has no null check on the data before this call's own
		// guard and no floor-type check.
		fd.SetupSale (itemIndex);

		// 警告アイコン設定.
		UpdateToDo (fd, itemIndex, isAutoPlay:true);

		// 最高テンションエフェクト
		if (itemIndex == 3) {
			foreach (string avatarId in fd.WorkList) {
				AvatarData avatarData = AvatarManager.GetAvatarData (avatarId);
				if (avatarData != null) {
					avatarData.SuperHighTension ();
				}
			}
		}

		isFirstSale = true;

		yield return null;
	}

	public void EndItem(int index)
	{
		// A delivering slot is finished as a delivery; otherwise a selling slot is ended as a
		// sale, and other states do nothing.
		if (IsDelivering (index)) {
			EndDeliverItem (index);
		}
		else if (IsOnSale (index)) {
			EndSellItem (index);
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// アイテム配達を終了する.
	/// </summary>
	public IEnumerator EndDelivering(int index)
	{
		// 配達終了処理.
		EndDeliverItem(index);
		// Named as the UIElapsedTime callback in SetEndTime calls; it ends the delivery and then
		// yields one frame.
		yield return null;
	}

	/// <summary>
	/// アイテム配達を終了する.
	/// </summary>
	public void EndDeliverItem(int index, bool isAutoPLay=false)
	{
		// フロア等データを取得.
		FloorData data = FloorManager.GetFloorData(mFloor);
		// Missing or non-commercial floors stop here without touching the timer or sign.
		if (data == null) {
			return;
		}

		// 商店かどうか
		if (!data.IsCommercial()) {
			return;
		}

		// 既に入荷アニメーションを終えている場合はスキップ
		CommercialFloorData cfd = (CommercialFloorData)data;
		// Slots already finished are skipped, so an instant-stock finish followed by the timer
		// callback is handled only once.
		if (cfd.IsFinishDelivering (index)) {
			return;
		}

		// 入荷終了時の処理.
		cfd.SetupFinishDelivering (index);

		// 警告アイコン設定.
		UpdateToDo (cfd);

		// フロアのを更新(終了時処理).

		if (!isAutoPLay) {
			// After the database write, the slot's visitor flag is freed, the elapsed timer is
			// finished and the hanging sign is hidden.
			CrazyTowerDatabaseHelper.Instance.UpdateFloorInfoDeliveryEnd (cfd, index, MoveTowerDimension.Instance.CurrentDimension);
		}

		// ビジター停止解除.
		isNextVisitor [index] = true;

		// 経過時間を終了する.
		uiElapsedTime.Finish(false);

		// 看板メッセージの表示非表示.
		SettingSignboardHanging(string.Empty);

		// 商品の在庫が溢れた際のチュートリアル.
		if (!TutorialManager.IsFinish("t_StockfinishA")) {
			if (!TutorialManager.IsFinish("t_StockB")) {
				TutorialManager.Finish("t_StockB");
			}
			if (!TutorialManager.IsFinish("t_Quickstock")) {
				TutorialManager.Finish("t_Quickstock");
			}
			// The stock-overflow tutorial starts only while it is unfinished, and the two stocking
			// tutorials before it are marked done first.
			TutorialManager.Instance.StartTutorial("t_StockfinishA", this.gameObject);
		}
	}

	/// <summary>
	/// 入荷アニメーションの状態を終了状態に.
	/// </summary>
	public void ShorteningDelivering(int index, int hour, int minute, int sec)
	{
		// フロア等データを取得.
		if (mFloorData != null && mFloorData.IsCommercial()){

			CommercialFloorData cfd = (CommercialFloorData)mFloorData;
			// For a delivering slot, the new end time from UIElapsedTime is written into both the
			// shared field and the slot's StartTime; if it is already in the past, the delivery
			// ends at once.
			if (cfd.IsDelivering(index)) {

				// 配達終了時刻を変更して経過時間を設定
				deliveryEndTime = cfd.StartTime[index] = uiElapsedTime.ShorteningTime (hour, minute, sec);
				
				// 経過時間.
				System.TimeSpan timeSpan = deliveryEndTime - System.DateTime.Now;
				
				// 入荷完了しているかチェック.
				if (System.TimeSpan.Compare(timeSpan, System.TimeSpan.Zero) <= 0) {
					// 終了処理.
					EndDeliverItem(index);
				}
			}
		}
	}
	
	/// <summary>
	/// アイテム売上時刻を終了する.
	/// </summary>
	public void EndSellItem(int index)
	{
		// The slot goes back to state 0 whether or not stock is left.
		CommercialFloorData fd = (CommercialFloorData)FloorManager.GetFloorData(mFloor);
		fd.ItemStatus[index] = 0;
		// 売上金の増加処理
		if (fd.Sales[index] > 0 ){
			// Unsold stock is paid in one sum: 7 left at a unit price of 20 adds 140 coins. The
			// slot's Visitor coroutine is then stopped and the slot freed.
			int price = GameParameter.Instance.GoodsUnitPrice(index);
			int mulPrice = fd.Sales[index] * price;
			myAppData.AddCoin(mulPrice, true, true);

			// visitors[index] holds the enumerator started in Update, so only that slot's visitor
			// stops.
			StopCoroutine(visitors[index]);
			isNextVisitor[index] = true;
		}

		// 警告アイコン設定.
		UpdateToDo (fd);

		// 売り切れなう
		CrazyTowerDatabaseHelper.Instance.UpdateFloorInfoSellEnd (fd, index, MoveTowerDimension.Instance.CurrentDimension);
	}
	
	/// <summary>
	/// 売上アニメーションを短縮する.
	/// </summary>
	/// <param name="num"></param>
	public void ShorteningSellItem(int index, int num)
	{
		// フロア等データを取得.
		if (mFloorData != null && mFloorData.IsCommercial()){
			CommercialFloorData fd = (CommercialFloorData)mFloorData;

			// Sells num units at once: with Sales 10 and num 4, 6 remain and 4 × price is paid.
			int quickSaleNum = num;
			int dificNum = fd.Sales[index] - num;
			// When num reaches or passes the stock, the sale ends instead.
			if (dificNum > 0) {
				fd.Sales[index] -= num;
			}
			else {
				fd.ItemStatus[index] = 0;
				// Only the stock actually left is paid: with Sales 3 and num 5, dificNum is -2, so
				// 5 + (-2) = 3 units are credited.
				quickSaleNum = num + dificNum;
				StopCoroutine(visitors[index]);
				isNextVisitor[index] = true;

				// 警告アイコン設定.
				UpdateToDo (fd);

				// 売り切れなう
				CrazyTowerDatabaseHelper.Instance.UpdateFloorInfoSellEnd (fd, index, MoveTowerDimension.Instance.CurrentDimension);
			}
			
			// 売上金の増加処理.
			int price = quickSaleNum * GameParameter.Instance.GoodsUnitPrice(index);
			myAppData.AddCoin(price, true, true);
		}
	}

	/// <summary>
	/// インテリアから戻った時に終了表示しておく警告アイコン
	/// </summary>
	public void InPreparation(){

		// Skipped in battle mode, so alerts stay in BattleSetting's hidden state; otherwise
		// commercial floors recompute their alert.
		if (myAppData.IsBattleMode ()) {
			return;
		}

		// フロア等データを取得.
		FloorData fd = FloorManager.GetFloorData(mFloor);
		if (fd != null && fd.IsCommercial ()) {
			CommercialFloorData data = (CommercialFloorData)fd;
			// 警告アイコン設定.
			UpdateToDo (data);
		}
	}
	//-------------------------------------------------------------------------
	/// <summary>
	/// アイテムの配達中か
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public bool IsDelivering(int index)
	{
		// These Is* checks read the mFloorData snapshot from InitSetting without a null check, so
		// InitSetting must have run; non-commercial floors and out-of-range slots give false.
		CommercialFloorData fd = null;

		// パフォーマンス改善.
		// fdが空でないことを保証してから参照する.
		if (mFloorData.IsCommercial()){
			fd = (CommercialFloorData)mFloorData;
		}

		// 商店以外の場合は商品配達じゃないので戻る.
		if (fd == null) {
			return false;
		}
		// The valid range is the length of ItemStatus, so -1 or 4 on a four-item floor gives
		// false.
		if (index < 0 || index >= fd.ItemStatus.Length) {
			return false;
		}

		return fd.IsDelivering (index);
	}

	/// <summary>
	/// Workerが登録されていることを調べる
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public bool IsWorkerExist(int index)
	{
		CommercialFloorData fd = null;

		// パフォーマンス改善.
		// fdが空でないことを保証してから参照する.
		if (mFloorData.IsCommercial()){
			fd = (CommercialFloorData)mFloorData;
		}

		// 商店以外の場合は商品配達じゃないので戻る.
		if (fd == null) {
			return false;
		}

		// Slot 3 has no clerk of its own, so it reports whether slot 0 has one.
		if (index == 3) {
			return fd.IsSetClerk (0);
		}
		else {
			if (index < 0 || index >= fd.ItemStatus.Length) {
				return false;
			}
		}

		return fd.IsSetClerk (index);
	}

	/// <summary>
	/// アイテムの配達が終わっているのか
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public bool IsFinishDelivering(int index)
	{
		CommercialFloorData fd = null;

		// パフォーマンス改善.
		// fdが空でないことを保証してから参照する.
		if (mFloorData.IsCommercial()){
			fd = (CommercialFloorData)mFloorData;
		}

		// 商店以外の場合は商品配達じゃないので戻る.
		if (fd == null) {
			return false;
		}
		if (index < 0 || index >= fd.ItemStatus.Length) {
			return false;
		}

		return fd.IsFinishDelivering (index);
	}

	/// <summary>
	/// アイテムを販売中かを調べる.
	/// </summary>
	/// <param name="index">Index.</param>
	public bool IsOnSale(int index) {
		CommercialFloorData fd = null;

		// パフォーマンス改善.
		// fdが空でないことを保証してから参照する.
		if (mFloorData.IsCommercial()){
			fd = (CommercialFloorData)mFloorData;
		}

		// 商店以外の場合は商品配達じゃないので戻る.
		if (fd == null) {
			return false;
		}
		if (index < 0 || index >= fd.ItemStatus.Length) {
			return false;
		}

		return fd.IsOnSale (index);
	}

	/// <summary>
	/// アイテムを配達可能な状態かどうか.
	/// </summary>
	/// <returns></returns>
	public bool IsDeliverable(int index) {
		CommercialFloorData fd = null;

		// パフォーマンス改善.
		// fdが空でないことを保証してから参照する.
		if (mFloorData.IsCommercial()){
			fd = (CommercialFloorData)mFloorData;
		}

		// 商店以外の場合は商品配達じゃないので戻る.
		if (fd == null) {
			return false;
		}

		if (index < 0 || index >= fd.ItemStatus.Length) {
			return false;
		}

		// クレイジーメニュー確認.
		if (index == 3) {
			// 開かれていなければ配達を禁止する.
			if (!isOpenCrazyMenu) {
				return false;
			}
		}

		// A slot can take a delivery only in state 0, and slot 3 additionally needs the crazy menu
		// to be open.
		return (fd.ItemStatus[index] == 0);
	}

	/// <summary>
	/// フロアボタンの処理.
	/// </summary>
	public virtual void TapFloorButton()
	{
		// 戦闘中は処理を行わない.
		if (myAppData.IsBattleMode())
		{
			// Taps are ignored in battle and raid modes.
			return;
		}
		// レイド中は処理を行わない.
		if(myAppData.IsRaidMode())
		{
			return;
		}
		// Camera movement is stopped before any menu or popup opens.
		if (InputManipulation.Instance != null) {
			InputManipulation.Instance.stopCameraAndResetVariable ();
		}
		// フロア等データを取得.
		if (mFloorData != null) {
			// FloorState picks the action: 0 normal, 1 building, 3 event, 4 empty; other values
			// are only logged.
			switch (mFloorData.FloorState) {
				// 通常フロア.
				case 0:
					if (mFloorData.IsCommercial()){
						CommercialFloorData fd = (CommercialFloorData)mFloorData;
					
						for (int i=0; i<4; i++) {
							// The first slot with stock that has finished arriving is sold and the
							// tap ends there, with no menu and no sound.
							if (fd.IsFinishDelivering(i)) {
								StartSellItem(mFloor, i);
								return;
							}
						}

						// The store menu opens only after the "t_selectstore" tutorial is done.
						if (TutorialManager.IsFinish ("t_selectstore")) {
							UIController.Instance.CallMenu ("StoreMenuPanel", mFloor);
						}
					}
					else {
						// While the tower cannot move between dimensions, residential floors show
						// the "WaitTowerLoad" popup, using its text key with "2" appended, instead
						// of the apartment menu.
						if (!MoveTowerDimension.Instance.IsDimMovable) {
							PopUpData d = PopUpLibrary.GetData("WaitTowerLoad");
							if (d != null) {
								string title = LanguageLibrary.GetText (d.Title);
								string message = LanguageLibrary.GetText (d.Text + "2");
								mPopup = UIController.Instance.CallPopUp (title, message, d.Icon, this);
							}
						}
						else {
							UIController.Instance.CallMenu("ApartmentMenuPanel", mFloor);
						}
					}
					// The floor sound plays for normal floors whichever branch ran, except when a
					// finished delivery was sold.
					FloorManager.Instance.PlayFloorSE(mFloorData.IndustryType);
				break;
				// 工事中フロア.
				case 1:
					// The popup text is formatted with the current quick-build cost;
					// TapPopUpNextButton recomputes the cost when the player accepts.
					int jewel = mFloorData.CalcQuickBuildJewel();

					// 即時建築ポップアップ.
					PopUpData p = PopUpLibrary.GetData("QucikBuild");
					if (p != null) {
						string title = LanguageLibrary.GetText (p.Title);
						string message = string.Format(LanguageLibrary.GetText(p.Text), jewel);
						mPopup = UIController.Instance.CallPopUp(title, message, p.Icon, this, true);
						FloorManager.Instance.PlayBuildFloorSE();
					}
				break;
				// イベントフロア.
				case 3:
					// Event floors are handled by TapEventComplete, which may call back into
					// TapFloorButton.
					TapEventComplete(mFloorData);
				break;
				// 空きフロア.
				case 4:
					// Empty floors open the build menu and play the empty-floor sound.
					UIController.Instance.CallMenu("BuildMenuPanel", mFloor, false);
					FloorManager.Instance.PlayEmptyFloorSE();
				break;
				default:
					ZDLogger.DebugLog("It is a status that does not exist. " + mFloorData.FloorState);
				break;
			}
		}
	}

	/// <summary>
	/// イベント終了.
	/// </summary>
	/// <param name="fd">Fd.</param>
	protected void TapEventComplete(FloorData fd)
	{
		// With event data, the event is completed, the floor made normal, its event row deleted
		// and the shutter played. Without it, the floor is forced to state 0 in memory and in the
		// database and the tap repeats, which now goes through the normal-floor branch.
		if (eventParam != null) {
			eventParam.Complete();
			fd.Normal();

			// フロアのイベント状態をクリアしておく.
			CrazyTowerDatabaseHelper.Instance.DeleteEventData(fd.FloorId, MoveTowerDimension.Instance.CurrentDimension);

			// 後片付けのシャッター.
			GenerateShutter();
		}
		// 不明.
		else {
			// 不具合対策.
			mFloorData.FloorState = 0;

			// フロアのイベント状態をクリアしておく.
			CrazyTowerDatabaseHelper.Instance.SetFloorStateToNormal(fd.FloorId, MoveTowerDimension.Instance.CurrentDimension);

			// タップ処理.
			TapFloorButton();
		}
	}

	/// <summary>
	/// シャッター生成.
	/// </summary>
	private void GenerateShutter()
	{
		// A copy of the shutter prefab is placed under the floor at local x 1.3 and played with
		// the current event parameters.
		Shutter clone = Instantiate(shutter) as Shutter;
		if (clone != null) {
			// 座標を初期化しておく.
			clone.transform.parent = myTransform;
			clone.transform.localPosition = new Vector3(1.3f, 0, 0);

			// しゃったあー.
			clone.Play(eventParam);
		}
	}

	/// <summary>
	/// イベント生成.
	/// </summary>
	/// <returns>生成成功時はフロア番号、生成失敗時は0</returns>
	public int GeneratingEvent()
	{
		// フロア情報を取得.
		FloorData fd = FloorManager.GetFloorData(mFloor);

		// 有効データかチェック.
		if (fd == null) {
			// Returns 0 for a missing or non-normal floor, for an industry without event data, or
			// when setup fails; otherwise it returns mFloor.
			return 0;
		}
		if (!fd.IsNormal()) {
			return 0;
		}

		// イベントパラメータを取得.
		if (eventParam == null) {
			// The EventParameter component is added once per floor object and reused for later
			// events.
			eventParam = this.gameObject.AddComponent<EventParameter>();
		}

		// イベント情報セットアップ.
		int floor_type = fd.IndustryType;
		// The event is chosen by the floor's industry type.
		EventData edata = EventLibrary.GetTypeData(floor_type);
		if (edata == null) {
			return 0;
		}
		// Setup failing stops before the floor is marked, so no marquee or database row is
		// written.
		if (!eventParam.Setup(mFloor, edata, myTransform)) {
			return 0;
		}

		// イベント開始設定.
		fd.SetEvent(edata.ID);

		// イベント流れる
		string marquee = edata.GetEventText();
		UIController.Instance.SetMarquee(marquee);

		// フロアのを更新(イベント開始時にDBにイベントIDを保存しておく).
		CrazyTowerDatabaseHelper.Instance.InsertEventData(edata.ID, fd.FloorId, fd.FloorNo, MoveTowerDimension.Instance.CurrentDimension);

		// The event id is saved to the database with the floor's id, number and current dimension.
		return mFloor;
	}

	/// <summary>
	/// Starts a given event id without the normal-state check, the marquee or the database insert
	/// that GeneratingEvent performs.
	/// </summary>
	public int PlayEvent(string eventId)
	{
		// フロア情報を取得.
		FloorData fd = FloorManager.GetFloorData(mFloor);
		
		// 有効データかチェック.
		if (fd == null) {
			return 0;
		}
		
		// イベントパラメータを取得.
		if (eventParam == null) {
			eventParam = this.gameObject.AddComponent<EventParameter>();
		}
		
		// イベント情報セットアップ.
		EventData edata = EventLibrary.GetData(eventId);
		if (edata == null) {
			return 0;
		}
		if (!eventParam.Setup(mFloor, edata, myTransform)) {
			return 0;
		}
		
		// イベント開始設定.
		fd.SetEvent(edata.ID);
		
		return mFloor;
	}
			             
	/// <summary>
	/// スプライトコレクションデータからスプライトを生成.
	/// </summary>
	/// <param name="collectionName">Collection name.</param>
	/// <param name="spriteName">Sprite name.</param>
	private tk2dSprite GetSpriteFromCollection(string collectionName, string spriteName)
	{
		// Returns null when either name is null, without touching the sprite.
		if (collectionName == null ||
			spriteName == null) {
			return null;
		}
		
		// フロア画像をアセットから作ってます
		tk2dSpriteCollectionData collection = FloorManager.Instance.GetFloorSpriteCollection(collectionName);
		// The collection is switched with sprite 0 first, then the named sprite is looked up
		// within the new collection.
		floorSprite.SwitchCollectionAndSprite(collection, 0);
		floorSprite.spriteId = floorSprite.GetSpriteIdByName(spriteName);

		return floorSprite;
	}

	/// <summary>
	/// フロアの即完了.
	/// </summary>
	public void QuickBuilding()
	{
		// 即完了して、
		if (FinishBuild ()) {
			// 完了処理.
			FloorData fd = FloorManager.GetFloorData(mFloor);
			// Jewels are charged only when FinishBuild actually ended a build.
			if (fd != null) {
				// The cost is computed after FinishBuild has changed the floor.
				int jewel = fd.CalcQuickBuildJewel();

				// ジュエル消費ぷろくらむ
				myAppData.AddJewel(-jewel, 52, true);
			}
		}
	}

	/// <summary>
	/// Shortens the build by whole hours through UIElapsedTime and saves the new end time.
	/// </summary>
	public void ShorteningBuild(int hour)
	{
		FloorData fd = FloorManager.GetFloorData(mFloor);
		if (fd != null && uiElapsedTime != null) {
			// The new end time is stored in the floor data before it is written to the database.
			fd.buildEndTime = uiElapsedTime.ShorteningTime(hour, 0, 0);
			CrazyTowerDatabaseHelper.Instance.UpdateFloorBuildTime(fd, MoveTowerDimension.Instance.CurrentDimension);
		}
	}
	/// <summary>
	/// 建築を終了する.
	/// </summary>
	public IEnumerator EndBuilding(int index)
	{
		// FinishBuild returns false for floors that are already built, so a late timer callback
		// changes nothing.
		FinishBuild();

		// アプリが非アクティブの場合はポップアップを表示しない
		if (isSuspendPopUp) {

			// フロア番号表示用.
			int flcnt = mFloor - 10;
			
			// ポップアップウインドウ.
			PopUpData data = PopUpLibrary.GetData("ConstructionReport");
			if (data != null) {
				string title = LanguageLibrary.GetText (data.Title);

				// ディメンジョンごとにフロア表示名を変える
				int adjust = 1;
				if (MoveTowerDimension.Instance.CurrentDimension > 0) {
					adjust = MoveTowerDimension.Instance.CurrentDimension * 129 + 2;
				}
				// The floor number matches Setup's display number: mFloor - 10 + adjust, so floor
				// 12 in dimension 0 reports 3.
				string mes = string.Format (LanguageLibrary.GetText (data.Text), flcnt + adjust, mShopData.IndustryColor.ToString (), mShopData.GetName (MoveTowerDimension.Instance.CurrentDimension));
				
				mPopup = UIController.Instance.CallPopUp (title, mes, data.Icon, this, false, 2);
			}
		}
		// The flag is cleared on every call, so only the first build ending after a pause shows
		// the report.
		isSuspendPopUp = false;

		yield return null;
	}


	/// <summary>
	/// 工事終了後の表示状態設定.
	/// </summary>
	public bool FinishBuild()
	{
		// フロア情報取得.
		FloorData fd = FloorManager.GetFloorData(mFloor);
		// Returns false for a missing floor or one that is not building, and true after the full
		// finish sequence.
		if (fd == null) {
			return false;
		}
		// 工事中状態ではさっき終わったしね
		if (!fd.IsBuilding()) {
			return false;
		}

		// フロアの状態を設定
		fd.Normal ();

		// 商店データからフロア画像作成.
		floorSprite = GetSpriteFromCollection (mShopData.spriteCollectionName, mShopData.id);
		// The shop's sprite replaces the construction frame, with its colour reset to white.
		floorSprite.color = Color.white;

		// 商売は始める.
		if (fd.IsCommercial ()) {
			// 警告アイコン設定.
			UpdateToDo ((CommercialFloorData)fd);
		}
		// フロアテキストを更新.
		SetFloorName (mShopData.GetName (MoveTowerDimension.Instance.CurrentDimension), mShopData.IndustryColor);

		// 収容人数表示.
		SettingResidential (fd);

		// 経過時間を終了する.
		uiElapsedTime.Finish (false);

		// The floor is marked normal above, before SettingResidential, so a finished residential
		// floor now shows its occupancy and gets its robot.
		SettingSignboardHanging (string.Empty);

		// 建設フロアのチュートリアル直後の処理.
		if (!TutorialManager.IsFinish ("t_JewelA")) {
			// Finishing a residential build completes "t_JewelA", and finishing a commercial build
			// completes "t_JewelB".
			if (fd.IsResidential ()) {
				TutorialManager.Finish ("t_JewelA");
			}
		}
		if (!TutorialManager.IsFinish ("t_JewelB")) {
			if (fd.IsCommercial ()) {
				TutorialManager.Finish ("t_JewelB");
			}
		}

		// 看板アレする
		SetupSignBoard (fd);

		// データ更新.
		CrazyTowerDatabaseHelper.Instance.UpdateFloorInfoFinishConstruction (fd, MoveTowerDimension.Instance.CurrentDimension);

		// The finished state is saved to the database after the signboard is updated.
		return true;
	}

	/// <summary>
	/// 状態を見てチュートリアルのハイライトを切り替えていく関数
	/// </summary>
	public void CheckTutorial(){

		// Starts whichever tutorial matches the floor: jewel tutorials while building, staff or
		// stocking tutorials for commercial item states 0 and 1, and resident tutorials for
		// residential floors.
		FloorData fd = FloorManager.GetFloorData (mFloor);
		if (fd == null) {
			return;
		}

		if (fd.IsBuilding ()) {
			// 建設中の宝石チュートリアル
			if (fd.IsResidential ()) {
				if (!TutorialManager.IsFinish ("t_JewelA")) {
					TutorialManager.Instance.StartTutorial ("t_JewelA", this.gameObject);
				}
			} else if (fd.IsCommercial ()) {
				if (!TutorialManager.IsFinish ("t_JewelB")) {
					TutorialManager.Instance.StartTutorial ("t_JewelB", this.gameObject);
				}
			}
		} else if (fd.IsCommercial ()) {
			// 商業フロアの売り物チュートリアル
			CommercialFloorData cfd = (CommercialFloorData)fd;

			// Every slot is checked, so one slot in state 0 and another in state 1 can each try to
			// start their tutorial.
			for (int i = 0; i < 4; i++) {
				int status = cfd.ItemStatus [i];
				switch (status) {
				case 0:
					// スタッフの雇用がされたかどうか
					if (TutorialManager.IsFinish ("t_selectstore") && !TutorialManager.IsFinish ("t_StaffDirections")) {
						TutorialManager.Instance.StartTutorial ("t_StaffDirections", this.gameObject);
					}
					break;
				case 1:
					// 入荷中
					if (!TutorialManager.IsFinish ("t_StockB")) {
						TutorialManager.Instance.StartTutorial ("t_StockB", this.gameObject);
					}
					break;
				case 2:
					break;
				case 3:
					break;
				default:
					break;
				}
			}
		}
		else if (fd.IsResidential ()) {
			// 住居用かどうかのチュートリアル制御
			if(!TutorialManager.IsFinish("t_ResidentcallA")){
				TutorialManager.Instance.StartTutorial("t_ResidentcallA", this.gameObject);
			}
			else if (TutorialManager.IsFinish ("t_JewelB") && !TutorialManager.IsFinish ("t_BuildRestaurantB")) {
				TutorialManager.Instance.StartTutorial ("t_BuildRestaurantB", this.gameObject);
			}
		}
	}

	/// <summary>
	/// イベントのリセット.
	/// </summary>
	/// <param name="fd">Fd.</param>
	private void ResetEvent(FloorData fd)
	{
		// nullチェック.
		if (fd == null) {
			// Removes any event display and returns the floor to normal; null data is ignored.
			return;
		}
		
		// イベントのアイコン破棄
		if (eventParam != null) {
			eventParam.Reset();
		}
		
		// フロアをリセット
		fd.Normal ();
	}

	/// <summary>
	/// 戦闘用の設定.
	/// </summary>
	private void BattleSetting()
	{
		// フロア情報を取得.
		FloorData fd = FloorManager.GetFloorData(mFloor);
		// Sets up the battle layout once per battle; it needs mFloorButton, which it hides without
		// a null check.
		if (fd == null) {
			return;
		}

		// Running events on built floors are cancelled when a battle starts.
		if (!fd.IsBuilding() && fd.IsEvent()) {
			ResetEvent(fd);
		}
		// 警告アイコンを取得.
		if (alertIcon != null) {
			// The current alert visibility is stored so BattleEnd can restore it.
			isHiddenAlertIcon = alertIcon.IsHidden();
			alertIcon.Hide(true);	// 戻ってきた時にアラートを維持する為に前回の表示非表示に新切り替え
		}
		
		// ロボットがいれば設定.
		if (robot != null && fd.IsResidential ()) {
			ResidentialFloorData resident = (ResidentialFloorData)fd;
			bool isJoblessAvatar = false;
			// The robot enters battle only if none of the first ParticipantNumber residents is
			// jobless.
			int maxStay = resident.ParticipantNumber;
			for (int i=0; i<maxStay; i++) {
				string avatarId = resident.stayList [i];
				AvatarData avatar = AvatarManager.GetAvatarData (avatarId);
				if (avatar != null && avatar.IsJobless ()) {
					isJoblessAvatar = true;
					break;
				}
			}
			if (!isJoblessAvatar) {
				robot.BattleSetting ();
			}
		}

		// フロアボタンを非表示に.
		mFloorButton.Hide(true);

		// 戦闘フラグ.
		isBattle = true;
	}

	/// <summary>
	/// 戦闘用の設定終了.
	/// </summary>
	private void BattleEnd()
	{
		// 警告アイコンを取得.
		if (alertIcon != null) {
			// Restores the saved visibility, then clears the flag so SettingAlertIcon does not
			// hide the icon again.
			alertIcon.Hide(isHiddenAlertIcon);
			isHiddenAlertIcon = false;
		}
		
		// ロボットがいれば設定.
		if (robot != null) {
			// The button is shown again and isBattle is cleared, so BattleSetting runs again at
			// the next battle.
			robot.BattleEnd();
		}
		
		// フロアボタンを表示に.
		mFloorButton.Hide(false);

		// 戦闘フラグ.
		isBattle = false;
	}

	/// <summary>
	/// 店を閉める.
	/// </summary>
	public void DeleteShop()
	{
		// フロア情報を取得.
		FloorData rData = FloorManager.GetFloorData(mFloor);

		// nullチェック.
		if (rData == null) {
			// Missing floors are left alone; otherwise all occupants are removed, the floor is
			// saved as empty and its display is reset.
			return;
		}

		// アバターを削除する状態に.
		string avatarId = string.Empty;
		// The count is read before removing anyone, and each pass takes list entry 0.
		int avatarCnt = rData.ParticipantNumber;

		// 住居か？
		if (rData.IsResidential()){
			//住民退去.
			// 現在活動中のアバターを削除.
			ResidentialFloorData data = (ResidentialFloorData)rData;
			for (int i=0; i<avatarCnt; i++) {
				avatarId = data.stayList[0];
				FloorManager.Instance.EvictAvatar(avatarId);
			}
		}else{
			// 従業員解雇.
			// 現在活動中のアバターを削除.
			CommercialFloorData data = (CommercialFloorData)rData;
			for (int i=0; i<avatarCnt; i++) {
				avatarId = data.WorkList[0];
				FloorManager.Instance.DismissalAvatar(avatarId, true);
			}
		}

		// ロード時には新規のフロアになるので現在のフロア情報を更新する
		string fID = rData.FloorId;
		// The in-memory data becomes an empty floor (state 4, type 0, industry -1, no id), and the
		// old id is passed to the database insert.
		rData.FloorId = string.Empty;
		rData.FloorState = 4;
		rData.FloorType = 0;
		rData.IndustryType = -1;
		CrazyTowerDatabaseHelper.Instance.InsertFloorInfo(fID, rData, mFloor, MoveTowerDimension.Instance.CurrentDimension);

		// フロアボタンの文言も直す
		SetFloorName(LanguageLibrary.GetText("EmptyFloor"), Color.white);
		// The floor shows the construction frame in white, matching how Setup draws empty floors.
		if (floorSprite != null) {
			floorSprite.spriteId = floorSprite.GetSpriteIdByName("construction");
			floorSprite.color = Color.white;
		}

		// レベル非表示
		HideFloorLevel (true);

		// 収容人数
		HideResidentialInfo (true);

		// 商品状態非表示
		HideCommercialInfo (true);

		// 経過時間リセット
		uiElapsedTime.Reset();

		// 看板アレ
		SettingSignboardHanging(string.Empty);

		// 警告アイコン非表示
		alertIcon.Hide (true);

		// ToDoリストから削除しておく.
		FloorManager.Instance.RemoveToDoList (rData.FloorNo);

		//ロボット
		if (robot != null) {
			// ロボット削除.
			robot.DestroyObject();
			// The robot object is destroyed and the reference cleared, so a later residential
			// setup can load a new one.
			robot = null;
		}

		// 店舗看板をアレする
		SetupSignBoard(rData);

		// ボタン再セット
		EnableButton();

		// 店を解体時のSE
		FloorManager.Instance.PlayDeleteFlooSE();
	}

	/// <summary>
	/// 看板をアレする
	/// </summary>
	/// <param name="fd">Fd.</param>
	private void SetupSignBoard(FloorData fd){
		// State 1 shows the quick-build text with its jewel cost, state 4 shows the tenant-wanted
		// text, and any other state clears the text and hides the jewel parts.
		if (fd == null) {
			return;
		}

		// 工事中フロア.
		if (fd.FloorState == 1) {
			// 看板ちゃんの赤い看板の文言を変える
			if (signboardLabel != null) {
				// The two texts use different local heights: 0.08 for the building text, 0.035 for
				// the tenant text.
				signboardLabel.transform.localPosition = new Vector3 (0, 0.08f, 0);
				signboardLabel.Text = LanguageLibrary.GetText ("QuickBuildFloor");
			}
			// 宝石を表示する
			if (jewelFrame != null) {
				jewelFrame.Hide (false);
			}
			if (jewelIcon != null) {
				jewelIcon.Hide (false);
			}
			if (jewelLabel != null) {
				int jewel = fd.CalcQuickBuildJewel ();
				jewelLabel.Text = jewel.ToString ();
				jewelLabel.Hide (false);
			}
		// 空きフロア.
		} else if (fd.FloorState == 4) {
			// 看板ちゃんの赤い看板の文言を変える
			if (signboardLabel != null) {
				signboardLabel.transform.localPosition = new Vector3 (0, 0.035f, 0);
				signboardLabel.Text = LanguageLibrary.GetText ("TenantCollection");
			}
			// 宝石を表示しない
			if (jewelFrame != null) {
				jewelFrame.Hide (true);
			}
			if (jewelIcon != null) {
				jewelIcon.Hide (true);
			}
			if (jewelLabel != null) {
				jewelLabel.Hide (true);
			}
		} else {
			// Other states clear the text without moving the label.
			if (signboardLabel != null) {
				signboardLabel.Text = string.Empty;
			}
			// 宝石を表示しない
			if (jewelFrame != null) {
				jewelFrame.Hide (true);
			}
			if (jewelIcon != null) {
				jewelIcon.Hide (true);
			}
			if (jewelLabel != null) {
				jewelLabel.Hide (true);
			}
		}
	}

	/// <summary>
	/// ポップアップ次へボタンを押した時処理
	/// </summary>
	public virtual void TapPopUpNextButton()
	{
		// Popup 0 runs the quick-build path, popup 1 opens JewelMenuPanel, and any other number
		// only hides the popup.
		mPopup.Hide(true);

		// ポップアップNo.
		if (mPopup.No == 0) {
			// フロアの最速終了に必要なジェエルの数を計算.
			FloorData fd = FloorManager.GetFloorData(mFloor);
			if (fd != null) {
				int jewel = fd.CalcQuickBuildJewel();

				// ジュエルが不足していないかチェック.
				if (!myAppData.IsSubJewel(jewel)) {
					mPopup = UIController.InsufficientJewel(1, this);
					mPopup.Hide(false);
				}

				// 即完了.
				else {
					QuickBuilding();
				}
			}
		}
		else if (mPopup.No == 1) {
			// Opens the jewel purchase menu after the not-enough-jewels popup.
			UIController.Instance.CallMenu("JewelMenuPanel", 0, false);
		}
	}
	
	/// <summary>
	/// ポップアップ戻るボタンを押した時処理
	/// </summary>
	public virtual void TapPopUpBackButton()
	{
		// Back and close both call the popup's Call method.
		mPopup.Call();
	}
	
	/// <summary>
	/// ポップアップ閉じるボタンを押した時処理
	/// </summary>
	public virtual void TapPopUpCloseButton()
	{		
		// クローズ処理.
		mPopup.Call();
	}

	/// <summary>
	/// フロア破棄.
	/// </summary>
	public void DestroyFloorObject()
	{
		// DestroyImmediate removes the floor object right away rather than at the end of the
		// frame.
		DestroyImmediate(this.gameObject);
	}

	/// <summary>
	/// アプリがアクティブになったタイミングに経過時間終了してたらポップアップで開始
	/// </summary>
	private void OnApplicationPause()
	{
		// 工事経過時間依存.
		if (uiElapsedTime != null) {

			// 終了処理.
			if (uiElapsedTime.IsTimeOver ()) {

				// Records whether the build timer had already run out when the pause callback
				// came, which makes EndBuilding show the construction report.
				isSuspendPopUp = true;

			} else {

				isSuspendPopUp = false;
			}
		}

	}

	/// <summary>
	/// アイテムストック価格を返す
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public int GetItemStock(int index, int level)
	{
		// アイテム価格.
		int taxFreeStock = mShopData.GetCost(index, level);

		// 税額計算
		float stockRate = GetItemStockRate();
		// Cost times stock rate, truncated: a cost of 100 at a rate of 1.25 gives 125, and at
		// 1.234 gives 123.
		int taxStock = (int)((float)taxFreeStock * stockRate);
		return taxStock;
	}


	/// <summary>
	/// ストック表示テキスト取得.
	/// </summary>
	/// <returns>The item stock text.</returns>
	public string GetItemStockText(int index, int level)
	{
		return mShopData.GetCost(index, level).ToString();
	}

	/// <summary>
	/// ストック税率文字列を返す
	/// </summary>
	/// <returns>The item stock rate text.</returns>
	public string GetItemStockRateText()
	{
		float stockRate = GetItemStockRate();
		// Only rates outside [1.0, 1.1) produce text: 1.5 gives "×1.5", 0.9 gives "×0.9", and 1.05
		// gives an empty string.
		if (stockRate >= 1.1f || stockRate < 1.0f) {
			return string.Format("×{0:f1}", stockRate);
		}

		return string.Empty;
	}

	/// <summary>
	/// ストック税率を返す
	/// </summary>
	/// <returns>The item stock rate text.</returns>
	public float GetItemStockRate()
	{
		// Starts from 1.0 and adds a tension-based amount per worker that has avatar data, so a
		// floor without workers stays at 1.0.
		float result = 1.0f;

		CommercialFloorData fd = (CommercialFloorData)FloorManager.GetFloorData(mFloor);
		if (fd != null) {
			int cnt = 0;
			foreach(string avatarId in fd.WorkList) {
				AvatarData ad = AvatarManager.GetAvatarData(avatarId);
				if (ad != null) {
					// Each worker's share comes from GameParameter by its tension level.
					result += GameParameter.TensionStockRate(ad.Tension);

					cnt++;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// ランクアップ時の事する系SS変更関数.
	/// </summary>
	/// <param name="rank">Rank.</param>
	public virtual void UpdateRank(int rank){

		if (elvSpaceSprite != null) {
			// Selects the elevator-space frame by rank, so rank 3 uses the sprite named "f_3".
			elvSpaceSprite.spriteId = elvSpaceSprite.GetSpriteIdByName("f_" + rank);
		}

	}

	/// <summary>
	/// 警告アイコン設定.
	/// </summary>
	/// <returns>The to do.</returns>
	/// <param name="data">Data.</param>
	/// <param name="itemIndex">Item index.</param>
	/// <param name="isAutoPlay">If set to <c>true</c> is auto play.</param>
	public void UpdateToDo(CommercialFloorData data, int itemIndex=-1, bool isAutoPlay=false){

		// チュートリアルをすべて消化していなかったら警告アイコンを表示しない
		if (!TutorialManager.IsFinishBattleTutorial ()) {
			// No alerts or to-do entries appear until all battle tutorials are done, and building
			// floors are skipped.
			return;
		}

		// フロア状態.
		if (data != null) {
			if (data.IsBuilding ()) {
				return;
			} 

			// アレの警告設定.
			bool isSalesComplete = false;
			
			// 未雇用の数.
			int emptyNumber = 0;
			
			// 最後に発生するアイコンを取得しておく.
			int spriteId = -1;
			// A slot counts if it has a clerk, or if it is slot 3 with the crazy menu open; any
			// other slot adds to emptyNumber.
			for (int i = 0; i < 4; i++) {
				if (data.IsSetClerk (i) || (i == 3 && isOpenCrazyMenu)) {

					// 警告設定.
					int status = data.ItemStatus [i];
					// The first counted slot in state 1 cancels any alert found so far and ends
					// the scan, so a floor with anything arriving shows no alert.
					if (status == 1) {
						// 警告だしたりしない
						isSalesComplete = false;
						spriteId = -1;

						// デッドエンド
						break;
					}
					// 売切れ.
					if (status == 0 && !isAutoPlay) {
						// A sold-out slot (state 0, when not auto-playing) sets the sellout frame
						// but the scan continues, so a later slot in state 2 replaces it with
						// stock.
						isSalesComplete = true;
						spriteId = selloutSpriteId;
					}
					// 入荷完了.
					else if (status == 2) {
						// State 2 wins immediately: with slot 0 in state 0 and slot 1 in state 2,
						// the stock frame is shown.
						isSalesComplete = true;
						spriteId = stockSpriteId;

						// デッドエンド
						break;
					}
				}
				else {
					// メニューが表示されていないものをカウントしておく.
					emptyNumber++;
				}
			}

			// 警告を出すかチェック.
			if (isSalesComplete || emptyNumber == 4) {
				// The floor joins the to-do list when an alert was found or no slot is staffed;
				// with no staffed slot, spriteId stays -1 and the icon is hidden even though the
				// floor is listed.
				FloorManager.Instance.AddToDoList (data.FloorNo);
				if(itemIndex < 0){
					if (spriteId < 0) {
						alertIcon.Hide (true);
					} else {
						SettingAlertIcon (spriteId);
					}
				}
				else {
					// With an item index, the alert is set after the box-flight effect instead of
					// immediately.
					StartCoroutine (SalesStartProduction (itemIndex, spriteId, isAutoPlay));
				}
			} else {
				FloorManager.Instance.RemoveToDoList (data.FloorNo);
				if(itemIndex < 0){
					if (spriteId < 0) {
						alertIcon.Hide (true);
					} else {
						SettingAlertIcon (spriteId);
					}
				}
				else {
					// Without a new alert, the effect still runs for the item and ends by hiding
					// the icon.
					StartCoroutine (SalesStartProduction (itemIndex, -1, isAutoPlay));
				}
			}

			// 全員雇っていないなら店舗画像のカラーをグレーにする
			if (emptyNumber == 4) {
				// A floor with no staffed slot is greyed out, and any staffed slot returns it to
				// white.
				floorSprite.color = Color.gray;
			}
			else {
				floorSprite.color = Color.white;
			}
		}
	}

	/// <summary>
	/// 入荷→売るの時の演出
	/// </summary>
	/// <returns>The production.</returns>
	/// <param name="itemIndex">Item index.</param>
	/// <param name="spriteId">Sprite identifier.</param>
	/// <param name="isAutoPlay">If set to <c>true</c> is auto play.</param>
	private IEnumerator SalesStartProduction(int itemIndex, int spriteId, bool isAutoPlay)
	{
		// 手動で店舗看板タップして買った時は箱がすっ飛ぶ演出をやる
		if (itemIndex >= 0) {
			// The alert first switches to the "stock2" frame while the box moves.
			alertIcon.spriteId = alertIcon.GetSpriteIdByName("stock2");
			
			// Speed is copied once, so changing value_speed during a flight does not affect it.
			float m_speed = value_speed;
			
			// a*x^2 + bx + c の係数を出すために連立方程式を解くので必要な座標やらをばーん
			Vector3 pos1 = alertIcon.transform.position;
			// The box flies from the alert icon's position to the goods icon's position; the goods
			// icon itself is the object that moves.
			Vector3 pos2 = goodsIcon[itemIndex].transform.position;

			// 移動させる対象.
			Transform target = goodsIcon[itemIndex].transform;

			// エフェクト
			GameObject effectObject = null;

			// 手動で買った時は箱がすっ飛ぶ演出生成
			if (!isAutoPlay) {
				// The goods icon is first placed on the alert icon so the flight starts there.
				target.position = pos1;
				
				// エフェクト生成
				effectObject = EffectSpawner.Create ("stock", target.gameObject);

				// 箱用の軌跡を求める算数ばーん
				float a = value_a;
				// With a fixed, b and c are solved so the parabola passes through both points:
				// from y1 = a·x1² + b·x1 + c and y2 = a·x2² + b·x2 + c, subtracting gives b, and
				// then c = y1 - a·x1² - b·x1.
				float b = ((pos1.y - pos2.y - a * pos1.x * pos1.x + a * pos2.x * pos2.x) / (pos1.x - pos2.x));
				// c places the curve at pos1; checking func at x1 returns pos1.y.
				float c = pos1.y - a * pos1.x * pos1.x - b * pos1.x;
				
				// 軌跡を求める為の時間制御みたいな
				float t = 0.0f;
				
				// 放物線に沿って移動させる
				while(true){
					Vector3 pos = target.position;
					
					// ある座標のy軸（高さ）を求める
					pos.y = func (pos.x, a, b, c);
					
					// 看板から座標に向けてx軸を飛ばす
					pos.x = Mathf.MoveTowards(pos.x, pos2.x, m_speed * Time.deltaTime);
					// Depth is held at the target's z so the box does not drift in depth while
					// moving.
					pos.z = pos2.z; // 何故かzズレる
					
					target.position = pos;
					
					t += m_speed * Time.deltaTime;
					
					// 配置目的地のx軸超えたら終わり
					if(pos.x <= pos2.x){
						// The flight ends by snapping to pos2 once x reaches or passes pos2.x, so
						// the stop test expects travel toward smaller x.
						target.position = pos2;
						break;
					}
					
					yield return null;
				}
				
				// The effect object is stopped and destroyed in a separate coroutine, so this
				// method does not wait for it.
				StartCoroutine(DestroyParticleEffect (effectObject));
			}
			
			// チュートリアル制御
			if(!TutorialManager.IsFinish("t_Sellstart")){
				// The start-selling tutorial is triggered after the item is placed, whether or not
				// the flight ran.
				TutorialManager.Instance.StartTutorial("t_Sellstart", null);
			}
		}

		// A negative sprite id ends with the icon hidden; otherwise SettingAlertIcon shows it,
		// subject to the one-shot hide flag.
		if (spriteId < 0) {
			alertIcon.Hide (true);
		} else {
			SettingAlertIcon (spriteId);
		}

		yield return null;
	}
	
	// a*x^2 + bx + c の式求めるのがアレだからつくっちやった
	private float func(float x, float a, float b, float c){
		// Evaluates the parabola at x; SalesStartProduction uses it for the box's height.
		return a * x * x + b * x + c;
	}
	
	/// <summary>
	/// 発生した箱を突き飛ばす演出が終わったら消しとく
	/// </summary>
	/// <returns>The particle effect.</returns>
	/// <param name="obj">Object.</param>
	private IEnumerator DestroyParticleEffect(GameObject obj){
		
		// Stops emission first so no new particles appear, then destroys the object after one
		// second if it still exists.
		if(obj != null){
			// エフェクト停止
			ParticleEmitter effect = obj.GetComponent<ParticleEmitter>();
			if( effect != null ){
				// Only effects with a legacy ParticleEmitter are stopped; others are just
				// destroyed after the wait.
				effect.emit = false;
			}
			
			yield return new WaitForSeconds(1.0f);
			
			if(obj != null){
				// エフェクト破棄
				DestroyImmediate(obj);
			}
		}
		
		yield return null;
	}
	
	/// <summary>
	/// フレンド側のセットアップ.
	/// </summary>
	public virtual void SetupFriendTower()
	{
		// Friend-tower floors skip Start's icon hiding and all per-frame logic in Update.
		isFriendTower = true;
		if (mFloorButton != null) {
			mFloorButton.Hide (true);
		}
	}

	/// <summary>
	/// エントランスにあるルーム.
	/// </summary>
	/// <param name="floor">Floor.</param>
	/// <param name="fd">Fd.</param>
	/// <param name="sd">Sd.</param>
	public void SetupFriendFloor(int floor, FloorData fd, ShopData sd)
	{
		// ボタン無効
		if (mFloorButton != null) {
			// Read-only setup for a friend's floor: no tap button, no InitSetting, no alerts and
			// no delivery timers.
			mFloorButton.Hide (true);
		}

		// mShopData and mFloor are set directly, while mFloorData is not refreshed here.
		mShopData = sd;

		// フロアにデータを設定
		mFloor = floor;
		// Set before any display work so that Update and Start ignore this floor.
		isFriendTower = true;

		HideResidentialInfo (true);
		HideCommercialInfo (true);

		// フロア表示名をセットアップ
		Color c_color = Color.white;
		string floor_name = string.Empty;
		string floor_sprite_name = string.Empty;

		// ディメンジョンごとにフロア表示名を変える
		int adjust = 1;
		if (MoveTowerDimension.Instance.FriendDimension > 0) {
			adjust = MoveTowerDimension.Instance.FriendDimension * 129 + 2;
		}
		// Same display rule as Setup, but based on FriendDimension: in friend dimension 1, floor
		// 12 shows 12 + 131 - 10 = 133.
		int dispFloor = floor + adjust - 10;
		if (floorSptiteText != null) {
			floorSptiteText.Text = dispFloor.ToString();
		}

		// 宝石消して
		if (jewelFrame != null) {
			jewelFrame.Hide (true);
		}
		if (jewelIcon != null) {
			jewelIcon.Hide (true);
		}
		if (jewelLabel != null) {
			jewelLabel.Hide (true);
		}
		// 看板のメッセージ消して
		if (signboardLabel != null) {
			signboardLabel.Text = string.Empty;
		}
		// 建設中かどうか
		if (fd.IsBuilding()) {
			// Building floors still get a build timer that calls EndBuilding.
			uiElapsedTime.SetEndTime(fd.buildEndTime, this, "EndBuilding", floor);
			
			if (!uiElapsedTime.IsTimeOver())
			{
				floorSprite.spriteId = floorSprite.GetSpriteIdByName("construction");
			}
			floor_name = LanguageLibrary.GetText("UnderConstruction");
			floor_sprite_name = dispFloor.ToString() + "construction";
		}
		// フロアが空かチェック(適しないショップタイプにしたら空になる).
		else if (fd.IsEmpty()) {
			floor_name = LanguageLibrary.GetText("EmptyFloor");
			floorSprite.spriteId = floorSprite.GetSpriteIdByName("construction");
			floor_sprite_name = dispFloor.ToString() + "empty";
		}
		// 商売を行っていればデータからSpriteを作成.
		else {
			floorSprite = GetSpriteFromCollection(sd.spriteCollectionName, sd.id);
			c_color = sd.IndustryColor;

			// Names follow the friend's dimension only when DisplayFriendTower reports a friend
			// tower; otherwise they follow the current dimension.
			if (DisplayFriendTower.IsFriendTower) {
				floor_name = sd.GetName(MoveTowerDimension.Instance.FriendDimension);
			} else {
				floor_name = sd.GetName(MoveTowerDimension.Instance.CurrentDimension);
			}

			floor_sprite_name = dispFloor.ToString() + sd.nameEn;
		}
		// フロア名を設定.
		SetFloorName(floor_name, c_color);
		
		// Sprite色を戻す.
		floorSprite.color = Color.white;
		
		// オブジェクト名をセットしておく.
		this.gameObject.name = floor_sprite_name;
		
		// 警告アイコン非表示
		if (alertIcon != null) {
			alertIcon.Hide (true);
		}
		
		// 商業かどうかで表示を変える
		if (fd.IsCommercial()) {
			// All four goods and state icons are shown without checking which slots are staffed or
			// selling.
			for(int i=0; i<4; i++) {
				goodsIcon[i].spriteId = goodsIcon[i].GetSpriteIdByName(mShopData.GetGoodsImageName(i));
				goodsStateIcon[i].Hide(false);
				goodsIcon[i].Hide(false);
			}
		}
		// 商業でないなら住居.
		else {
			// 収容人数表示
			SettingResidential (fd);
		}
		
		SettingSignboardHanging(string.Empty);
		
		// 割引率を更新.
		UpdateDiscountRate();
		
		// セットアップ終了フラグを設定.
		isSetup = true;
	}


	/// <summary>
	/// フロアフリック時の通常フロア移動関数.
	/// </summary>
	/// <param name="val">Value.</param>
	public void MoveFloor(int val)
	{
		Vector3 floorpos = myTransform.position;
		// Shifts the floor by whole floors: val = -2 moves it down by twice
		// FloorManager.FloorHeight.
		floorpos.y += FloorManager.FloorHeight * val;

		myTransform.position =  floorpos;
	}

	/// <summary>
	/// フロアチェックボックスで終わった時の処理.
	/// </summary>
	/// <param name="dispFloor">Disp floor.</param>
	public void MoveFloorDecide(int dispFloor)
	{
		// 表示フロア番号を更新.
		this.mDispFloor = dispFloor;
		if (floorSptiteText != null) {
			floorSptiteText.Text = mDispFloor.ToString ();
		}

		// フロア等データを取得して表示フロア番号を動かす
		FloorData data = FloorManager.GetFloorData (mFloor);
		// The display number is also stored in the floor data, which must exist for this floor.
		data.DispFloor = this.mDispFloor;
	}

	/// <summary>
	/// 警告スプライト設定.
	/// </summary>
	/// <param name="spriteId">Sprite identifier.</param>
	private void SettingAlertIcon(int spriteId)
	{
		// When the hide flag is set, the frame is still updated but the icon stays hidden this
		// once and the flag is cleared.
		alertIcon.spriteId = spriteId;
		if (isHiddenAlertIcon) {
			isHiddenAlertIcon = false;
			alertIcon.Hide (true);
		} else {
			alertIcon.Hide (false);
		}
	}
	/// <summary>
	/// Selects the frame by name; a null or empty name hides the icon, and a missing icon does
	/// nothing.
	/// </summary>
	protected void SettingAlertIcon(string sprite_name)
	{
		if (alertIcon != null) {
			if (string.IsNullOrEmpty (sprite_name)) {
				alertIcon.Hide (true);
			} else {
				alertIcon.spriteId = alertIcon.GetSpriteIdByName (sprite_name);
				alertIcon.Hide (false);
			}
		}
	}
	
	/// <summary>
	/// 看板のセットアップ.
	/// </summary>
	/// <param name="text">Text.</param>
	protected void SettingSignboardHanging(string text)
	{
		// 有無判断.
		if (mSignboardHanging != null && mSignboardHangingLabel != null) {
			// セットアップ.
			if (string.IsNullOrEmpty(text)) {
				// An empty or null text hides both the sign and its label; a non-empty text shows
				// both.
				mSignboardHanging.Hide(true);
				mSignboardHangingLabel.Hide(true);
			}
			else {
				mSignboardHanging.Hide(false);
				mSignboardHangingLabel.Text = text;
				mSignboardHangingLabel.Hide(false);
			}
 		}
	}

	/// <summary>
	/// フロアデータ、ショップデータのタイプ.
	/// </summary>
	/// <param name="type">Type.</param>
	public bool CheckFloorType(int type)
	{
		// Compares against the mFloorData snapshot from InitSetting, giving false when there is
		// none.
		if (mFloorData != null) {
			return (mFloorData.FloorType == type);
		}
		return false;
	}
	
	/// <summary>
	/// フロアデータ、ショップデータの業種.
	/// </summary>
	/// <param name="type">Type.</param>
	public bool CheckIndustryType(int type)
	{
		// Same snapshot comparison, for the industry type.
		if (mFloorData != null) {
			return (mFloorData.IndustryType == type);
		}
		return false;
	}

	/// <summary>
	/// フロアのボタンの制御.
	/// </summary>
	protected virtual void UpdateFloorButton()
	{
		// Outside feeding mode, the button is enabled exactly when no menu is open, and it is
		// written only when its state changes.
		if (mFloorButton != null) {
			// 給餌中は何もしない.
			if (myAppData.IsFeedingMode()) {
				// In feeding mode the button keeps whatever state it had.
				return;
			}

			// 開いていたら無効.
			if (UIController.IsOpenMenu) {
				if (mFloorButton.controlIsEnabled) {
					mFloorButton.controlIsEnabled = false;
				}
			}
			// 開いてなければ有効.
			else {
				if (!mFloorButton.controlIsEnabled) {
					mFloorButton.controlIsEnabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Outside feeding mode, UpdateFloorButton resets the button on the next frame according to
	/// whether a menu is open.
	/// </summary>
	public virtual void EnableButton(){
		if (mFloorButton != null) {
			mFloorButton.controlIsEnabled = true;
		}
	}

	public virtual void DisableButton(){
		if (mFloorButton != null) {
			mFloorButton.controlIsEnabled = false;
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// お急ぎ
	/// </summary>
	/// <param name="rank"></param>
	/// <returns></returns>
	private int RankEfficacyDelivery(int rank) {
		// Delivery boost for a rank, in minutes for ShorteningDelivering; a negative value means
		// finish at once.
		int cri_time = GameParameter.RankEfficacyDelivery (rank);
		return cri_time;
	}
	
	/// <summary>
	/// Sale boost for a rank, as a unit count for ShorteningSellItem; a negative value means end
	/// the sale.
	/// </summary>
	private int RankEfficacySell(int rank) {
		int cri = GameParameter.RankEfficacySell (rank);
		return cri;
	}

	/// <summary>
	/// 商品作り中or売ってる中をランダムに効率化する
	/// </summary>
	/// <returns>The crazy.</returns>
	/// <param name="rank">Rank.</param>
	public int RandomQuick(int rank, out string itemName, out int efficacy){

		// 出力値の初期化
		itemName = string.Empty;
		// Returns -1 when nothing was boosted, 0 for a delivery and 1 for a sale; itemName and
		// efficacy stay empty and 0 unless a boost happens.
		efficacy = 0;

		// 結果(-1:なし 0:入荷 1:販売).
		int res = -1;

		// 店なら処理しる
		if (mFloorData != null && mFloorData.IsCommercial()) {
			CommercialFloorData data = (CommercialFloorData)mFloorData;

			// 作りチュー変数.
			bool isDelivering = false;

			// 売ってるチュー変数.
			bool isOnSale = false;

			// 各変数.
			int saling_count = 0;
			int saling_index = -1;

			// Scans all four slots to see whether anything is delivering or selling, and tracks
			// the selling slot with the most stock.
			for(int i = 0; i < 4; i++){

				// 作ってるチュー
				if(data.IsDelivering(i)){
					isDelivering = true;
				}

				// 売ってるチュー
				if(data.IsOnSale(i)){

					isOnSale = true;

					// 販売数が最も多いものを保持.
					if(saling_count < data.Sales[i]){
						// Uses a strict comparison, so ties keep the lower index: Sales of 5 in
						// slot 0 and 5 in slot 2 pick slot 0.
						saling_count = data.Sales[i];
						saling_index = i;
					}
				}
			}

			// 同時に持ってた時はランダムでどちらかに絞る.
			if(isDelivering && isOnSale){
				// When both deliveries and sales are running, a coin flip (0 or 1) keeps one of
				// them.
				if(UnityEngine.Random.Range(0, 2) == 0){
					isDelivering = false;
				}
				else{
					isOnSale = false;
				}
			}


			// 作り中かどうか
			if(isDelivering){

				// Scans from slot 3 down, so the highest delivering slot is boosted.
				for (int i = 3; i >= 0; i--) {
					if(data.IsDelivering(i)){
						
						efficacy = RankEfficacyDelivery(rank);

						// マイナスなら即完了
						if(efficacy < 0){
							// A negative efficacy finishes the delivery; otherwise the end time
							// moves earlier by that many minutes.
							EndDeliverItem(i);
						}else{
							ShorteningDelivering(i, 0, efficacy, 0);
						}

						itemName = mShopData.GetItemName(i);
						res = 0;
						
						break;
					}
				}
			}
			else if(isOnSale){
				// 売上効率
				efficacy = RankEfficacySell(rank);

				// マイナスなら売り終わる
				if(efficacy < 0){
					// A negative efficacy ends the sale and pays out the rest; otherwise that many
					// units are sold at once.
					EndSellItem(saling_index);
				}else{
					ShorteningSellItem(saling_index, efficacy);
				}

				itemName = mShopData.GetItemName(saling_index);
				res = 1;
			}
		}

		return res;
	}

	/// <summary>
	/// フロアレベル取得
	/// </summary>
	/// <value>The floor level.</value>
	public int FloorLevel
	{
		// Reads the level from the InitSetting snapshot, giving 0 when there is no floor data.
		get { return mFloorData != null ? mFloorData.Level : 0; }
	}
}
