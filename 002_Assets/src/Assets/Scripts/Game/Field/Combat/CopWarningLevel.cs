/*
 * Shows the police warning level on indicator cells, plus a raid-remaining label, a countdown or
 * nothing, all derived from one persisted timestamp, fullUpTime, read through
 * CrazyTowerDatabaseHelper. The time remaining until that timestamp is split into two-hour bands,
 * each band one level, capped at 4. GoRaid pushes the timestamp two hours further and Bride resets
 * it to now, both writing it back. GoRaid's change appears on the next Update through
 * isIndicatorUpdatable, while Bride redraws at once. Between refreshes, Update only ticks the
 * countdown.
 */
using UnityEngine;
using System;

public class CopWarningLevel : MonoBehaviour
{
	const int twoHoursInSeconds = 7200;

	public tk2dSprite[] warnLevel;
	public SpriteText timeLeft;			// 残り時間
	public tk2dAnimatedSprite lampSprite;	// ランプスプライト
	/// <summary>
	/// This field and displayTimeLeft are static, so all instances share them; Update compares the
	/// two to spot a band change.
	/// </summary>
	private static double preDisplayTimeLeft;

	public static CopWarningLevel Instance;
	private DateTime fullUpTime = DateTime.Now;	// deathTime;
	private int curLevel;
	private static double displayTimeLeft = 0;
	private int raidRemain;	// レイド可能までの残りレベル数
	private bool isMaxLevel;
	private int lampOffSpriteId = -1;
	/// <summary>
	/// Starts true so that the first Update performs a full refresh.
	/// </summary>
	public bool isIndicatorUpdatable = true;
	public int monsterCount = -1;	// 出現済み(１〜３)とロック状態を同時に表示するために
									// 初期値-1を入れ、状態に基づき優先的に更新されるようにする

	private void Awake ()
	{
		if (Instance == null)
		{		
			Instance = this;
		}
	}

	// Use this for initialization
	void Start ()
	{
		monsterCount = CrazyTowerDatabaseHelper.Instance.SelectOpenMonsterRoomCount();

		if (lampOffSpriteId == -1) {
			lampOffSpriteId = lampSprite.GetSpriteIdByName ("CopLampOff");
		}
		lampSprite.spriteId = lampOffSpriteId;
		timeLeft.Text = string.Empty;
		// ゲーム開始毎に初期値を取得しておく
		DisplayCopWarningIndicator ();
	}

