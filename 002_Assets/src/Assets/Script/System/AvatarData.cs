/*
 * Models one tower resident: four industry stats, craziness, floor assignment, favourite industry,
 * tension level and SNS IDs, on top of appearance fields inherited from AvatarParts. InitSetting
 * rolls new stats with DecideParameter and then derives the favourite industry from them, while
 * InitSNSSetting keeps the stats already present and only derives the favourite. Tension runs on
 * an hourly timer: UpdateTension rerolls it through LotteryTension, whose weights depend on
 * whether the avatar works in its favourite industry, and Employ adjusts it when the job changes.
 * SetupParts, Setup and CopyVIPData copy appearance IDs into the inherited fields.
 */
using UnityEngine;

public class AvatarData : AvatarParts
{
	#region eAvatar

	private const int autoHealSec	= 180;


	private string	avatarId;

	private string	avatarNameE;
	private string	avatarNameJ;
	private string	avatarNameK;

	private string	lastNameId;
	private string	firstNameId;

	private string dataKey = string.Empty;

	private int	gender;			// GENDER_TYPE の enum 値を設定

	private int	food;			// Food Industry (values: 0-99) .... factor for hiring at Restaurant Floor
	private int	entertainment;	// Entertainment Industry (values: 0-99) .... factor for hiring at Entertainment Floor
	private int	service;		// Service Industry (values: 0-99)	.... factor for hiring at FortuneTeller, InfoHub and Hotel
	private int	retail;			// Retail Industry (values: 0-99)	....	factor for all other floors
	
	private int	craziness;		// Craziness (values: 0-99)
	private int	maxCraziness;	// MaxCraziness (values: 0-99)
	
	private int	involvedFloor;	// Involved to which Floor in Skyscraper? (values: 0-300)
	private int	workFloor;		// (values: NoJob(0), otherwise 1-300)
	private int drawingFloor;	// 仕事出力先Floor
	
	private int	localOrderInFloor; // JobFloor内の並び順
	
	private int	workIndustry;	// Industry (values: FOOD,ENTERTAINMENT,SERVICE,RETAIL)..Which Industry this avatar is belonged? .... what you work for
	private int	favoriteIndustry;	// Industry (values: FOOD,ENTERTAINMENT,SERVICE,RETAIL)..Avatar発生時に一回だけセット.... your favorite Industry
	
	private int type = 1;				// 魔法使い,VIP等のアバタータイプ 初期値は1(Normal)

	private string facebookId = string.Empty;
	private string twitterId = string.Empty;

	private int tension = 1;	// テンションレベル 初期値は1(ふつう)
	
	/// <summary>
	/// Moment at which UpdateTension next rerolls tension; each initialiser, reroll and
	/// SuperHighTension sets it one hour ahead.
	/// </summary>
	private System.DateTime tensionTime;			// テンション書き換え時間
	#endregion // eAvatar

	#region eVip
	
	/// <summary>
	/// Scratch buffer for DecideFavoriteIndustry, holding the candidate industries (1 to 4) that
	/// tie for the highest stat.
	/// </summary>
	private int[] lotteryList = new int[4];		// 4Industryそれぞれのパラメータの中で最大値を倉庫するリスト
	#endregion // eVip

	public AvatarData()
	{}

	#region eAvatar
	public string DataKey
	{
		set { dataKey = value; }
		get{ return dataKey; }
	}

	public int Food
	{
		set{ food = value; }
		get{ return food; }
	}
	
	public int Entertainment
	{
		set{ entertainment = value; }
		get{ return entertainment; }
	}
	
	public int Service
	{
		set{ service = value; }
		get{ return service; }
	}
	
	public int Retail
	{
		set{ retail = value; }
		get{ return retail; }
	}

	public int GetIndustryStatus(Constants.EIndustryType industry)
	{
		switch(industry)
		{
			case Constants.EIndustryType.eFood: 	return Food;
			case Constants.EIndustryType.eEntertainment:	return Entertainment;
			case Constants.EIndustryType.eService: 	return Service;
			case Constants.EIndustryType.eRetail: 	return Retail;
				
			// Any other industry value reads as 0.
			default: return 0;
		}
	}

