/*
 * Keeps game balance numbers set in the inspector on one component that survives scene loads, and
 * exposes them through static and instance accessors. Awake stores the first instance in self, and
 * the static accessors read from that object. Until it exists, each static accessor returns a
 * fixed fallback (or null, or -1). Indexed lookups read the arrays directly, so callers must pass
 * indices within the configured lengths. The rank efficacy lookups are the exception: they return
 * -1 when the index is out of range.
 */
using UnityEngine;

public class GameParameter : MonoBehaviour
{
	public static GameParameter self;
	
	[SerializeField] private int[] monsterRoomOpenPrice = new int[] {0, 300, 750};		// 開放費用
	[SerializeField] private int monsterTensionUpdateIntervalTime = 4;
	[SerializeField] private int monsterDopingJewel = 10;
	[SerializeField] private int autoCleaningJewel = 10;
	[SerializeField] private int autoCleaningCount = 10;
	[SerializeField] private float[] monsterTensionBonusIncidence = new float[] { 0.000f, 0.050f, 0.200f, 0.500f };
	[SerializeField] private float[] monsterTensionBaseExpRate = new float[] { 0.1f, 0.5f, 0.75f, 1.0f };
	[SerializeField] private float[] monsterTensionGrowExpRate = new float[] { 0.1f, 0.5f, 0.75f, 1.0f };
	[SerializeField] private float breedingLoginBonusRate = 5.0f;
	[SerializeField] private int[] rankEfficacyDelivery = new int[] {10, 30, 60, 180, 600};
	[SerializeField] private int[] rankEfficacySell = new int[] { 30, 100, 300, 500, 1000 };

	public float[] avatarSpeed;

	public int[] floorUpgradeJewel;
	public int eventLotterySecond = 180;
	public int floorDopingJewel = 3;
	public CAvatarTensionRate[] avatarTensionRate;
	public CAvatarTensionRate[] avatarTensionRateNot;
	public CTensionStockRate[] tensionStockRate;
	public int[] goodsUnitPrice = {1, 2, 3, 5};
	public int[] quickStockRate;
	
	public float goodsStockRate = 0.6f;			// 等級による在庫数の増加率
	public int stockMinute = 15;				// 基準在庫数マックス時間(分)
	public int sellingTimeOnSuspend = 5;
	
	public int reviewJewel = 5;
	public int[] reviewFloor = {15, 25, 30, 40, 50, 60, 70, 80, 90, 100};
	
	public int elvCoin = 10;
	
	public int commercialFloorMaxLevel = 10;

	void Awake() {
		// Only the first instance claims self; a later instance leaves self pointing at the first
		// one, but still calls DontDestroyOnLoad on itself.
		if(self == null) {
			self = this;
		}
		DontDestroyOnLoad(this);
	}

	public static GameParameter Instance {
		get {
			return self;
		}
	}
	
	/// <summary>
	/// Returns FloorManager.FloorWidth divided by the speed that avatarSpeed stores for this
	/// tension. When isRandom is set, the speed gets a jitter of up to ±3, so a speed of 20 with a
	/// jitter of -3 gives FloorWidth / 17. With no instance, or a tension at or above the array
	/// length, the speed is 15 with no jitter.
	/// </summary>
	public static float AvatarSpeed(int tension, bool isRandom) {
		float value = 15;
		if(Instance != null && tension < Instance.avatarSpeed.Length) {
			value = Instance.avatarSpeed[tension];
			if(isRandom == true) {
				value += Random.Range(-3.0f, 3.0f);
			}
		}
		return FloorManager.FloorWidth / value;
	}
	
	public int EventLotterySecond {
		get {
			return eventLotterySecond;
		}
	}
	
	public int[] FloorUpgradeJewel {
		get {
			return floorUpgradeJewel;
		}
	}
	
	public static int FloorDopingJewel {
		get {
			if(Instance != null) {
				return Instance.floorDopingJewel;
			}
			return 3;
		}
	}
	
	/// <summary>
	/// Multiplies the base price by 2 to the power of the current tower dimension. For example,
	/// index 2 (base 3) in dimension 2 gives 3 * 4 = 12. This reads this object's array rather than
	/// Instance's, and it needs MoveTowerDimension.Instance to be set.
	/// </summary>
	public int GoodsUnitPrice(int index) {
		if(Instance != null) {
			int currentDimension = MoveTowerDimension.Instance.CurrentDimension;
			int result = goodsUnitPrice[index] * (int)Mathf.Pow(2.0f, currentDimension);
			return result;
		}
		return 1;
	}

	public static float GoodsStockRate() {
		if(Instance != null) {
			return Instance.goodsStockRate;
		}
		return 0.6f;
	}
	
	public int SellingTimeOnSuspend {
		get {
			return sellingTimeOnSuspend;
		}
	}
	