	/// <summary>
	/// 警戒レベルと残り時間の表示をスプライトテキストに表示する
	/// </summary>
	void Update ()
	{
		if (timeLeft != null)
		{
			// インジケータの更新トリガーが引かれた場合(バージョンアップ・レイド終了後等の場合にクールタイムの更新が行われるように)
			if (isIndicatorUpdatable)
			{
				DisplayCopWarningIndicator();
				preDisplayTimeLeft = displayTimeLeft;
				isIndicatorUpdatable = false;
			}
			
			// The raid label wins while raids remain and the level is not past the raidable limit;
			// otherwise the countdown shows. For example, two open rooms at level 1 give
			// raidRemain 2, so the label appears.
			if (raidRemain > 0 && !isMaxLevel)
			{
				timeLeft.Text = string.Format(LanguageLibrary.GetText("RaidRemainLabel"), raidRemain);
			}
			else if (displayTimeLeft > 0)
			{
				TimeSpan timeSpan = TimeSpan.FromSeconds(displayTimeLeft);
				// The text shows the value from the previous frame, since it is recomputed just
				// below; for example, 5400 seconds reads 01:30:00.
				timeLeft.Text = string.Format("{0}:{1}:{2}", timeSpan.Hours.ToString("00"), timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"));
				displayTimeLeft = (fullUpTime - System.DateTime.Now).TotalSeconds % twoHoursInSeconds;
				
				// 数字が増加した場合は更新界線とみなす
				if ((preDisplayTimeLeft < displayTimeLeft) || displayTimeLeft <= 0)
				{
					isIndicatorUpdatable = true;
				}
				else
				{
					preDisplayTimeLeft = displayTimeLeft;
				}

			}
		}

	}
	
	/// <summary>
	/// 警戒レベルと残り時間を算出してインジケータに表示する
	/// </summary>
	private void DisplayCopWarningIndicator()
	{
		fullUpTime = CrazyTowerDatabaseHelper.Instance.SelectCopWaringLevelFullUpTime();
		double timeRemaining = (fullUpTime - System.DateTime.Now ).TotalSeconds;
		
		if (timeRemaining <= 0)
		{
			curLevel = 0;
			displayTimeLeft = 0;
			timeLeft.Text = string.Empty;
		}
		else
		{
			// Integer division picks the band: 9000 seconds left gives 9000 / 7200 = 1, plus 1,
			// which is level 2, with 1800 seconds (00:30:00) shown. From 28800 seconds up the
			// result exceeds 4 and is clamped.
			curLevel = ((int)timeRemaining / twoHoursInSeconds) + 1;
			displayTimeLeft = timeRemaining % twoHoursInSeconds;
		}
		if (curLevel < 0) { curLevel = 0; }
		if (curLevel > 4) { curLevel = 4; }

		// 表示モンスター数をチェックしてレイド残数の算出
		monsterCount = CrazyTowerDatabaseHelper.Instance.SelectOpenMonsterRoomCount();
		// With n open rooms, raids are allowed up to level n, so the raids left are rooms minus
		// level plus one; three rooms at level 2 leave 2.
		raidRemain = monsterCount - curLevel + 1;	// レイド可能な残数
	
		// インジケータにLEVEL表示
		ShowLevel(curLevel);		
		if (monsterCount > 0) {
			// レイド可能範囲を超えた場合、ランプと文言の表示状態の変更
			if (!IsRaidable ()) {
				lampSprite.Play ();
				isMaxLevel = true;
		
			} else {
				lampSprite.Stop ();
				isMaxLevel = false;
				lampSprite.spriteId = lampOffSpriteId;
			}

		} else {
			// モンスターがいない場合はレイド残なしで扱う
			raidRemain = -1;
		}
	}			

	/// <summary>
	/// レイド時に警戒レベルを上げる
	/// （2時間分加算する）
	/// </summary>
	public void GoRaid()
	{
		fullUpTime = CrazyTowerDatabaseHelper.Instance.SelectCopWaringLevelFullUpTime();
		// An unset (MinValue) or already-passed timestamp restarts from now, so a raid after
		// expiry lands at exactly level 1. With 30 minutes still left, the new remainder is 2
		// hours 30 minutes, which is level 2.
		if (fullUpTime == System.DateTime.MinValue || (System.DateTime.Now - fullUpTime).TotalSeconds >= 0)
		{
			fullUpTime = System.DateTime.Now;
		}
		fullUpTime = fullUpTime.AddSeconds(7200);

		CrazyTowerDatabaseHelper.Instance.UpdateCopWarning(fullUpTime, false);
		isIndicatorUpdatable = true;
	}
	
	/// <summary>
	/// 賄賂で警戒レベルをクリアする
	/// </summary>
	public void Bride()
	{
		fullUpTime = System.DateTime.Now;
		CrazyTowerDatabaseHelper.Instance.UpdateCopWarning(fullUpTime, false);
	
		// レベルを0にしてインジケータに表示する
		
		curLevel = 0;
		ShowLevel(curLevel);
		displayTimeLeft = 0;
		timeLeft.Text = string.Empty;
		
		// ランプを止める
		lampSprite.Stop ();
		isMaxLevel = false;
		lampSprite.spriteId = lampOffSpriteId;
	}
	
	/// <summary>
	/// 現在の警戒レベルに基づいて、賄賂が可能か判断する
	/// </summary>
	public bool IsBridable()
	{
		// Reads the cached curLevel, which is only as fresh as the last refresh or IsRaidable
		// call.
		if (curLevel < 1) {
			return false;
		} 
		
		return true;
	}

	/// <summary>
	/// スプライトテキスト表示
	/// </summary>
	private void ShowLevel (int level)
	{
			monsterCount = CrazyTowerDatabaseHelper.Instance.SelectOpenMonsterRoomCount();
			if (warnLevel != null) {

				for (int i = 0; i < warnLevel.Length; i++) {
					// Cells beyond the number of open rooms keep their current color. Cells with
					// an index below level get the Retail color and the rest get Food, so level 2
					// colors cells 0 and 1.
					if (i > monsterCount) {
						continue;
					}

					if (level > i) {
						warnLevel [i].color = (Color)Constants.IndustryColor.Retail;
					} else {
						warnLevel [i].color = (Color)Constants.IndustryColor.Food;
					}
				}

				// 表示時に使用する変数
				int warningLevelIndex = warnLevel [2].GetSpriteIdByName ("CopLevelUnit");
				int lockIndex = warnLevel [2].GetSpriteIdByName ("CopLock");

				switch (monsterCount) {
				case 0:
					// 未出現を含めすべて非表示へ
					for (int i = 0; i < warnLevel.Length; i++) {
						warnLevel [i].Hide (true);
					}
					break;
				
				case 1:
					// すべて表示し、3-4段目はロック
					for (int i = 0; i < warnLevel.Length; i++) {
						warnLevel [i].Hide (false);
					}
					warnLevel [0].spriteId = warningLevelIndex;			
					warnLevel [1].spriteId = warningLevelIndex;
					warnLevel [2].spriteId = lockIndex;		
					warnLevel [3].spriteId = lockIndex;			
					break;			
				
				case 2:
					// 4段目のみロック
					warnLevel [0].spriteId = warningLevelIndex;			
					warnLevel [1].spriteId = warningLevelIndex;
					warnLevel [2].spriteId = warningLevelIndex;		
					warnLevel [3].spriteId = lockIndex;			
					break;			

				case 3:
					// すべてのロックを解除
					warnLevel [0].spriteId = warningLevelIndex;			
					warnLevel [1].spriteId = warningLevelIndex;
					warnLevel [2].spriteId = warningLevelIndex;		
					warnLevel [3].spriteId = warningLevelIndex;	
					break;
				
				default:
					break;
				}					
			}
			
	}
	
	/// <summary>
	/// 現在の危険レベルに基づいて、レイドが可能な時間か判断する
	/// </summary>
	public bool IsRaidable()
	{
		// displayで整理すると残りのレベル数が少なく計算されてしまうので生timeで計算
		fullUpTime = CrazyTowerDatabaseHelper.Instance.SelectCopWaringLevelFullUpTime();
		double timeRemaining = (fullUpTime - System.DateTime.Now ).TotalSeconds;
		
		if (timeRemaining <= 0)
		{
			curLevel = 0;
			displayTimeLeft = 0;
			timeLeft.Text = string.Empty;
		}
		else
		{
			curLevel = ((int)timeRemaining / twoHoursInSeconds) + 1;
			displayTimeLeft = timeRemaining % twoHoursInSeconds;
		}
		if (curLevel < 0) { curLevel = 0; }
		if (curLevel > 4) { curLevel = 4; }
		
		monsterCount = CrazyTowerDatabaseHelper.Instance.SelectOpenMonsterRoomCount();
		// With 1 to 3 rooms, a raid is allowed while curLevel is at most the room count; zero
		// rooms, more than three, or a negative count all return false.
		switch (monsterCount) {
		// モンスター残なし(レイド不可)
		case 0:
			return false;
		
		case 1:
			// 1体ならLv1までレイド可能
			if (curLevel >= 2) {
				return false;
			}		
			break;			
		
		case 2:
			// 2体ならLv2までレイド可能
			if (curLevel >= 3) {
				return false;
			}		
			break;		
			
		case 3:
			// 3体ならLv3までレイド可能
			if (curLevel >= 4) {
				return false;
			}		
			break;				
		
		default:
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// インジケータ更新のトリガーを引く
	/// </summary>
	public void UpdateTrigger()
	{
		// Defers the refresh to the next Update rather than recomputing now.
		isIndicatorUpdatable = true;
	}

}
