/*
 * Holds fixed per-species monster data and the changing state of one monster. MonsterData picks
 * localized text by asking LibraryManager for the current language on every read. It resolves
 * skill ids through MonsterSkillLibrary and falls back to "none" when a lookup returns null.
 * MonsterFlags hangs off each MonsterData and is read through IsEvolvedFlag, IsOpenFlag and
 * IsSkillFlag. MonsterStatus is a value type, so a copy gets its own scalar fields but shares the
 * same arrays as the original.
 */
using UnityEngine;
using System;
using GameTables;

public struct MonsterFlags
{
	public bool evolved;
	public bool[] open;
	public bool[] skill;

	/// <summary>
	/// The parameter only sets evolved. open always gets six false entries and skill gets three.
	/// default(MonsterFlags) skips this constructor and leaves both arrays null.
	/// </summary>
	public MonsterFlags(bool flag)
	{
		this.evolved = flag;
		this.open = new bool[6];
		for ( int i = 0; i < 6; ++i ) {
			this.open[i] = false;
		}
		this.skill = new bool[3];
		for ( int i = 0; i < 3; ++i ) {
			this.skill[i] = false;
		}
	}
}

// モンスターの静的データ
public class MonsterData
{
	public MonsterData()
	{

	}
	public int id; //ID
	public int modelId; // モデルリソースのID
	public int pictureBookNo; // 図鑑番号
	public string raceNameJp; // 種族名
	public string raceNameEn; // 種族名(英語）
	public string raceNameKr; // 種族名(韓国語）
	public int rank;
	public int baseHp; // ベースHP
	public int growthId; // 成長ID
	//エサ出現
	public int spawnMinute;
	/// <summary>
	/// This hour/minute/second offset is written only by SetRestTime and read by GetRestTime.
	/// </summary>
	private int mRestTimeHour;
	private int mRestTimeMinute;
	private int mRestTimeSecond;

	//さまよい
	public string[] ReversePoint;//さまよい地点
	public string[] ReverseSpriteId;// さまよい時のアイコンSpriteId
	public int[] baseIndustry = new int[4]; // ベース産業パラメータ
	public float[] influenceRate = new float[4]; // 性格影響値
	public int[] maxIndustry = new int[4]; // 産業パラメータ最大値
	public int[] skillFlashLevel = new int[3]; // スキル発生のゲージ値
	public int[] skillIds = new int[3]; // スキルID
	public int supportSkillId; // サポートスキルID
	public int skillMeterMax; //スキルゲージ（防衛）の最大値
	public int skillMeterSec; //スキルゲージ（防衛）の上昇時間

	public int[] evolCandidates = new int[6]; // 進化先の候補
	public Stone[] stones = new Stone[6]; // 必要とする魔石の種類
	public int evolLevel; // 進化するために必要なレベル
	public int helpExp; // お手伝い親愛度増加値
	public int helpGrowExp; // お手伝い成長値増加値
	public int[] nextExps = new int[10]; // 次のレベルに上がるまでの必要経験値

	public string commentJp; // 対応した説明文
	public string commentEn; // 対応した説明文(英語)
	public string conditionsTextJp; // 出会うための条件(日本語)
	public string conditionsTextEn; // 出会うための条件(英語)
	public bool IsReverse{ get; set; }

	/// <summary>
	/// The field initializer gives each MonsterData its own open and skill arrays.
	/// </summary>
	public MonsterFlags flags = new MonsterFlags(false);
	public string RaceName
	{
		get
		{
			// Japanese is checked before Korean, and any other language falls back to the English
			// name.
			if ( LibraryManager.IsJapaneseLanguage() )
			{
				return raceNameJp;
			}
			else if ( LibraryManager.IsKoreanLanguage() )
			{
				return raceNameKr;
			}
			else
			{
				return raceNameEn;
			}
		}
	}
	public string PictureBookName
	{
		get
		{
			// For example, pictureBookNo 12 gives "No.12 " followed by RaceName in the current
			// language.
			return
				String.Format("No.{0:D} {1:S}",
				              pictureBookNo,
				              RaceName);
		}
	}
	public string GrowthTableName
	{
		get
		{
			// For example, growthId 3 yields "MonsterExpTable3".
			return
				String.Format("MonsterExpTable{0:D}",
				              growthId);
		}
	}

