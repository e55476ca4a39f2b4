using UnityEngine;
using static Constants;
using System;
using System.Collections;
using System.Collections.Generic;
using GameTables;

public class RaidFloorController : MonoBehaviour
{
	public Shutter shutter = null;

	protected Transform myTransform = null;
	protected ApplicationData myAppData = null;
	protected tk2dSprite floorSprite;
	protected SpriteText floorSptiteText;
	protected SpriteText floorName;
	protected UIButton mFloorButton;
	protected tk2dSprite elvSpaceSprite;

	/** Is finishing setup object? */
	protected bool isSetup = false;
	/** Culling Point */
	protected CullingPoint cullingPoint;

	/** Residential Info */
	private tk2dSprite stayFrameSprite;
	private SpriteText nowStayNumLabel;
	private SpriteText maxStayNumLabel;
	private int preStayNum = -1;
	private int preStayMax = -1;
	
	/** Shop Data */
	public ShopData mShopData = default(ShopData);
	/** Temporary Floor from Raid dungeon(into visual object) */
	protected int mFloor = 0;
	/** Display this floor on the game screen */
	private int mDispFloor = 0;
	/** Floor data from raid */
	protected RaidFloorData mFloorData = null;
	/** Delivery End Time */
	private System.DateTime deliveryEndTime;

	protected float width;
	protected float height;

	public static readonly Vector3 MonsterPosition = new Vector3( 0.4f, 0.05f, -0.5f );
	public static readonly Vector3 FrontLine = new Vector3( 0.2f, 0.0f, 0.0f );
	
	/// <summary>
	/// ルートのゲームオブジェクトを返す
	/// </summary>
	/// <value>The floor game object.</value>
	public GameObject FloorGameObject
	{
		get
		{
			return gameObject;
		}
	}

	/// <summary>
	/// ルートのトランスフォームを返す
	/// </summary>
	/// <value>The floor transform.</value>
	public Transform FloorTransform
	{
		get
		{
			return myTransform;
		}
	}

	/// <summary>
	/// 親トランスフォームを設定
	/// </summary>
	/// <param name="_parent">ペアレントに設定する親オブジェクト</param>
	public void SetParent( Transform _parent )
	{
		myTransform.parent = _parent;
	}

	/// <summary>
	/// ポジションを設定・取得
	/// </summary>
	/// <value>The position.</value>
	public Vector3 Position
	{
		get
		{
			return myTransform.position;
		}
		set
		{
			myTransform.position = value;
		}
	}

	/// <summary>
	/// ローカルポジションを設定・取得
	/// </summary>
	/// <value>The local position.</value>
	public Vector3 LocalPosition
	{
		get
		{
			return myTransform.localPosition;
		}
		set
		{
			myTransform.localPosition = value;
		}
	}

