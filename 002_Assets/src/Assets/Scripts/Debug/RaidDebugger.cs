/*
 * Draws a panel of raid debug controls with immediate-mode GUILayout calls and keeps each setting
 * in static fields. Game code reads those settings back through the static getters, so they
 * outlive any one debugger instance. DebugDraw overrides the base debugger's draw hook and has to
 * run where Unity GUILayout calls are valid, such as OnGUI. Each row is a
 * BeginHorizontal/EndHorizontal pair whose buttons step, wrap or reset one setting. When the
 * application data reports raid mode, the start floor and both skill rows show a "disabled" label
 * instead of their buttons, and so does the tutorial row. The skill rows walk MonsterSkillLibrary
 * up or down to the next ID whose category fits the row.
 */
using System;

using UnityEngine;

/// <summary>
/// Debug用表示処理.
/// </summary>
public class RaidDebugger : ZDDebugger
{
	//-------------------------------------------------------------------------
	// メンバ関数

	//-------------------------------------------------------------------------
	/**
	コンストラクタ
	*/
	//-------------------------------------------------------------------------
	public RaidDebugger()
	{
	}

	//-------------------------------------------------------------------------
	// メンバ変数

	// monster skill
	private int monsterSkillIndex = 0;
	/// <summary>
	/// Picks which support slot the support row edits, cycled 0 and 1 by its SW button; like
	/// monsterSkillIndex above it is per instance, while the chosen skill IDs themselves are
	/// static.
	/// </summary>
	private int supportSkillIndex = 0;

	//-------------------------------------------------------------------------
	// 外部アクセス

	// 階層
	private static int startFloor = 0;
	/// <summary>
	/// 0 is shown as "default"; the buttons clamp the value to the range -100 to 100, so negative
	/// floors can be set.
	/// </summary>
	public static int StartFloor { get { return startFloor; } }

	// 無敵
	private static bool isInvincible = false;
	public static bool IsInvincible { get { return isInvincible; } }

	// 無限スペル
	private static bool infiniteSpell = false;
	public static bool InfiniteSpell { get { return infiniteSpell; } }

	// 敵数
	private static int enemyCount = 0; // 0 = 通常通り
	/// <summary>
	/// 0 means the normal enemy count and is shown as "default"; the buttons clamp the value to 0
	/// to 100.
	/// </summary>
	public static int EnemyCount { get { return enemyCount; } }

	// きのこ出現
	private static int mushroomRatio = 101;
	/// <summary>
	/// 101 is the "default" marker, so real percentages are 0 to 100; up from 101 wraps to 0 and
	/// down from 0 wraps back to 101.
	/// </summary>
	public static int MushroomRatio { get { return mushroomRatio; } }

	// ババァ会心
	private static bool babooDebug = false;
	public static bool BabooDebug { get { return babooDebug; } }

	// モンスタースキルデバッグ
	private static int[] monsterSkills = new int[3];
	/// <summary>
	/// Three monster skill slots holding skill IDs, with 0 meaning default; the getter hands out
	/// the array itself, so writes through it change the debugger's state.
	/// </summary>
	public static int[] MonsterSkills { get { return monsterSkills; } }
	/// <summary>
	/// Support slots use -1 for default, unlike monsterSkills, so the down search can store ID 0
	/// without it reading as default.
	/// </summary>
	private static int[] supportSkills = new int[]{ -1, -1 };
	public static int[] SupportSkills { get { return supportSkills; } }

	// アークエネミー出現率
	private static int archEnemyRatio = -1;
	/// <summary>
	/// -1 is the "default" marker; up from 100 wraps to -1 and down from -1 wraps to 100, so the
	/// cycle runs -1, 0, ..., 100.
	/// </summary>
	public static int ArchEnemyRatio { get { return archEnemyRatio; } }

	// ダメージ出力率
	static readonly float[] DebugDamageRatioList = new float[]
	{
		1.0f, 1.2f, 1.5f, 2.0f, 3.0f, 5.0f, 10.0f, 50.0f, 0.0f,
		0.1f, 0.5f
	};
	/// <summary>
	/// Index into DebugDamageRatioList, where index 0 (1.0x) is shown as default; up and down wrap
	/// at both ends, e.g. down from 0 lands on index 10, which is 0.5x.
	/// </summary>
	static int debugDamageIndex = 0;
	public static float DebugDamageRatio { get { return DebugDamageRatioList[debugDamageIndex]; } }