	public int AddIndustryStatus(Constants.EIndustryType industry, int additionalValue)
	{
		switch(industry)
		{
		case Constants.EIndustryType.eFood:
			// Adds without clamping to the 0-99 range; an unrecognised industry changes nothing
			// and returns -1.
			Food = Food + additionalValue;
			return Food;
		case Constants.EIndustryType.eEntertainment:
			Entertainment = Entertainment + additionalValue;
			return Entertainment;
		case Constants.EIndustryType.eService:
			Service = Service + additionalValue;
			return Service;
		case Constants.EIndustryType.eRetail:
			Retail = Retail + additionalValue;
			return Retail;
			
		default:
			return -1;
		}		
	}

	public int Craziness
	{
		set { craziness = value; }
		get{ return craziness; }
	}
	
	public int MaxCraziness
	{
		set{ maxCraziness = value; }
		get{ return maxCraziness; }
	}
	
	public int InvolvedFloor
	{
		set{ involvedFloor = value; }
		get{ return involvedFloor; }
	}
	
	public int WorkFloor
	{
		set{ workFloor = value; }
		get{ return workFloor; }
	}

	public int DrawingFloor
	{
		set{ drawingFloor = value; }
		get{ return drawingFloor; }
	}

	public int LocalOrderInFloor
	{
		set{ localOrderInFloor = value; }
		get{ return localOrderInFloor; }
	}

	public int AvatarType
	{
		set { type = value; }
		get { return type; }
	}

	public bool IsNormal
	{
		// 1 is Normal and 2 is VIP; any other type is neither.
		get { return type == 1; }
	}

	public bool IsVIP
	{
		get { return type == 2; }
	}

	public string FacebookId
	{
		set{ facebookId = value; }
		get{ return facebookId; }
	}
	
	public string TwitterId
	{
		set{ twitterId = value; }
		get{ return twitterId; }
	}
	
	public bool IsSNSFriend()
	{
		// Either SNS ID being non-empty is enough to count the avatar as a friend.
		if (facebookId != string.Empty || twitterId != string.Empty)
		{
			return true;
		}

		return false;
	}

	public int WorkIndustry
	{
		set{ workIndustry = value; }
		get{ return workIndustry; }
	}
	
	public int FavoriteIndustry
	{
		set{ favoriteIndustry = value; }
		get{ return favoriteIndustry; }
	}

	public int Tension
	{
		set{ tension = value; }
		get{ return tension; }
	}

	public System.DateTime TensionTime
	{
		set{ tensionTime = value; }
		get{ return tensionTime; }
	}

	public string AvatarNameE
	{
		set{ avatarNameE = value; }
		get{ return avatarNameE; }
	}

	public string AvatarNameJ
	{
		set{ avatarNameJ = value; }
		get{ return avatarNameJ; }
	}

	public string AvatarNameK
	{
		set{ avatarNameK = value; }
		get{ return avatarNameK; }
	}

	public string LastNameId
	{
		set{ lastNameId = value; }
		get{ return lastNameId; }
	}

	public string FirstNameId
	{
		set{ firstNameId = value; }
		get{ return firstNameId; }
	}

	public int Gender
	{
		set{ gender = value; }
		get{ return gender; }
	}

	public string AvatarId
	{
		set{ avatarId = value; }
		get{ return avatarId; }
	}
	
	#endregion

