/*
 * Tracks one participant's battle record: attack, win, lose and item counters, a progress value
 * and one slot per crazy menu. init zeroes every counter and allocates the menu array, so it must
 * run before any menu method, which otherwise reads a null array. A menu counts as obtained when
 * its slot is non-zero, and IsComplete also requires item to equal exactly 1.
 */
using UnityEngine;

public class BattleScoreData
{
	protected int uid;

	protected int attack;
	protected int win;
	protected int lose;
	protected int item;

	protected int[] cmList;

	protected float progress;

	public BattleScoreData()
	{}

	public int[] CrazyMenuList
	{
		get { return cmList; }
	}

	public void init(int id , int cm_num)
	{
		uid = id;

		attack = 0;
		win = 0;
		lose = 0;
		item = 0;

		progress = 0f;

		// cm_num fixes the menu count; setCrazyMenu and getCrazyMenu throw
		// IndexOutOfRangeException for indexes outside 0 to cm_num minus one.
		cmList = new int[cm_num];
		for (int n = 0; n < cm_num; n++)
		{
			cmList[n] = 0;
		}
	}

	public int UID
	{
		set{ uid = value; }
		get{ return uid; }
	}

	public int Attack
	{
		set{ attack = value; }
		get{ return attack; }
	}

	public int Win
	{
		set{ win = value; }
		get{ return win; }
	}

	public int Lose
	{
		set{ lose = value; }
		get{ return lose; }
	}

	public int Item
	{
		set{ item = value; }
		get{ return item; }
	}

	public int CrazyMenuNum
	{
		get{ return cmList.Length; }
	}

	public void setCrazyMenu(int index , int value)
	{
		cmList[index] = value;
	}

	public int getCrazyMenu(int index)
	{
		return cmList[index];
	}

	public int getCrazyMenuGetNum()
	{
		int n = 0;
		foreach (int i in cmList)
		{
			if(i != 0)
			{
				n++;
			}
		}
		return n;
	}

	public bool IsCompleteCrazyMenu()
	{
		// With zero menus the loop never runs, so an empty list counts as complete.
		foreach (int i in cmList)
		{
			if(i == 0)
			{
				return false;
			}
		}
		return true;
	}

	public bool IsComplete()
	{
		if(IsCompleteCrazyMenu() && item == 1)
		{
			return true;
		}
		return false;
	}

	public float Progress
	{
		set{ progress = value; }
		get{ return progress; }
	}
}
