/*
 * Holds the player's session state in one mutable object: the current game mode, coin and jewel
 * balances, the pending on-screen increase and decrease amounts for each, upgrade levels, sound
 * flags, battle item levels and push notification options. AddCoin and AddJewel change a balance,
 * add to the display counters and, unless told not to save, persist through
 * CrazyTowerDatabaseHelper. UpgradeSlot and UpgradeElv likewise increment a level and persist it.
 * The mode is a plain int read by the Is...Mode checks. SetNormalMode and SetBattleMode also
 * enable or disable the FloorManager cloud buttons, so FloorManager.Instance must exist when they
 * run.
 */
using UnityEngine;

public class ApplicationData
{
	/// <summary>
	/// Sizes the push notification option array, both at construction and in Reset.
	/// </summary>
	private const int MAX_PUSHNOTIFICATION_OPTION = 7;

	/// <summary>
	/// 0 is normal, 1 battle, 2 feeding and 3 raid, as read by IsNormalMode through IsRaidMode.
	/// </summary>
	private int gameMode = 0;

	public bool isContinueJewel = false;
	public bool isPause = false;

	private double coin = 0;
	private int poolCoin = 0;
	/// <summary>
	/// Display counters: additions accumulate as a positive total and subtractions as a negative
	/// total until the matching property clears them.
	/// </summary>
	private int dispAddCoin = 0;
	private int dispSubCoin = 0;

	private int jewel = 0;
	private int dispAddJewel = 0;
	private int dispSubJewel = 0;

	public float bgmVolume = 0.8f;

	private int slotLevel = 1;
	private int elvLevel = 1;
	
	private bool isSe = true;
	private bool isBgm = true;
	
	private int btItemChargeLevel = 1;
	private int btItemCostLevel   = 1;
	/// <summary>
	/// One level per battle item, each set to 1 by the constructor and again by Reset.
	/// </summary>
	private int[] btItemLevel = new int[4];
	
	private bool isPlaySlot = false;
	private float luckyTime = 0f;
	
	private bool[] pushNotificationOption = new bool[MAX_PUSHNOTIFICATION_OPTION];
	
	private bool isReview = false;

	/// <summary>
	/// Starts at -1; nothing in this class changes it except the property setter.
	/// </summary>
	private int autoPlaySlotCount = -1;
	
	private string noticeId = string.Empty;

	private bool breedingLoginBonus = false;

	public ApplicationData()
	{
		for (int i = 0, iMax = btItemLevel.Length; i < iMax; ++i)
		{
			btItemLevel[i] = 1;
		}
	}
	
	public int GameMode
	{
		get{ return gameMode; }
		set{ gameMode = value; }
	}

	public bool IsNormalMode()
	{
		return (gameMode == 0);
	}

	public bool IsBattleMode()
	{
		return (gameMode == 1);
	}

	public bool IsFeedingMode()
	{
		return (gameMode == 2);
	}

	public bool IsRaidMode()
	{
		return (gameMode == 3);
	}

	public bool IsContinueJewel
	{
		set{ isContinueJewel = value; }
		get{ return isContinueJewel; }
	}

	public bool IsPause
	{
		set{ isPause = value; }
		get{ return isPause; }
	}

	/**
	 * ゲームモードの切り替え
	 */
	public void ChangeGameMode(Constants.EGameMode gameMode_){
		// Only toggles between normal (0) and battle (1); feeding and raid are left unchanged, and
		// unlike SetNormalMode and SetBattleMode no FloorManager buttons are touched.
		if (gameMode == 0) {
			gameMode = 1;
		} else if (gameMode == 1) {
			gameMode = 0;
		}
	}

	public double CurrentCoin
	{
		get{ return coin;}
		set{ coin = value; }
	}
	
	public int PoolCoin
	{
		get{ return poolCoin;}
		set{ poolCoin = value; }
	}

	public int DispAddCoin
	{
		get{ return dispAddCoin; }
		// Any assignment to this and the other three display properties clears the counter to
		// zero, whatever value is assigned.
		set{ dispAddCoin = 0; }
	}
	
	public int DispSubCoin
	{
		get{ return dispSubCoin; }
		set{ dispSubCoin = 0; }
	}
	
