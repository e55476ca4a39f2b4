/*
 * Controls one list row: a mission with up to four item icons. UpdateCrazyMenu reads the mission's
 * battle record from the database. It reveals the mission name after a win, sets each icon's
 * sprite and tint from obtained and placed state, and counts obtained items. It also selects the
 * icon whose item sits on the controller's current floor. isGet and floors cache that state per
 * slot so a later tap in TapCrazyMenu can fill the controller's labels through SelectCrazyMenu.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// こころのアイテムの項目表示のコントローラ
/// </summary>
public class UICrazyMenuItem : MonoBehaviour 
{
	/// <summary>こころのアイテムの名前のテキスト</summary>
	public SpriteText missionName;
	
	/// <summary>ボタンを押した時の擬音</summary>
	public AudioClip seButton;

	/// <summary>項目内に表示されるこころのアイテムのリスト</summary>
	public tk2dSprite[] cmList = new tk2dSprite[4];
	
	/// <summary>各アイテムに対するボタン</summary>
	public UICustomButton[] btnList = new UICustomButton[4];
	
	/// <summary>ミッションデータ</summary>
	private MissionData missionData;
	
	/// <summary>アイテムリストコントローラ</summary>
	private UICmListMenuController ctrl;
	
	/// <summary>リストコンポーネント</summary>
	private UIScrollList uiScrollList;

	/// <summary>リストの番号</summary>
	private int mIndex;

	/// <summary>個々のアイテムを取得したらtrue</summary>
	private bool[] isGet = new bool[4];

	/// <summary>アイテムが配置されているフロア</summary>
	private int[] floors = new int[4];

	/// <summary>
	/// スタート時の初期化
	/// </summary>
	private void Awake()
	{
		// Binds every slot at creation. UpdateCrazyMenu rebinds each shown slot once uiScrollList
		// has been assigned.
		SetupButton("TapCrazyMenu");
	}

	/// <summary>
	/// 個々のアイテムにボタンを割り当てる
	/// </summary>
	/// <param name="coroutine">ボタンを押した時に呼ばれるメソッド</param>
	private void SetupButton(string coroutine)
	{
		int n = 0;
		foreach (UICustomButton b in btnList)
		{
			if(b != null)
			{
				// n is the slot number passed back to TapCrazyMenu; null buttons still advance it
				// so slots stay aligned with cmList.
				b.CustomSetup(n, this, coroutine);
				b.CustomSetSclollList(uiScrollList);
			}
			n++;
		}
	}

	/// <summary>
	/// 個々のアイテムに個別にボタンを割り当てる
	/// </summary>
	/// <param name="index">リストのインデックス番号</param>
	/// <param name="coroutine">ボタンを押した時に呼ばれるメソッド</param>
	private void SetupButton(int index, string coroutine)
	{
		UICustomButton bt = btnList[index];
		if(bt != null)
		{
			bt.CustomSetup(index, this, coroutine);
			bt.CustomSetSclollList(uiScrollList);
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="index">リストのインデックス番号</param>
	/// <param name="data">ミッションデータ</param>
	/// <param name="_ctrl">アイテムリストコントローラ</param>
	/// <param name="_uiSclorrList">リストコンポーネント</param>
	public int Setup(int index, MissionData data, UICmListMenuController _ctrl, UIScrollList _uiSclorrList)
	{
		// Without mission data the row is left as it is and contributes 0 to the total.
		if(data == null)
		{
			Debug.LogWarning("Missing RivalTowerData");
			return 0;
		}

		mIndex = index;
		ctrl = _ctrl;
		uiScrollList = _uiSclorrList;
		missionData = data;
		
		return (UpdateCrazyMenu());
	}

	/// <summary>
	/// アイテムリストの更新
	/// </summary>
	/// <returns>取得しているアイテムの数</returns>
	public int UpdateCrazyMenu()
	{
		if(missionData == null)
		{
			return 0;
		}

		int collect = 0;

		BattleScoreData scoreData 
		= CrazyTowerDatabaseHelper.Instance.SelectBattleInfo(missionData.Id);

		if(scoreData != null)
		{
			// ミッション.
			if(scoreData.Win > 0)
			{
				missionName.Text = missionData.GetName();
			}
			else
			{
				missionName.Text = "??????";
			}

			// CrazyMenuNum decides how many slots are filled. Slots beyond it keep their previous
			// state, and the per-slot arrays hold four entries.
			int count = scoreData.CrazyMenuNum;

			for(int i = 0; i < count; i++)
			{
				// 個々のアイテム.
				tk2dSprite item = cmList[i];

				if(item != null)
				{
					item.spriteId = item.GetSpriteIdByName(missionData.ItemId[i]);

					SetupButton(i, "TapCrazyMenu");

					Color dispCol = Color.white;

					
					// Any non-zero flag counts as obtained.
					isGet[i] = (scoreData.getCrazyMenu(i) == 0)  ? false : true;

					int floor = FloorManager.SearchCrazyMenu(missionData.ItemId[i]);
					// Obtained and placed items show white, and obtained but unplaced items show
					// half-transparent; both count. Items not obtained show black whether placed
					// or not.
					if(isGet[i] && floor > 0)
					{
						// 入手済み.
						collect++;
					}
					else if(isGet[i])
					{
						// 入手済み.
						dispCol.a = 0.5f;
						collect++;
					}
					else if(floor > 0)
					{
						// フロアあり.
						dispCol = Color.black;
					}
					else
					{
						// 未入手.
						dispCol = Color.black;
					}

					item.color = dispCol;
					floors[i] = floor;
					
					// Each match moves the cursor, so a later slot or row on the same floor takes
					// the selection.
					if (ctrl.Floor == floor)
					{
						SelectCrazyMenu(i, item.transform);
					}
				}
			}
		}

		// On floor 0, the first slot of the first row is selected as well.
		if(ctrl.Floor == 0 && mIndex == 0)
		{
			// こころのアイテムが配置されていないフロアのとき、リストの一番上にカーソルを置く.
			SelectCrazyMenu(0, cmList[0].transform);
		}

		return (collect);
	}

	/// <summary>
	/// 個々のアイテムを選択した時の処理
	/// </summary>
	/// <param name="index">インデックス</param>
	private IEnumerator TapCrazyMenu(int index)
	{
		if(missionData != null)
		{
			// A tap selects that slot and plays the button sound.
			SelectCrazyMenu(index, cmList[index].transform);
			BriterenSoundManager.playSe(seButton, 1.0f, 1.0f, false, 1);
		}
		yield return null;
	}

	/// <summary>
	/// 個々のアイテムを選択した時の処理
	/// </summary>
	/// <param name="index">インデックス</param>
	/// <param name="trans">選択した項目のトランスフォーム</param>
	private void SelectCrazyMenu(int index, Transform trans)
	{
		ItemData data = ShopLibrary.GetCrazyMenu(missionData.ItemId[index]);
		ShopData shopData = ShopLibrary.GetData(data.ShopId);
		
		string cmName = "?????";
		string shopName = "?????";
		Color col = Color.white;
		
		// The item name is revealed only if obtained. The shop name, for the current dimension,
		// and its colour are revealed only if the item is placed on a floor.
		if(isGet[index])
		{
			cmName = data.GetName();
		}
		
		if(floors[index] > 0)
		{
			shopName = shopData.GetName(MoveTowerDimension.Instance.CurrentDimension);
			col = shopData.IndustryColor;
		}
		
		// The row index, not the slot, is passed, so the controller scrolls to this row.
		ctrl.SetupSelectCrazyMenu(mIndex, cmName, shopName, col, trans);
	}

}
