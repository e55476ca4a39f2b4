// The entrance's slot machine: a drawn result is spun onto one of the open lines; when the reels stop, every open line
// showing three equal symbols sends the entrance one visitor (a VIP for most symbols) and the coin pile shows how many paid.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Slot : MonoBehaviour
{
	static Slot self;

	public Reel[] reels = new Reel[3];
	public MtCoin mtCoin;
	public float spinSpeed = 0.1f;
	// Chance of each result of a spin; "blank" pays nothing.
	public CVipRate[] vipRate = new CVipRate[]
	{
		new CVipRate { yaku = "blank", rate = 30 },
		new CVipRate { yaku = "coin", rate = 30 },
		new CVipRate { yaku = "jewel", rate = 6 },
		new CVipRate { yaku = "box", rate = 6 },
		new CVipRate { yaku = "seven", rate = 4 },
		new CVipRate { yaku = "door", rate = 6 },
		new CVipRate { yaku = "build", rate = 6 },
		new CVipRate { yaku = "review", rate = 6 },
		new CVipRate { yaku = "doctor", rate = 4 },
		new CVipRate { yaku = "cat", rate = 2 },
	};

	// The row (0 up, 1 center, 2 down) that each line reads on reels 0, 1 and 2, by Reel.ELine.
	static readonly int[][] LineRows = { new[] { 0, 0, 0 }, new[] { 1, 1, 1 }, new[] { 2, 2, 2 }, new[] { 0, 1, 2 }, new[] { 2, 1, 0 } };
	// The order in which the slot levels open the lines (1, 2 or 5 lines).
	static readonly Reel.ELine[] LineOrder = { Reel.ELine.eCenter, Reel.ELine.eUp, Reel.ELine.eDown, Reel.ELine.eLeftUp, Reel.ELine.eRightUp };
	// The visitor type (EntranceController.CallVisitor) that three of a symbol send.
	static readonly Dictionary<string, int> VisitorType = new Dictionary<string, int>
	{
		{ "coin", 0 },		// Normal customer
		{ "jewel", 1 },		// Jewelry customer
		{ "doctor", 2 },	// Doctor
		{ "box", 3 },		// Wholesaler
		{ "seven", 4 },		// Celebrity
		{ "door", 5 },		// Real estate agent
		{ "build", 6 },		// Thanks VIP
		{ "review", 7 },	// Trendy
		{ "cat", 8 },		// Cat
	};

	EntranceController entrance;
	int effectiveLineNum = 1;

	public static Slot Instance
	{
		get { return self; }
	}

	public bool IsStart { get; set; }

	void Awake()
	{
		self = this;
		if (reels == null || reels.Length != 3 || System.Array.IndexOf(reels, null) >= 0)
		{
			reels = GetComponentsInChildren<Reel>();
			System.Array.Sort(reels, (a, b) => a.reelNo.CompareTo(b.reelNo));
		}
		if (mtCoin == null)
		{
			mtCoin = GetComponentInChildren<MtCoin>();
		}
	}

	void OnDestroy()
	{
		if (self == this)
		{
			self = null;
		}
	}

	public void Setup(EntranceController entranceController)
	{
		entrance = entranceController;
	}

	// Makes the slot ready for a spin, dropping any result still on its way.
	public void Play()
	{
		StopCoroutine("WaitResult");
		Reset();
	}

	public void Spin(int effectiveLine)
	{
		if (IsStart)
		{
			return;
		}
		IsStart = true;
		effectiveLineNum = Mathf.Clamp(effectiveLine, 1, LineOrder.Length);
		string yaku = DrawYaku();
		int line = (int)LineOrder[Random.Range(0, effectiveLineNum)];
		foreach (Reel reel in reels)
		{
			reel.Spin(spinSpeed, line, yaku);
		}
		StartCoroutine("WaitResult");
	}

	public void Reset()
	{
		IsStart = false;
		if (mtCoin != null)
		{
			mtCoin.Hide(true);
		}
	}

	// Drops the result of the current spin: no visitor is sent for it.
	public void Abort()
	{
		StopCoroutine("WaitResult");
		if (mtCoin != null)
		{
			mtCoin.Hide(true);
		}
	}

	public void StopSpinReels()
	{
		foreach (Reel reel in reels)
		{
			reel.isLoop = false;
			reel.IsSpin = false;
		}
	}

	// True when an open line shows three equal symbols.
	public bool EffectiveLineCheck()
	{
		return GetWinningSymbols().Count > 0;
	}

	List<string> GetWinningSymbols()
	{
		List<string> symbols = new List<string>();
		for (int i = 0; i < effectiveLineNum; i++)
		{
			int[] rows = LineRows[(int)LineOrder[i]];
			string symbol = reels[0].GetDispPattern(rows[0]);
			if (symbol != null && symbol == reels[1].GetDispPattern(rows[1]) && symbol == reels[2].GetDispPattern(rows[2]))
			{
				symbols.Add(symbol);
			}
		}
		return symbols;
	}

	string DrawYaku()
	{
		int total = 0;
		foreach (CVipRate rate in vipRate)
		{
			total += Mathf.Max(0, rate.rate);
		}
		int draw = Random.Range(0, total);
		foreach (CVipRate rate in vipRate)
		{
			if (draw < Mathf.Max(0, rate.rate))
			{
				return rate.yaku;
			}
			draw -= Mathf.Max(0, rate.rate);
		}
		return "blank";
	}

	IEnumerator WaitResult()
	{
		foreach (Reel reel in reels)
		{
			while (!reel.IsStop)
			{
				yield return null;
			}
		}

		List<string> symbols = GetWinningSymbols();
		if (symbols.Count == 0 || entrance == null)
		{
			Reset();
			yield break;
		}
		foreach (string symbol in symbols)
		{
			entrance.AddVisitor(VisitorType[symbol]);
		}
		entrance.CallVisitor();
		if (mtCoin != null)
		{
			mtCoin.PlayAnimation(Mathf.Min(symbols.Count, 3) - 1);
		}
	}
}