	public int ReviewJewel {
		get {
			return reviewJewel;
		}
	}
	
	/// <summary>
	/// Scans reviewFloor in order and returns true on the first entry equal to floor; with the
	/// defaults, floor 25 is true and floor 20 is false.
	/// </summary>
	public bool IsReviewFloor(int floor) {
		foreach(int value in reviewFloor) {
			if(value == floor) {
				return true;
			}
		}
		return false;
	}
	
	public static int ElevatorCoin {
		get {
			if(Instance != null) {
				return Instance.elvCoin;
			}
			return 10;
		}
	}
	
	public static int CommercialFloorMaxLevel {
		get {
			if(Instance != null) {
				return Instance.commercialFloorMaxLevel;
			}
			return 10;
		}
	}
	
	/// <summary>
	/// An index of 0 picks avatarTensionRate and any other index picks avatarTensionRateNot;
	/// tension then indexes the chosen array. Callers must handle null when no instance exists.
	/// </summary>
	public static CAvatarTensionRate AvatarTensionRate(int index, int tension) {
		if(Instance != null) {
			if(index == 0) {
				return Instance.avatarTensionRate[tension];
			} else {
				return Instance.avatarTensionRateNot[tension];
			}
		}
		return null;
	}
	
	public static float TensionStockRate(int tension) {
		if(Instance != null) {
			return Instance.tensionStockRate[tension].rate;
		}
		return 1;
	}
	
	public static int QuickStockRate(int tension) {
		if(Instance != null) {
			return Instance.quickStockRate[tension];
		}
		return 0;
	}
	
	/// <summary>
	/// Halves the configured value, so the default of 15 yields 7.5, while the fallback with no
	/// instance is 15.
	/// </summary>
	public static float StockMinute() {
		if(Instance != null) {
			return Instance.stockMinute * 0.5f;
		}
		return 15f;
	}
	
	/// <summary>
	/// With the defaults, index 2 gives 750; the index must lie within monsterRoomOpenPrice.
	/// </summary>
	public static int MonsterRoomOpenPrice(int index) {
		if(Instance != null) {
			return Instance.monsterRoomOpenPrice[index];
		}
		return 0;
	}
	
	/// <summary>
	/// The monster and cleaning values below fall back to 0 with no instance, while the tension
	/// rate lookups fall back to 1.0.
	/// </summary>
	public static int MonsterTensionUpdateIntervalTime {
		get {
			if(Instance != null) {
				return Instance.monsterTensionUpdateIntervalTime;
			}
			return 0;
		}
	}
	
	public static int MonsterDopingJewel {
		get {
			if(Instance != null) {
				return Instance.monsterDopingJewel;
			}
			return 0;
		}
	}
	
	public static int AutoCleaningJewel {
		get {
			if(Instance != null) {
				return Instance.autoCleaningJewel;
			}
			return 0;
		}
	}
	
	public static int AutoCleaningCount {
		get {
			if(Instance != null) {
				return Instance.autoCleaningCount;
			}
			return 0;
		}
	}
	
	/// <summary>
	/// With the defaults, tension 3 gives 0.5; tension must lie within the four-entry array.
	/// </summary>
	public static float MonsterTensionBonusIncidence(int tension) {
		if(Instance != null) {
			return Instance.monsterTensionBonusIncidence[tension];
		}
		return 1.0f;
	}
	
	public static float MonsterTensionBaseExpRate(int tension) {
		if(Instance != null) {
			return Instance.monsterTensionBaseExpRate[tension];
		}
		return 1.0f;
	}

	public static float MonsterTensionGrowExpRate(int tension) {
		if(Instance != null) {
			return Instance.monsterTensionGrowExpRate[tension];
		}
		return 1.0f;
	}

	public static float BreegingLoginBonusRate {
		get {
			if(Instance != null) {
				return Instance.breedingLoginBonusRate;
			}
			return 1.0f;
		}
	}
	
	/// <summary>
	/// Returns -1 both with no instance and for an out-of-range index, so -1 marks a missing value;
	/// with the defaults, index 2 gives 60.
	/// </summary>
	public static int RankEfficacyDelivery(int index) {
		if(Instance != null) {
			if(index >= 0 && index < Instance.rankEfficacyDelivery.Length) {
				return Instance.rankEfficacyDelivery[index];
			}
		}
		return -1;
	}

	public static int RankEfficacySell(int index) {
		if(Instance != null) {
			if(index >= 0 && index < Instance.rankEfficacySell.Length) {
				return Instance.rankEfficacySell[index];
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Level 1 maps to 1, level 2 to 2, and every other level, including 0 or negative values, maps
	/// to 5.
	/// </summary>
	public int GetSlotEffectiveLine(int level) {
		if(level == 1)
			return 1;
		else if(level == 2)
			return 2;
		return 5;
	}
}