	// Avatarの主なステータスを決定するためのメソッド
	private void DecideParameter()
	{
		// Int Random.Range excludes its upper bound, so each stat lies from 0 to
		// MaxValueForNormalAbility minus one.
		food 		= Random.Range(0, Constants.AvatarRelatedConstants.MaxValueForNormalAbility);
		entertainment = Random.Range(0, Constants.AvatarRelatedConstants.MaxValueForNormalAbility);
		service		= Random.Range(0, Constants.AvatarRelatedConstants.MaxValueForNormalAbility);
		retail 		= Random.Range(0, Constants.AvatarRelatedConstants.MaxValueForNormalAbility);
		
		// パラメータがすべて５より下の場合。。。
		if(food < 5 && entertainment < 5 && service < 5 && retail < 5)
		{
			// When every stat is below 5, one of the four is picked evenly and rerolled from 4
			// upward, so at least one stat ends at 4 or more.
			int lotteryNum = Random.Range(0,4);
			
			switch (lotteryNum)
			{
				case 0 :
					food = Random.Range(4, Constants.AvatarRelatedConstants.MaxValueForNormalAbility);
					break;
				case 1 :
					entertainment = Random.Range(4, Constants.AvatarRelatedConstants.MaxValueForNormalAbility);
					break;
				case 2 :
					service = Random.Range(4, Constants.AvatarRelatedConstants.MaxValueForNormalAbility);
					break;
				case 3 :
					retail = Random.Range(4, Constants.AvatarRelatedConstants.MaxValueForNormalAbility);
					break;
			}
		}
		
		maxCraziness = Random.Range(0, Constants.AvatarRelatedConstants.MaxValueForCraziness);
		// A new avatar starts at its maximum craziness.
		craziness 	 = maxCraziness;
	}
	
	// FavoriteProfessionを決定するためのメソッド
	public void DecideFavoriteIndustry()
	{
		// Finds the highest stat and picks evenly among the stats tied for it, numbering
		// candidates 1 food, 2 entertainment, 3 service, 4 retail. candi is the current leader not
		// yet stored; an equal stat pushes it into lotteryList, and a higher one discards the list
		// by resetting cnt. Example: food 10, entertainment 10, service 5, retail 10 stores 1,
		// ignores service, stores 2 when retail ties, then appends 4, giving cnt 3 and a pick
		// among food, entertainment and retail.
		int cnt = 0;
		int candi = 1;
		int parameter = food;
		
		if(parameter == entertainment)
		{
			lotteryList[cnt++] = candi;
			candi = 2;
		}
		else if(parameter < entertainment)
		{
			cnt = 0;
			parameter = entertainment;
			candi = 2;
		}
		
		if(parameter == service)
		{
			lotteryList[cnt++] = candi;
			candi = 3;
		}
		else if(parameter < service)
		{
			cnt = 0;
			parameter = service;
			candi = 3;
		}
		
		if(parameter == retail)
		{
			lotteryList[cnt++] = candi;
			candi = 4;
		}
		else if(parameter < retail)
		{
			cnt = 0;
			parameter = retail;
			candi = 4;
		}
		
		lotteryList[cnt++] = candi;
		
		// cnt is at least 1 here and the int Range excludes cnt, so the index always falls on a
		// filled entry.
		int lottery = Random.Range(0, cnt);
		favoriteIndustry = lotteryList[lottery];
	}

	// SNS用の初期化
	public void InitSNSSetting()
	{
		// 仕事はしない
		workFloor = Constants.AvatarRelatedConstants.NoJob;
		// -1 matches no favourite value (1 to 4), so the avatar counts as working outside its
		// favourite; DecideFavoriteIndustry then reads the stats already loaded, so they must be
		// set before this method runs.
		workIndustry = -1;
		
		// FavoriteIndustryを決定
		DecideFavoriteIndustry();

		// ノーマルタイプ
		type = 1;

		// 雰囲気の初期値
		tension = 2;
		// SNS avatars start at tension 2 rather than the 1 used by InitSetting.
		tensionTime = System.DateTime.Now.AddHours(1);
	}