	/// <summary>
	/// Gets the name of the floor.
	/// </summary>
	/// <value>The name of the floor.</value>
	public string FloorName {
		get {
			if (floorName != null) {
				return floorName.text;
			} else {
				return string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Sets the name of the floor.
	/// </summary>
	/// <param name="_name">Name.</param>
	public void SetFloorName(string _name, Color col) {
		if (floorName != null) {
			floorName.color = col;
			floorName.Text = _name;
		}
	}

	/// <summary>
	/// 住宅情報ユーザーの到着数情報を表示/非表示
	/// </summary>
	/// <param name="isHidden">If set to <c>true</c> is hidden.</param>
	/// <param name="now">Now.</param>
	/// <param name="max">Max.</param>
	private void HideResidentialInfo( bool isHidden, int now = -1, int max = -1, bool isProduction = false ) {
		if ( stayFrameSprite != null ) {
			stayFrameSprite.Hide( isHidden );
		}

		if ( nowStayNumLabel != null && maxStayNumLabel != null ) {
			nowStayNumLabel.Hide( isHidden );
			maxStayNumLabel.Hide( isHidden );

			if ( now >= 0 && preStayNum != now ) {
				nowStayNumLabel.Text = now.ToString();
				preStayNum = now;
			}
			if ( max > 0 && preStayMax != max ) {
				maxStayNumLabel.Text = max.ToString();
				preStayMax = max;
			}
		}
	}
	
	/// <summary>
	/// Gets the mission identifier.
	/// </summary>
	/// <value>The mission identifier.</value>
	public int MissionId {
		get {
			return missionId;
		}
	}

	private int missionId = -1;

	/// <summary>
	/// Gets the crazy menu identifier.
	/// </summary>
	/// <value>The crazy menu identifier.</value>
	public string CrazyMenuId {
		get {
			return cmId;
		}
	}

	private string cmId = string.Empty;

	/// <summary>
	/// Gets the index of the crazy menu.
	/// </summary>
	/// <value>The index of the crazy menu.</value>
	public int CrazyMenuIndex {
		get {
			return cmIndex;
		}
	}

	private int cmIndex = -1;

	/// <summary>
	/// フロア数取得
	/// </summary>
	/// <value>The floor.</value>
	public int Floor
	{
		get
		{
			return mFloor;
		}
	}

	/// <summary>
	/// 表示用のフロア数取得
	/// </summary>
	/// <value>The display floor.</value>
	public int DispFloor
	{
		get
		{
			return mDispFloor;
		}
	}

	/// <summary>
	/// フロアレベルの表示/非表示
	/// </summary>
	/// <param name="isHidden">If set to <c>true</c> is hidden.</param>
	private void HideFloorLevel( bool isHidden ) {
		levelLabel.Hide( isHidden );
		levelFrame.Hide( isHidden );
	}

	/// <summary>
	/// floorSpriteを初期化（無かったら取得）
	/// </summary>
	/// <param name="getSize">スプライトサイズを取得するかどうか.</param>
	protected void InitSprite( bool getSize = false ) {
		
		//	床オブジェクトにローカルスプライトが設定されていなかったら子から取得
		floorSprite = GetComponent<tk2dSprite>();
		if ( floorSprite == null ) {
			Transform _sprite = myTransform.Find( "FloorSprite" );
			if (_sprite != null) {
				floorSprite = _sprite.GetComponent<tk2dSprite>();
			}
		}

		if ( getSize ) {
			GetSpriteSize();
		}
	}

	/// <summary>
	/// スプライトのサイズを取得
	/// </summary>
	protected void GetSpriteSize()
	{
		if (floorSprite != null)
		{
			floorSprite.GetMeshSize(ref width, ref height);
		}
	}

	protected void InitButton( float w, float h ) {
		if ( mFloorButton != null ) {
			mFloorButton.Setup( w, h );
			Vector3 _localPos = mFloorButton.transform.localPosition;
			_localPos.y = ( h / 2.0f );
			mFloorButton.transform.localPosition = _localPos;
		}
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake()
	{
		myTransform = transform;

		InitSprite();

		myAppData = ApplicationDataManager.AppData;

		Transform _children = null;

		//	ボタン
		if ( mFloorButton == null ) {
			_children = myTransform.Find( "FloorButton" );
			if ( _children != null ) {
				mFloorButton = _children.GetComponent<UIButton>();
			}
		}

		//	空間サイン
		if ( elvSpaceSprite == null ) 
		{
			_children = myTransform.Find( "ElvSpace" );
			if ( _children != null ) {
				elvSpaceSprite = _children.GetComponent<tk2dSprite>();
			}
		}

		//	エレベーターのフロア数
		if ( floorSptiteText == null ) 
		{
			_children = myTransform.Find( "ElvSpace/FloorNum" );
			if ( _children != null ) {
				floorSptiteText = _children.GetComponent<SpriteText>();
			}
		}

		//	フロア名
		if ( floorName == null ) 
		{
			_children = myTransform.Find( "FloorName" );
			if ( _children != null ) {
				floorName = _children.GetComponent<SpriteText>();
			}
		}

		// Culling Point
		if ( cullingPoint == null ) {
			_children = myTransform.Find( "FloorSprite" );
			if ( _children != null ) {
				cullingPoint = _children.GetComponent<CullingPoint>();
			}
		}

		// Residential Info
		if ( stayFrameSprite == null ) {
			_children = myTransform.Find( "ElvSpace/StayFrame" );
			if ( _children != null ) {
				stayFrameSprite = _children.GetComponent<tk2dSprite>();
			}
		}
		if ( maxStayNumLabel == null ) {
			_children = myTransform.Find( "ElvSpace/StayFrame/MaxStayNum" );
			if ( _children != null ) {
				maxStayNumLabel = _children.GetComponent<SpriteText>();
			}
		}
		if ( nowStayNumLabel == null ) {
			_children = myTransform.Find( "ElvSpace/StayFrame/NowStayNum" );
			if ( _children != null ) {
				nowStayNumLabel = _children.GetComponent<SpriteText>();
			}
		}
		
		//	初期化は完了していない
		isSetup = false;
	}

	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Inits the setting.
	/// </summary>
	/// <param name="floor">Floor.</param>
	public void InitSetting( int floor ) {
		mFloor = floor;
		missionId = -1;
		cmId = string.Empty;
		cmIndex = -1;

		if ( mFloorButton != null ) {
			mFloorButton.scriptWithMethodToInvoke = this;
			mFloorButton.methodToInvoke = "TapFloorButton";
		}

		HideResidentialInfo( true );
		preStayMax = -1;
		preStayNum = -1;
		
		mFloorData = RaidManager.GetFloorData( mFloor );
	}

	/// <summary>
	/// Inits the setting.
	/// </summary>
	/// <param name="floor">Floor.</param>
	/// <param name="sd">Sd.</param>
	public void InitSetting( int floor, ShopData sd ) {
		InitSetting( floor );
		
		mShopData = sd;

		ItemData itemData = mShopData.GetItemData( 3 );
		cmId = itemData.Id;
		var data = MissionLibrary.GetDataForCrazyMenuName( itemData.Id, ref cmIndex );
		if ( data != null ) {
			missionId = data.Id;
		}
	}

	/// <summary>
	/// Setup the specified floorInVisual, fd and sd.
	/// </summary>
	/// <param name="floorInVisual">Floor in visual.</param>
	/// <param name="fd">Fd.</param>
	/// <param name="sd">Sd.</param>
	public void Setup( int floorInVisual, RaidFloorData fd, ShopData sd ) {

		InitSetting( floorInVisual, sd );

		Color col = Color.white;
		string spriteName = string.Empty;

		// Floor No
		mDispFloor = fd.FloorNo + 1;
		if ( floorSptiteText != null ) {
			floorSptiteText.Text = mDispFloor.ToString();
		}
		fd.DispFloor = mDispFloor;

		// Sprite
		floorSprite = GetSpriteFromCollection( sd.spriteCollectionName, sd.id );

		// Color Name
		col = sd.IndustryColor;
		spriteName = mDispFloor.ToString() + sd.nameEn;

		// Floor Name
		SetFloorName( ShopData.GetIndustryName( (Constants.EIndustryType)fd.IndustryType ), col );
		
		// Reset Color
		floorSprite.color = Color.white;

		// Naming
		gameObject.name = spriteName;
		
		// Sign Board
		SetupSignBoard( fd );

		// Floor Level
		SetLevelLabel( -1 );

		// isSetup
		isSetup = true;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
	}

	/// <summary>
	/// Taps the floor button.
	/// </summary>
	public virtual void TapFloorButton()
	{
	}

	/// <summary>
	/// Gets the sprite from collection.
	/// </summary>
	/// <returns>The sprite from collection.</returns>
	/// <param name="collectionName">Collection name.</param>
	/// <param name="spriteName">Sprite name.</param>
	private tk2dSprite GetSpriteFromCollection( string collectionName, string spriteName ) {
		
		if ( collectionName == null || spriteName == null ) {
			return null;
		}
		
		tk2dSpriteCollectionData _spriteCollection = RaidManager.Instance.GetFloorSpriteCollection( collectionName );
		floorSprite.SwitchCollectionAndSprite( _spriteCollection, 0 );
		floorSprite.spriteId = floorSprite.GetSpriteIdByName( spriteName );
		
		return floorSprite;
	}

	/// <summary>
	/// Sets up sign board.
	/// </summary>
	/// <param name="fd">Floor Data</param>
	private void SetupSignBoard( RaidFloorData fd ) {

		if ( fd == null ) {
			return;
		}

		if ( signboardLabel != null ) {
			signboardLabel.Text = string.Empty;
		}

		if ( jewelFrame != null ) {
			jewelFrame.Hide( true );
		}
		if ( jewelIcon != null ) {
			jewelIcon.Hide( true );
		}
		if ( jewelLabel != null ) {
			jewelLabel.Hide( true );
		}
	}

	protected UIPopUpMenu mPopup;

	/// <summary>
	/// Taps the pop up back button.
	/// </summary>
	public virtual void TapPopUpBackButton() {
		mPopup.Call();
	}
	
	/// <summary>
	/// Taps the pop up close button.
	/// </summary>
	public virtual void TapPopUpCloseButton() {
		mPopup.Call();
	}

	/// <summary>
	/// Destroys the floor object.
	/// </summary>
	public void DestroyFloorObject() {
		DestroyImmediate( gameObject );
	}

	/// <summary>
	/// Raises the application pause event.
	/// </summary>
	void OnApplicationPause() {
	}

	/// <summary>
	/// モンスターの配置位置を求める
	/// </summary>
	/// <returns>The monster position.</returns>
	public Vector3 GetMonsterPosition() {
		Vector3 _root = myTransform.position;
		return new Vector3( ( _root.x + MonsterPosition.x ), ( _root.y + MonsterPosition.y ), ( _root.z + MonsterPosition.z ) );
	}

	/// <summary>
	/// プレイヤーキャラが床のどこまで立つかを求める(現在モンスターはこの座標から再生される)
	/// </summary>
	/// <returns>The front line.</returns>
	public Vector3 GetFrontLine() {
		Vector3 _root = myTransform.position;
		return new Vector3( _root.x + FrontLine.x, _root.y + FrontLine.y, _root.z + FrontLine.z );
	}

	/// <summary>
	/// Updates the rank.
	/// </summary>
	/// <param name="rank">Rank.</param>
	public virtual void UpdateRank( int rank ) {
		if ( elvSpaceSprite != null ) {
			elvSpaceSprite.spriteId = elvSpaceSprite.GetSpriteIdByName( "f_" + rank );	
		}
	}

	/// <summary>
	/// エフェクトを生成する
	/// </summary>
	/// <param name="_name">Assets/Resources/FloorsRes/内の生成したいエフェクトのオブジェクト名(エフェクトを複数個持っているオブジェクトはうまく生成できない)</param> 
	private void GeneratingEffect( string _name ) {
		string _full = "FloorsRes/" + _name;
		GameObject _child = Instantiate( Resources.Load(_full, typeof( GameObject ) ) ) as GameObject;
		if ( _child != null ) {
			_child.transform.parent = myTransform;
			StartCoroutine ( DestroyEffect ( _child ) );
		}
	}

	/// <summary>
	/// Destroies the effect when destroy.
	/// </summary>
	/// <returns>The effect.</returns>
	/// <param name="obj">Object.</param>
	private IEnumerator DestroyEffect( GameObject obj ) {
		if ( obj != null ) {
			Animation anim = obj.GetComponent<Animation>();
			if ( anim != null ) {
				while ( anim.isPlaying ) {
					yield return null;
				}
			}
			DestroyImmediate( obj );
		}
		yield return null;
	}
				
	/// <summary>
	/// シャッターを生成して上る(下る)
	/// </summary>
	public void GenerateShutter( Action onEvent ) {
		Shutter _child = Instantiate( shutter ) as Shutter;
		if ( _child != null ) {
			_child.transform.parent = myTransform;
			_child.transform.localPosition = new Vector3( 1.30f, 0.0f, 0.0f );
			_child.Play( null, onEvent );
		}
	}
	
	/// <summary>
	/// フロアのタイプを確認
	/// </summary>
	///	<param name="type">Floor Type</param>
	public bool CheckFloorType( int type ) {
		if ( mFloorData != null ) {
			return ( mFloorData.FloorType == type ); 
		}
		return false;
	}

	/// <summary>
	/// 産業のタイプを確認
	/// </summary>
	///	<param name="type">Industry Type</param>
	public bool CheckIndustryType( int type ) {
		if ( mFloorData != null ) {
			return ( mFloorData.IndustryType == type );
		}
		return false;
	}

	/*****
	 * FloorButton Methods
	 *****/
	/// <summary>
	/// Updates the floor button.
	/// </summary>
	protected virtual void UpdateFloorButton() {
		if ( mFloorButton != null ) {
			if ( cullingPoint.IsVisible() && !UIController.IsOpenMenu ) {
				mFloorButton.controlIsEnabled = true;
			}
			else {
				mFloorButton.controlIsEnabled = false;
			}
		}
	}
	
	/// <summary>
	/// Enables the button.
	/// </summary>
	public virtual void EnableButton() {
		if ( mFloorButton != null ) {
			mFloorButton.controlIsEnabled = true;
		}
	}
	
	/// <summary>
	/// Disables the button.
	/// </summary>
	public virtual void DisableButton() {
		if ( mFloorButton != null ) {
			mFloorButton.controlIsEnabled = false;
		}
	}

	/**
	 * FloorLevel Methods
	 */
	public tk2dSprite levelFrame;
	public SpriteText levelLabel;
	public void SetLevelLabel( int enemyLeft ) {
		string text = null;
		if ( enemyLeft < 0 ) {
			text = "???";
		}
		else if ( LibraryManager.IsJapaneseLanguage() ) {
			text = string.Format( "残{0}人", enemyLeft );
		}
		else {
			text = enemyLeft.ToString();
		}

		Color col = mShopData.IndustryColor;
		levelLabel.color = col;
		levelLabel.Text = text;

		HideFloorLevel( false );
	}

	/**
	 * JewelBoard
	 */
	public SpriteText signboardLabel;

	private tk2dSprite jewelFrame;
	private tk2dSprite jewelIcon;
	private SpriteText jewelLabel;
}