	public int CurrentJewel
	{
		get{ return jewel; }
		set{ jewel = value; }
	}

	public int DispAddJewel
	{
		get{ return dispAddJewel; }
		set{ dispAddJewel = 0; }
	}
	
	public int DispSubJewel
	{
		get{ return dispSubJewel; }
		set{ dispSubJewel = 0; }
	}
	
	public int SlotLevel
	{
		get{ return slotLevel; }
		set{ slotLevel = value; }
	}
	
	public int ElvLevel
	{
		get{ return elvLevel; }
		set{ elvLevel = value; }
	}

	public bool IsSE
	{
		get{ return isSe; }
		set{ isSe = value; }
	}

	public bool IsBGM
	{
		get{ return isBgm; }
		set{ isBgm = value; }
	}

	public int BattleItemChargeLevel
	{
		get{ return btItemChargeLevel; }
		set{ btItemChargeLevel = value; }
	}

	public int BattleItemCostLevel
	{
		get{ return btItemCostLevel; }
		set{ btItemCostLevel = value; }
	}

	public int[] BattleItemLevel
	{
		// Returns the array itself, so changing its elements changes this object's state.
		get{ return btItemLevel;}
		set { btItemLevel = value; }
	}

	public bool IsPlaySlot
	{
		get { return isPlaySlot; }
		set { isPlaySlot = value; }
	}
	
	public float LuckyTime
	{
		get { return luckyTime; }
		set { luckyTime = value; }
	}

	public bool[] PushNotificationOption
	{
		get{ return pushNotificationOption; }
		set{ pushNotificationOption = value; }
	}

	public bool IsReview
	{
		get{ return isReview; }
		set { isReview = value; }
	}

	public int AutoPlaySlotCount
	{
		get{ return autoPlaySlotCount; }
		set{ autoPlaySlotCount = value; }
	}

	public string NoticeId
	{
		get { return noticeId; }
		set { noticeId = value; }
	}

	public bool BreedingLoginBonus
	{
		get { return breedingLoginBonus; }
		set { breedingLoginBonus = value; }
	}

	/**
	 * コイン計算
	 * @param val 計算する数値
	 * @param isAddEffect コイン増減を表示するかどうか(false デフォルトは表示しない）
	 * 
	 */
	public double AddCoin(double val, bool isAddEffect = false, bool isSave = true)
	{
		double sub = 0;
		
		// Coins are not clamped at zero the way jewels are in AddJewel: a balance of 10 plus a val
		// of -30 becomes -20.
		coin += val;
		
		if (val > 0)
		{
			if (isAddEffect)
			{
				// The cast drops any fraction, so a gain of 2.7 coins is shown as 2.
				dispAddCoin += (int)val;
			}
		}
		else
		{
			// Zero also lands here; a negative val is added as-is, so the counter grows more
			// negative, e.g. -50 then -20 gives -70.
			dispSubCoin += (int)val;
		}

		if (isSave) 
		{
			// データベースにコインを商品番号と増減を保存
			CrazyTowerDatabaseHelper.Instance.UpdateCoinJewel(0, 0);	
		}

		return sub;
	}

	public void AddPoolCoin(int value)
	{
		poolCoin += value;
	}

	/**
	 * ジュエル計算
	 * @param val 計算する数値
	 * @param jewelId 商品ID どこで得たジュエルか
	 * @param isAddEffect ジュエル増減を表示するかどうか(true デフォルトは表示する）
	 */
	public int AddJewel(int val, int jewelId = 0, bool isAddEffect = true, bool isSave = true)
	{
		int sub = 0;	// 計算後にマイナスになっていたらマイナスの値

		jewel += val;
		// Example: jewel 3 and val -5 give -2, so sub becomes 2 and jewel is clamped to 0, while
		// dispSubJewel still receives the full -5 and the save records -5.
		if (jewel < 0)
		{
			sub = Mathf.Abs(jewel);
			jewel = 0;
		}

		if (val > 0)
		{
			if (isAddEffect)
			{
				dispAddJewel += val;
			}
		}
		else
		{
			dispSubJewel += val;
		}


		if (isSave)
		{
			// データベースにジュエルを商品番号と増減を保存
			CrazyTowerDatabaseHelper.Instance.UpdateCoinJewel(jewelId, val);
		}
		// Returns the shortfall the balance could not cover, or 0 when it covered the whole
		// amount.
		return sub;
	}