	//エサ出現時間
	public void SetRestTime(int hour,int minute,int second) {
		mRestTimeHour=hour;
		mRestTimeMinute=minute;
		mRestTimeSecond=second;
	}
	public DateTime GetRestTime() {
		// The offset is added to the clock at the time of each call, not at the time of
		// SetRestTime. An offset of 1h 30m 0s read at 10:00 gives 11:30, and a later call gives a
		// later time.
		DateTime temp=DateTime.Now;
		temp=temp.AddHours(mRestTimeHour);
		temp=temp.AddMinutes(mRestTimeMinute);
		temp=temp.AddSeconds(mRestTimeSecond);
		return temp;
	}

	public struct Stone
	{
		public string type;
		public string num;
		public Stone (string _type, string _num)
		{
			this.type = _type;
			this.num = _num;
		}
	};

	// スキルID,データを取得
	public MonsterSkill Skill(int index)
	{
		// index is not checked. Values outside 0 to MAX_SKILL-1 throw IndexOutOfRangeException
		// before the library is asked.
		return MonsterSkillLibrary.GetData(this.skillIds[index]);
	}

	// スキル名を取得
	public string SkillName(int index)
	{
		MonsterSkill data = MonsterSkillLibrary.GetData(this.skillIds[index]);
		if ( data != null )
		{
			return data.Name;
		}
		// A missing skill shows the literal text "none" instead of null.
		return "none";
	}

	// スキル説明を取得
	public string SkillComment(int index)
	{
		MonsterSkill data = MonsterSkillLibrary.GetData(this.skillIds[index]);
		if ( data != null )
		{
			return data.Comment;
		}
		return "none";
	}

	// スキルアイコン名を取得
	public string SkillIcon(int index)
	{
		MonsterSkill data = MonsterSkillLibrary.GetData(this.skillIds[index]);
		if ( data != null )
		{
			return data.icon;
		}
		return "none";
	}

	// サポートスキルID,データを取得
	public MonsterSkill SupportSkill(int index)
	{
		// The index argument has no effect; the single supportSkillId is always looked up.
		return MonsterSkillLibrary.GetData(this.supportSkillId);
	}

	// サポートスキル名を取得
	public string SupportSkillName()
	{
		MonsterSkill data = MonsterSkillLibrary.GetData(this.supportSkillId);
		if ( data != null )
		{
			return data.Name;
		}
		return "none";
	}

	// サポートスキル説明を取得
	public string SupportSkillComment()
	{
		MonsterSkill data = MonsterSkillLibrary.GetData(this.supportSkillId);
		if ( data != null )
		{
			return data.Comment;
		}
		return "none";
	}

	// サポートスキルアイコン名を取得
	public string SupportSkillIcon()
	{
		MonsterSkill data = MonsterSkillLibrary.GetData(this.supportSkillId);
		if ( data != null )
		{
			return data.icon;
		}
		return "none";
	}

	public int NextExp(int level)
	{
		// Only levels 1 to 9 read the table, at index level-1. For example, level 2 reads
		// nextExps[1], and level 0 or 10 returns 0.
		if ( level <= 0 || level >= 10 ) {
			return 0;
		}
		return nextExps[level - 1];
	}

	public string Comment
	{
		get {
			// Unlike RaceName there is no Korean branch here, so Korean falls back to the English
			// text.
			if ( LibraryManager.IsJapaneseLanguage() ) {
				return commentJp;
			} else {
				return commentEn;
			}
		}
	}

	public string ConditionsText
	{
		get {
			if ( LibraryManager.IsJapaneseLanguage() ) {
				return conditionsTextJp;
			} else {
				return conditionsTextEn;
			}
		}
	}

	public bool IsEvolvedFlag()
	{
		return flags.evolved;
	}

	/// <summary>
	/// i is not range-checked. open has six entries and skill has three, matching MAX_STONE and
	/// MAX_SKILL.
	/// </summary>
	public bool IsOpenFlag( int i )
	{
		return flags.open[i];
	}