	/**
	 * 変数の初期化
	 */
	public void InitSetting()
	{
		// SNS情報なし
		facebookId = string.Empty;
		// DecideParameter runs before DecideFavoriteIndustry because the favourite is derived from
		// the freshly rolled stats.
		twitterId = string.Empty;

		// パラメータを決定
		DecideParameter();

		// FavoriteIndustryを決定
		DecideFavoriteIndustry();

		// 仕事はしない
		workFloor = Constants.AvatarRelatedConstants.NoJob;
		workIndustry = -1;

		// ノーマルタイプ
		type = 1;

		// 雰囲気の初期値
		tension = 1;
		tensionTime = System.DateTime.Now.AddHours(1);

		// 武器装備/装飾パーツは外す
		weaponR = "none";
		// Empties weapon and decoration slots with the same "none" ID that SetupParts uses for an
		// empty slot.
		weaponL = "none";
		decoB	= "none";
		decoH	= "none";
	}

	/** アバターたちの雰囲気変更 
	 * @return	雰囲気が変化したかどうか
	 * */
	public bool UpdateTension()
	{
		bool changeFlag = false;
		// Time left until the scheduled reroll; zero or negative means it is due.
		System.TimeSpan subSpan = tensionTime - System.DateTime.Now;
		bool isChange = false;

		if(System.TimeSpan.Compare(subSpan, System.TimeSpan.Zero) <= 0)
		{
			isChange = true;
		}
		else
		{
			// A reroll also happens when an hour or more remains, which the one-hour schedule
			// alone never leaves, e.g. after the device clock moves backwards; 59 minutes left
			// keeps the current tension.
			if(subSpan.Days > 0 || subSpan.Hours >= 1)
			{
				isChange = true;
			}
		}

		if (isChange == true)
		{
			// 時間になったので新たにテンション時間をセットする
			tensionTime = System.DateTime.Now.AddHours(1);

			// Results 0 to 4 mean no change, +1, +2, -1 and -2; no upper limit is applied here.
			int ret = LotteryTension();

			switch (ret)
			{
				case 0:
					// 変化なし
					break;
				case 1:
					// 小上昇
					tension++;
					changeFlag = true;
					break;
				case 2:
					// 大上昇
					tension += 2;
					changeFlag = true;
					break;
				case 3:
					// 小下降
					tension--;
					changeFlag = true;
					break;
				case 4:
					// 大下降
					tension -= 2;
					changeFlag = true;
					break;
				default:
					break;
			}
			// Only an avatar working in its favourite industry is lifted back to 1; others can
			// reach 0 or below, e.g. tension 1 with a -2 result gives -1.
			if(workIndustry == favoriteIndustry && tension <= 0)
			{
				tension = 1;
			}

		}

		return changeFlag;
	}

	/** テンションレベルの抽出 */
	public int LotteryTension()
	{
		int favoriteRotationFlag = 0;

		// Flag 0 selects the rates for working in the favourite industry and 1 covers every other
		// case, including jobless avatars whose workIndustry is -1.
		if (workIndustry != favoriteIndustry)
		{	// FavoriteIndustryで働いていない場合
			favoriteRotationFlag = 1;
		}

		CAvatarTensionRate avatarTensionRate 
			= GameParameter.AvatarTensionRate(favoriteRotationFlag, tension);
		
		// Weighted pick over five outcomes, each non-zero rate claiming the next slice of
		// 0..Total. With rates 50, 20, 0, 30, 0 and rnd 75, index 0 covers 0-49, index 1 covers
		// 50-69, index 2 is skipped and index 3 covers 70-99, so 3 is returned.
		int rnd = UnityEngine.Random.Range(0, avatarTensionRate.Total);
		
		int startRate = 0;
		int endRate = 0;
		int hit = -1;

		for (int i = 0; i < 5; i++)
		{
			int rate = avatarTensionRate.Rate(i);
			if( rate > 0 )
			{
				endRate = startRate + rate;

				// ヒットチェック
				if (rnd >= startRate && rnd < endRate)
				{
					hit = i;
					break;
				}

				startRate = endRate;
			}
		}

		// 抽出結果が不正な場合は 「0:変化なし」 とする
		if (hit < 0 )
		{
			hit = 0;
		}
		return hit;
	}