	// 経験値ブースト
	private static int expBoost = 0;
	/// <summary>
	/// Scales the raw step by 5 when it is positive and by 50 when it is negative; the buttons keep
	/// the step between -2 and 20, so 4 gives 20 and -2 gives -100.
	/// </summary>
	public static int ExpBoost { get {
		if (0 <= expBoost)
		{
			return expBoost * 5;
		}
		else
		{
			return expBoost * 50;
		}
	} }

	// ランダムスキル
	private static bool randomSkillDebug = false;
	private static int randomSkillCounter = 0;
	public static bool RandomSkillDebug { get { return randomSkillDebug; } }
	/// <summary>
	/// The panel only moves this counter by one at a time and never below 0; a public setter also
	/// lets other code overwrite it.
	/// </summary>
	public static int RandomSkillCounter { get { return randomSkillCounter; } set { randomSkillCounter = value; } }

	//-------------------------------------------------------------------------
	/**
	描画.
	*/
	//-------------------------------------------------------------------------
	public override void DebugDraw()
	{
		// user may be null, so each raid-mode check and the gold and jewel buttons test it first;
		// with no user, every control row is shown.
		ApplicationData user = ApplicationDataManager.AppData;

		int button_h = 30;

		string up_sign = "up";
		string down_sign = "down";
		string asteric = "*";

		// --------------------------------------------
		// tower
		GUILayout.BeginHorizontal("label");
		// In both branches this row shows only a label and has no buttons.
		if (user != null && user.IsRaidMode())
		{
			GUILayout.Label("Unlock Tower: disabled", GUILayout.Width(200));
		}
		else
		{
			GUILayout.Label("Tower", GUILayout.Width(100));
		}
		GUILayout.EndHorizontal();

		// --------------------------------------------
		// tutorial
		GUILayout.BeginHorizontal("label");
		if (user != null && user.IsRaidMode())
		{
			GUILayout.Label("Tutorial: disabled", GUILayout.Width(200));
		}
		else
		{
			GUILayout.Label("Tutorial", GUILayout.Width(100));

			// reset
			if( GUILayout.Button( "Reset", GUILayout.Height( button_h ) ) )
			{
				RaidManager.ResetTutorialFlags();
			}
			// skip
			else if( GUILayout.Button( "Skip", GUILayout.Height( button_h ) ) )						
			{
				RaidManager.SkipTutorial();
			}
		}
		GUILayout.EndHorizontal();

		// --------------------------------------------
		GUILayout.BeginHorizontal("label");
		if (user != null && user.IsRaidMode())
		{
			GUILayout.Label("Start Floor: disabled", GUILayout.Width(200));
		}
		else
		{
			string msg = "default";
			// startFloor is static, so a floor chosen here stays set for later draws and other
			// readers until reset.
			if (startFloor != 0) msg = startFloor.ToString();
			GUILayout.Label("Start Floor: " + msg, GUILayout.Width(100));

			// floor up
			if (GUILayout.Button(up_sign, GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				startFloor = Math.Min(startFloor + 1, 100);
			}

			// floor down
			if (GUILayout.Button(down_sign, GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				startFloor = Math.Max(startFloor - 1, -100);
			}

			// floor default
			if (GUILayout.Button("reset", GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				startFloor = 0;
			}
		}
		GUILayout.EndHorizontal();


		// --------------------------------------------
		GUILayout.BeginHorizontal("label");
		string num_msg = "default";
		if (enemyCount != 0) num_msg = enemyCount.ToString();
		GUILayout.Label("Enemy Count: " + num_msg, GUILayout.Width(100));

		// count up
		if (GUILayout.Button(up_sign, GUILayout.Width(50), GUILayout.Height(button_h)))
		{
			// Math.Min caps the count at 100 and Math.Max below keeps it at 0 or more; 0 reads
			// back as the normal count.
			enemyCount = Math.Min(enemyCount + 1, 100);
		}

		// count down
		if (GUILayout.Button(down_sign, GUILayout.Width(50), GUILayout.Height(button_h)))
		{
			enemyCount = Math.Max(enemyCount - 1, 0);
		}

		// count default
		if (GUILayout.Button("reset", GUILayout.Width(50), GUILayout.Height(button_h)))
		{
			enemyCount = 0;
		}
		GUILayout.EndHorizontal();

		// --------------------------------------------
		GUILayout.BeginHorizontal("label");
		string kino_msg = "default";
		if(mushroomRatio != 101) kino_msg = mushroomRatio.ToString() + " %";
		GUILayout.Label( "Kinoko%: " + kino_msg, GUILayout.Width( 100 ) );
		
		// count up
		if( GUILayout.Button( up_sign, GUILayout.Width( 50 ), GUILayout.Height( button_h ) ) )
		{
			// At 101 (default), up wraps to 0%; otherwise it steps by one, so 100 goes to 101 and
			// returns to default.
			if (101 <= mushroomRatio) mushroomRatio = 0;
			else mushroomRatio++;
		}
		
		// count down
		if( GUILayout.Button( down_sign, GUILayout.Width( 50 ), GUILayout.Height( button_h ) ) )
		{
			if(mushroomRatio <= 0)mushroomRatio = 101;
			else mushroomRatio--;
		}
		
		// count default
		if( GUILayout.Button( "reset", GUILayout.Width( 50 ), GUILayout.Height( button_h ) ) )
		{
			mushroomRatio = 101;
		}
		GUILayout.EndHorizontal();

		//--------------------------------------------
		// 無敵
		GUILayout.BeginHorizontal("label");
		// The button text shows the current value through the getter, e.g. "Muteki Flag: False",
		// and each click flips it.
		if( GUILayout.Button( "Muteki Flag: " + IsInvincible, GUILayout.Height( button_h ) ) )
		{
			isInvincible = !isInvincible;
		}
		GUILayout.EndHorizontal();

		// --------------------------------------------
		// 無限スペル
		GUILayout.BeginHorizontal("label");
		if (GUILayout.Button("Mugen Skill: " + InfiniteSpell , GUILayout.Height(button_h)))
		{
			infiniteSpell = !infiniteSpell;
		}
		GUILayout.EndHorizontal();

		// --------------------------------------------
		// ババァ会心
		GUILayout.BeginHorizontal("label");
		if (GUILayout.Button("Baboo Debug: " + BabooDebug , GUILayout.Height(button_h)))
		{
			babooDebug = !babooDebug;
		}
		GUILayout.EndHorizontal();

		// --------------------------------------------
		if (user != null && user.IsRaidMode())
		{
			// BeginHorizontal is opened after the label in both branches, so the single
			// EndHorizontal after this if/else closes it either way.
			GUILayout.Label("monster skill: disabled", GUILayout.Width(200));
			GUILayout.BeginHorizontal("label");
		}
		else
		{
			// モンスタースキル
			int cur_skill = monsterSkills[monsterSkillIndex];
			string skill_msg = string.Format("monster skill[{0}]: ", monsterSkillIndex);
			if (cur_skill == 0) skill_msg += "default";
			else skill_msg += cur_skill.ToString();
			GUILayout.Label(skill_msg, GUILayout.Width(320));
			GUILayout.BeginHorizontal("label");

			// state switch
			if (GUILayout.Button("SW", GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				// Cycles the edited slot 0 → 1 → 2 → 0; the label above shows the slot that was
				// current at the start of this draw.
				monsterSkillIndex = (monsterSkillIndex + 1) % 3;
			}

			// skill up
			if (GUILayout.Button(up_sign, GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				// develop mode
				bool flag = false;
				// Searches upward from the next ID up to, but not including,
				// Constants.Raid.SkillIdMax for the first existing non-Support skill; if none is
				// found the slot returns to 0, so stepping past the last match goes back to
				// default.
				for (int i = cur_skill + 1; i < Constants.Raid.SkillIdMax; i++)
				{
					MonsterSkill sd = MonsterSkillLibrary.GetData(i);
					if (sd != null && sd.category != global::MonsterSkill.Category.Support)
					{
						flag = true;
						monsterSkills[monsterSkillIndex] = i;
						break;
					}
				}
				if (!flag) monsterSkills[monsterSkillIndex] = 0; // clear
			}

			// skill down
			if (GUILayout.Button(down_sign, GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				// develop mode
				bool flag = false;
				// From default (0) the search starts at SkillIdMax - 1, so down wraps default to
				// the highest matching ID; the loop runs down to ID 0 inclusive.
				if (cur_skill == 0) cur_skill = Constants.Raid.SkillIdMax;
				for (int i = cur_skill - 1; 0 <= i; i--)
				{
					MonsterSkill sd = MonsterSkillLibrary.GetData(i);
					if (sd != null && sd.category != global::MonsterSkill.Category.Support)
					{
						flag = true;
						monsterSkills[monsterSkillIndex] = i;
						break;
					}
				}
				if (!flag) monsterSkills[monsterSkillIndex] = 0; // clear
			}

			// default
			if (GUILayout.Button("reset", GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				// Setting the slot to 0 puts it back to default for the slot currently selected by
				// SW.
				monsterSkills[monsterSkillIndex] = 0;
			}
		}
		GUILayout.EndHorizontal();

		// --- support ---
		if (user != null && user.IsRaidMode())
		{
			GUILayout.Label("monster skill: disabled", GUILayout.Width(200));
			GUILayout.BeginHorizontal("label");
		}
		else
		{
			// モンスタースキル
			int cur_skill = supportSkills[supportSkillIndex];
			string skill_msg = string.Format("support skill[{0}]: ", supportSkillIndex);
			// -1 is the default marker here, matching the initial supportSkills values.
			if (cur_skill == -1) skill_msg += "default";
			else skill_msg += cur_skill.ToString();
			GUILayout.Label(skill_msg, GUILayout.Width(320));
			GUILayout.BeginHorizontal("label");

			// state switch
			if (GUILayout.Button("SW", GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				// Two support slots, so SW alternates 0 and 1.
				supportSkillIndex = (supportSkillIndex + 1) % 2;
			}

			// skill up
			if (GUILayout.Button(up_sign, GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				// develop mode
				bool flag = false;
				// Same upward search as the monster row but keeps only Support-category skills,
				// falling back to -1 when none is found.
				for (int i = cur_skill + 1; i < Constants.Raid.SkillIdMax; i++)
				{
					MonsterSkill sd = MonsterSkillLibrary.GetData(i);
					if (sd != null && sd.category == global::MonsterSkill.Category.Support)
					{
						flag = true;
						supportSkills[supportSkillIndex] = i;
						break;
					}
				}
				if (!flag) supportSkills[supportSkillIndex] = -1; // clear
			}

			// skill down
			if (GUILayout.Button(down_sign, GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				// develop mode
				bool flag = false;
				// From default (-1) the search starts at SkillIdMax - 1, wrapping default to the
				// highest Support ID.
				if (cur_skill == -1) cur_skill = Constants.Raid.SkillIdMax;
				for (int i = cur_skill - 1; 0 <= i; i--)
				{
					MonsterSkill sd = MonsterSkillLibrary.GetData(i);
					if (sd != null && sd.category == global::MonsterSkill.Category.Support)
					{
						flag = true;
						supportSkills[supportSkillIndex] = i;
						break;
					}
				}
				if (!flag) supportSkills[supportSkillIndex] = -1; // clear
			}

			// default
			if (GUILayout.Button("reset", GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				supportSkills[supportSkillIndex] = -1;
			}
		}
		GUILayout.EndHorizontal();

		// --------------------------------------------
		GUILayout.BeginHorizontal("label");
		string arch_msg = "default";
		if(archEnemyRatio != -1) arch_msg = archEnemyRatio.ToString() + "%";
		GUILayout.Label( "ArchEnemy: " + arch_msg, GUILayout.Width( 100 ) );
		
		// count up
		if( GUILayout.Button( up_sign, GUILayout.Width( 50 ), GUILayout.Height( button_h ) ) )
		{
			// Wraps 100% to -1 (default) and, below, default to 100%.
			if(archEnemyRatio == 100)archEnemyRatio = -1;
			else archEnemyRatio++;
		}
		
		// count down
		if( GUILayout.Button( down_sign, GUILayout.Width( 50 ), GUILayout.Height( button_h ) ) )
		{
			if(archEnemyRatio == -1)archEnemyRatio = 100;
			else archEnemyRatio--;
		}
		
		// count default
		if( GUILayout.Button( "reset", GUILayout.Width( 50 ), GUILayout.Height( button_h ) ) )
		{
			archEnemyRatio = -1;
		}
		GUILayout.EndHorizontal();

		// --------------------------------------------
		GUILayout.BeginHorizontal("label");
		string dmg_msg = "default";
		// The label shows the ratio rather than the index, e.g. index 3 shows "2x" and index 8
		// shows "0x".
		if(debugDamageIndex != 0) dmg_msg = DebugDamageRatio.ToString() + "x";
		GUILayout.Label( "Damage: " + dmg_msg, GUILayout.Width( 100 ) );
		
		// count up
		if( GUILayout.Button( up_sign, GUILayout.Width( 50 ), GUILayout.Height( button_h ) ) )
		{
			// Wraps from the last entry back to index 0 (1.0x), and from 0 to the last entry on
			// the down button.
			if(debugDamageIndex == DebugDamageRatioList.Length - 1)debugDamageIndex = 0;
			else debugDamageIndex++;
		}
		
		// count down
		if( GUILayout.Button( down_sign, GUILayout.Width( 50 ), GUILayout.Height( button_h ) ) )
		{
			if(debugDamageIndex == 0)debugDamageIndex = DebugDamageRatioList.Length - 1;
			else debugDamageIndex--;
		}
		
		// count default
		if( GUILayout.Button( "reset", GUILayout.Width( 50 ), GUILayout.Height( button_h ) ) )
		{
			debugDamageIndex = 0;
		}
		GUILayout.EndHorizontal();

		// --------------------------------------------
		GUILayout.BeginHorizontal("label");
		string exp_msg = "default";
		if(expBoost != 0)
		{
			if(0 < expBoost)
			{
				// Mirrors the ExpBoost getter: step 4 shows "+20%" and step -1 shows "50% of max",
				// with the negative step negated for display.
				exp_msg = string.Format("+{0}%", (expBoost * 5).ToString());
			}
			else
			{
				exp_msg = string.Format("{0}% of max", (-expBoost * 50).ToString());
			}
		}
		GUILayout.Label( "Exp: " + exp_msg, GUILayout.Width( 100 ) );
		
		// count up
		if( GUILayout.Button( up_sign, GUILayout.Width( 50 ), GUILayout.Height( button_h ) ) )
		{
			// The step cycles -2 … 20: up from 20 wraps to -2 and down from -2 wraps to 20.
			if(expBoost == 20)expBoost = -2;
			else expBoost++;
		}
		
		// count down
		if( GUILayout.Button( down_sign, GUILayout.Width( 50 ), GUILayout.Height( button_h ) ) )
		{
			if(expBoost == -2)expBoost = 20;
			else expBoost--;
		}
		
		// count default
		if( GUILayout.Button( "reset", GUILayout.Width( 50 ), GUILayout.Height( button_h ) ) )
		{
			expBoost = 0;
		}
		GUILayout.EndHorizontal();

		//--------------------------------------------
		GUILayout.BeginHorizontal("label");
		GUILayout.Label( "Gold & Jewel", GUILayout.Width( 100 ) );
		if( GUILayout.Button( "Gold 0", GUILayout.Height( button_h ) ) )
		{
			if(user != null){
				// Brings gold to zero by adding minus the current balance.
				user.AddCoin(-user.CurrentCoin, false, true);
			}
		}
		else if( GUILayout.Button( "Jewel 0", GUILayout.Height( button_h ) ) )
		{
			if(user != null){
				// Brings jewels to zero by adding minus the current balance.
				user.AddJewel(-user.CurrentJewel, 0, true, true);
			}
		}
		GUILayout.EndHorizontal();

		//--------------------------------------------
		GUILayout.BeginHorizontal("label");
		// While the mode is on, the label shows the counter and "Sequential" switches the mode
		// off, leaving the counter as it is.
		if(randomSkillDebug)
		{
			GUILayout.Label("Random Skill: " + randomSkillCounter, GUILayout.Width(100));

			// ON
			if( GUILayout.Button( "Sequential", GUILayout.Height( button_h ) ) )
			{
				randomSkillDebug = !randomSkillDebug;
			}

			// counter up
			if(GUILayout.Button(up_sign, GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				randomSkillCounter++;
			}
			
			// counter down
			if(GUILayout.Button(down_sign, GUILayout.Width(50), GUILayout.Height(button_h)))
			{
				// The check keeps the counter from dropping below 0.
				if(randomSkillCounter != 0) randomSkillCounter--;
			}
		}
		else
		{
			GUILayout.Label("Random Skill: ", GUILayout.Width(100));

			// OFF
			if( GUILayout.Button( "Normal", GUILayout.Width(100), GUILayout.Height( button_h ) ) )
			{
				randomSkillDebug = !randomSkillDebug;
				// Turning the mode on always restarts the counter at 0.
				randomSkillCounter = 0;
			}
		}
		GUILayout.EndHorizontal();

		
	}
}