	public void AddDispJewel(int val)
	{
		// Only positive amounts are queued for display; zero and negative values are ignored, and
		// the balance itself is never touched.
		if (val <= 0)
		{
			return;
		}

		dispAddJewel += val;
	}

	public bool IsSubCoin(int val){
		// Allows the balance to reach exactly zero: coin 100 with val 100 returns true, val 101
		// returns false.
		return coin - val >= 0;
	}

	public bool IsSubJewel(int val){
		return jewel - val >= 0;
	}
	
	public bool IsSlotMaxLevel()
	{
		// Level 3 counts as the slot maximum, and 7 is the elevator maximum below; UpgradeSlot and
		// UpgradeElv apply no cap themselves.
		return (slotLevel >= 3);
	}
	
	public bool IsElvMaxLevel()
	{
		return (elvLevel >= 7);
	}

	public bool IsJewelAddAvailable()
	{
		// Order matters: the continue flag allows jewels even in battle mode; otherwise battle
		// mode blocks them, and outside battle they are granted only while Unity's loaded scene
		// index equals Constants.Scene.GAME.
		if (IsContinueJewel)
		{
			return true;
		}
		else if (IsBattleMode())
		{
			return false;
		}
		// ロビーシーンからはジュエルをもらえない
		else if (Application.loadedLevel != (int)Constants.Scene.GAME)
		{
			return false;
		}

		return true;
	}

	/**
	 * スロットレベルアップ
	 */
	public void UpgradeSlot()
	{
		// Incremented in memory before the database helper is asked to store the level.
		slotLevel++;
		// データベースにスロットLvを更新して保存
		CrazyTowerDatabaseHelper.Instance.UpdateSlotLevel();
	}
	
	/**
	 * エレベーターレベルアップ
	 */
	public void UpgradeElv()
	{
		elvLevel++;
		// データベースにエレベーターLvを更新して保存
		CrazyTowerDatabaseHelper.Instance.UpdateElevatorLevel();
	}

	/**
	 * データのリセット
	 */
	public void Reset()
	{
		// Leaves isContinueJewel, bgmVolume, autoPlaySlotCount, noticeId and breedingLoginBonus as
		// they were.
		gameMode = 0;
		isPause = false;
		coin = 0;
		poolCoin = 0;
		dispAddCoin = 0;
		dispSubCoin = 0;
		jewel = 0;
		dispAddJewel = 0;
		dispSubJewel = 0;
		slotLevel = 1;
		elvLevel = 1;
		isSe = true;
		isBgm = true;
		btItemChargeLevel = 1;
		btItemCostLevel   = 1;
		isPlaySlot = false;
		luckyTime = 0f;
		isReview = false;
		// Fresh arrays replace the old ones, so arrays handed out earlier through BattleItemLevel
		// or PushNotificationOption no longer reflect this object.
		btItemLevel = new int[4];
		for (int i = 0, iMax = btItemLevel.Length; i < iMax; ++i)
		{
			btItemLevel[i] = 1;
		}
		pushNotificationOption = new bool[MAX_PUSHNOTIFICATION_OPTION];
		for (int i = 0; i < pushNotificationOption.Length; ++i )
		{
			// Turns every notification option on, whereas the constructor leaves them all false.
			pushNotificationOption[i] = true;
		}
	}

	public void SetNormalMode()
	{
		gameMode = 0;

		FloorManager.Instance.CloudDimButtonDN.Enable();
		FloorManager.Instance.CloudDimButtonUP.Enable();
	}

	public void SetBattleMode()
	{
		gameMode = 1;

		FloorManager.Instance.CloudDimButtonDN.Disable();
		FloorManager.Instance.CloudDimButtonUP.Disable();
	}

	public void SetRaidMode()
	{
		// Raid mode leaves the FloorManager cloud buttons in whatever state the previous mode left
		// them.
		gameMode = 3;
	}
}