	/**
	 * テンションアイコンの画像名を取得
	 */
	public string GetTensionIconImageName(bool isSmall=false)
	{
		string strKey = string.Empty;
		
		if(isSmall == true)
		{
			// Tension 2 gives "tension2", or "tension2s" for the small icon.
			strKey = string.Format("tension{0:D}s", tension);
		}
		else
		{
			strKey = string.Format("tension{0:D}", tension);
		}
		
		return strKey;
	}

	/**
	 * テンションが1下がる
	 */
	public void TensionDown()
	{
		// Stops at 0, so repeated calls never push tension negative, unlike a reroll in
		// UpdateTension.
		if (tension > 0)
		{
			tension --;
		}
	}

	/**
	 * テンションを最高値にする
	 */
	public void SuperHighTension()
	{
		// 1時間でタップマックスに変更
		tension = 3;
		// Moving the timer an hour ahead keeps UpdateTension from rerolling the boosted value
		// straight away.
		tensionTime = System.DateTime.Now.AddHours(1);
	}

	/** アバターを変更 */
	public void Setup(AvatarBodyData abd)
	{
		// nullチェック
		if(abd == null)
		{
			return;
		}

		// Copies only body and limb IDs into the inherited fields; avatarId, BodyIdReverse, dress
		// colour and skin flag keep their values, unlike the body case of SetupParts.
		bodyId	= abd.BodyId;
		bodyId2	= abd.BodyId2;
		bodyIdReverse	= abd.BodyIdReverse;
		
		leftLegId	= abd.LeftLegId;
		leftLegId2	= abd.LeftLegId2;
		rightLegId	= abd.RightLegId;
		rightLegId2	= abd.RightLegId2;
		leftArmId	= abd.LeftArmId;
		leftArmId2	= abd.LeftArmId2;
		rightArmId	= abd.RightArmId;
		rightArmId2	= abd.RightArmId2;
	}

	public void SetupParts(AvatarPartsData data, bool reverse = false)
	{
		if (data == null)
		{
			return;
		}

		// The casts rely on PartsType matching the object's real class (1 head, 2 body, 3 and 4
		// equipment); a mismatch throws InvalidCastException.
		switch(data.PartsType)
		{
			case 1:
				AvatarHeadData headData = (AvatarHeadData)data;
				headId		= headData.Id;
				skinColor	= headData.RGBColor;
				break;

			case 2:
				AvatarBodyData bodyData = (AvatarBodyData)data;
				avatarId	= bodyData.Id;
				bodyId	= bodyData.BodyId;
				bodyId2	= bodyData.BodyId2;
				leftLegId	= bodyData.LeftLegId;
				leftLegId2	= bodyData.LeftLegId2;
				rightLegId	= bodyData.RightLegId;
				rightLegId2 = bodyData.RightLegId2;
				leftArmId	= bodyData.LeftArmId;
				leftArmId2	= bodyData.LeftArmId2;
				rightArmId	= bodyData.RightArmId;
				rightArmId2 = bodyData.RightArmId2;
				dressColor	= bodyData.DefaultColor;
				isBody2SkinColor = bodyData.IsBody2SkinColor;
				if (reverse)
				{
					BodyIdReverse = bodyData.BodyIdReverse;
				}
				break;

			case 3:
			case 4:
				AvatarEquipmentData equipmentData = (AvatarEquipmentData)data;
				switch(equipmentData.Attach)
				{
					case (int)AvatarEquipmentData.EAttachParts.eDecoH:
						// Slots are paired and exclusive: a head decoration removes the body one
						// and vice versa, and a right weapon removes the left. For decorations the
						// removed slot's reversed ID becomes "-1", while for weapons the other
						// slot's reversed ID is left as it was.
						decoH = data.Id;
						decoB =  "none";
						if (reverse)
						{
							DecoHReverse = equipmentData.IdReverse;
							DecoBReverse = "-1";
						}
						break;

					case (int)AvatarEquipmentData.EAttachParts.eDecoB:
						decoB = data.Id;
						decoH =  "none";
						if (reverse)
						{
							DecoBReverse = equipmentData.IdReverse;
							DecoHReverse = "-1";
						}
						break;

					case (int)AvatarEquipmentData.EAttachParts.eWeaponR:
						weaponR = data.Id;
						weaponL = "none";
						if (reverse)
						{
							WeaponRReverse = equipmentData.IdReverse;
						}
						break;

					case (int)AvatarEquipmentData.EAttachParts.eWeaponL:
						weaponL = data.Id;
						weaponR = "none";
						if (reverse)
						{
							WeaponLReverse = equipmentData.IdReverse;
						}
						break;

					default:
						// An unrecognised attach value empties every slot, including all reversed
						// IDs, whether or not reverse was requested.
						decoB =  "none";
						decoH =  "none";
						weaponL = "none";
						weaponR = "none";
						DecoHReverse = "-1";
						DecoBReverse = "-1";
						WeaponRReverse = "-1";
						WeaponLReverse = "-1";
						break;
				}
				break;

			default:
				Debug.LogError("Missing Parts Type: " + data.PartsType);
				break;
		}
	}