	public bool IsSkillFlag( int i )
	{
		return flags.skill[i];
	}

	// 最大スキル所持数
	public const int MAX_SKILL = 3;
	// 最大魔石個数
	public const int MAX_STONE = 6;
}

public struct MonsterStatus
{
	// 予約可能最大モンスタースキル数.
	public const int MAX_RESERVED_SKILL = 5;

	/// <summary>
	/// All arrays are created here, so a MonsterStatus made with default(MonsterStatus) has null
	/// arrays. Every DateTime field starts at the moment of construction.
	/// </summary>
	public MonsterStatus (int _id)
	{
		this.id = _id;
		this.isEgg = false;
		this.eggId = 0;	// 以前の親愛度初期値.
		this.level = 1;
		this.name = string.Empty;
		this.tensionPoint = 0;
		this.hp = 0;
		this.maxHp = 0;
		this.exp = 0;
		this.totalExp = 0;
		this.supportSkillId = 0;
		this.industry = new int[4];
		this.growthExp = new int[4];
		this.totalGrowthExp = new int[4];
		this.evolPoint = new int[4];
		this.skillIds = new int[3];//0,0,0以前
		for( int i = 0 ; i < 3 ; ++i )
		{
			// Each of the three skill slots starts at 51 rather than 0.
			this.skillIds[i] = 51;
		}
		this.lastSpawnTime = System.DateTime.Now;
		this.destructionBonus = new int[4];
		this.lastTensionTime = System.DateTime.Now;
		this.bornTime = System.DateTime.Now;
		// -1 is the starting value of requestIndustryType.
		this.requestIndustryType = -1;
		this.helpCount = 0;
		this.requestHelpCount = 0;
		this.restTime=System.DateTime.Now;

		//予約スキル
		this.reservedSkillIds = new int[MAX_RESERVED_SKILL];
		// Every one of the MAX_RESERVED_SKILL reserved slots starts at -1.
		for( int i = 0 ; i < MAX_RESERVED_SKILL ; ++i )
		{
			this.reservedSkillIds[i] = -1;
		}

		this.isLoginBonus=false;
	}

	/// <summary>
	/// Nothing in this struct enforces this limit on name.
	/// </summary>
	public static readonly int NameMaxLength=6;

	public int id; //ID
	public bool isEgg; // ロビーで卵が動いているかどうか
	public int eggId; // 卵ID
	public int level; //レベル
	public string name; // 名前
	public int tensionPoint; //テンションポイント
	public int hp; // 体力
	public int maxHp; // 最大体力
	public int[] industry; // 各パラメータ

	//経験値
	public int exp; // 経験値
	public int totalExp; // 経験値・獲得総計

	//成長
	public int[] growthExp; // 重要な値！ パラメータの育成度
	public int[] totalGrowthExp; // 獲得した育成度
	public int[] evolPoint; // 進化ポイント

	//スキル
	public int[] skillIds; // 保持スキル
	public int supportSkillId; // サポートスキルID

	//デストラクション
	public System.DateTime lastSpawnTime;	// エサを発見した時間.
	public int[] destructionBonus; // 壊し産業

	//お手伝い能力(ほめほめタイム)
	public System.DateTime lastTensionTime; // 最後にテンションを上げた時間

	//まよいドラゴン
	public System.DateTime bornTime; // 生まれた時間

	public int requestIndustryType; // 要求産業
	public int helpCount; // 現在のお手伝い回数
	public int requestHelpCount; // リクエストされている回数
	public System.DateTime restTime; // 休憩終了時間

	//予約スキル.
	public int[] reservedSkillIds;

	//ロビーが始まってのログインボーナス(0時回る希薄、0時前に始まった時はfalse)
	public bool isLoginBonus;

	/// <summary>
	/// Because MonsterStatus is a struct, calling this on a copy, such as one read from a list or
	/// array indexer returning by value, changes only that copy.
	/// </summary>
	public void SetLoginBonus(bool loginBonus){
		isLoginBonus=loginBonus;
	}

}