	// Properties
	public string AvatarName
	{
		get{ 
			// Japanese and Korean get their own names; every other language falls back to English.
			if(LibraryManager.IsJapaneseLanguage())
			{
				return avatarNameJ;
			}
			else if(LibraryManager.IsKoreanLanguage())
			{
				return avatarNameK;
			}

			return avatarNameE; 
		}
	}

	public string AvatarJobName(ref Color col)
	{
		string ret = string.Empty;
		
		// col changes only when floor data is found; if FloorManager has none for workFloor the
		// result stays empty and col keeps its incoming value. A workFloor of 0 or less gets the
		// localised jobless label.
		if (workFloor > 0)
		{
			FloorData floor = FloorManager.GetFloorData(workFloor);
			if (floor != null)
			{
				ShopData data = ShopLibrary.GetData(floor.FloorId);
				ret = data.GetName(MoveTowerDimension.Instance.CurrentDimension);
				col = data.IndustryColor;
			}
		}
		else
		{
			ret = LanguageLibrary.GetText("JoblessLabel");
		}
		
		return ret;
	}

	public bool IsJobless()
	{
		return (workFloor == Constants.AvatarRelatedConstants.NoJob);
	}

	public void Employ(int targetFloor, int localOrder, int industry)
	{
		workFloor = targetFloor;
		localOrderInFloor = localOrder;
		if (targetFloor == Constants.AvatarRelatedConstants.NoJob)
		{
			// A jobless avatar is drawn on the floor it is involved with, an employed one on its
			// work floor.
			drawingFloor = involvedFloor;
		}
		else
		{
			drawingFloor = targetFloor;
		}
		workIndustry = industry;

		// A job in the favourite industry sets tension to 2; any other job lowers it by one but
		// never below 1, e.g. 3 becomes 2 and 1 stays 1. Employing into NoJob also takes this path
		// with whatever industry is passed.
		if (industry == favoriteIndustry)
		{
			tension = 2;
		}
		else
		{
			if (tension > 1)
			{
				tension--;
			}
		}
	}

	/**
	 * VIPアバターデータをアバターデータとしてコピー
	 */
	public void CopyVIPData(AvatarData vipData)
	{
		// Copies only body and limb IDs through the inherited properties; stats, names and head
		// stay this avatar's own.
		BodyId		= vipData.BodyId;
		BodyId2		= vipData.BodyId2;
		LeftLegId	= vipData.LeftLegId;
		LeftLegId2	= vipData.LeftLegId2;
		RightLegId	= vipData.RightLegId;
		RightLegId2 = vipData.RightLegId2;
		LeftArmId	= vipData.LeftArmId;
		LeftArmId2	= vipData.LeftArmId2;
		RightArmId	= vipData.RightArmId;
		RightArmId2 = vipData.RightArmId2;
	}
}
