/*
 * Shows one row per normal mission of type 1, each with up to four collectable items. Init sets up
 * the scroll camera, then creates pooled UICrazyMenuItem rows or refreshes existing ones. It sums
 * the collected count each row returns and writes it against four slots per row. Rows call
 * SetupSelectCrazyMenu to move the cursor and fill the name and shop labels, and they read Floor
 * to preselect the item on the current floor. Update blinks the cursor while it is visible, and
 * Close detaches it and clears the list.
 */
using UnityEngine;

/// <summary>
/// こころのアイテムパネルのリストコントローラ
/// </summary>
public class UICmListMenuController : UISubController
{
	/// <summary>アイテム項目を作るためのリスト</summary>
	public UICustomScrollList uiScrollList;
	
	/// <summary>選択時にアイテム名を表示用のテキスト</summary>
	public SpriteText cmNameLabel;

	/// <summary>選択時にどこで入手かを表示用のテキスト</summary>
	public SpriteText shopNameLabel;

	/// <summary>こころのアイテムのトータル獲得数を表示用のテキスト</summary>
	public SpriteText totalNumLabel;

	/// <summary>リスト表示のカメラ</summary>
	private Camera viewCamera;
	
	/// <summary>フロア表示用</summary>
	private int floor;

	/// <summary>選択表示用マウスカーソル</summary>
	public tk2dSprite cursor;

	/// <summary>選択中のこころアイテムのインデックス</summary>
	private int mSelectIndex;

	/// <summary>項目選択が0.5なので0.5以下に設定するとおかしなることがある</summary>
	public float minAlphaCursor = 0.5f;
	
	/// <summary>フロア番号</summary>
	public int Floor 
	{
		get { return floor; }
	}

	/// <summary>
	/// チュートリアルが必要かどうか
	/// </summary>
	protected override void CheckTutorial()
	{
		if (!TutorialManager.IsFinish("t_Crazymenu"))
			TutorialManager.Instance.StartTutorial("t_Crazymenu");
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init()
	{
		// Returning here or at the camera check leaves isInit unset, so Update never blinks the
		// cursor.
		if(uiScrollList == null)
		{
			return;
		}
		
		// フロアの確認.
		floor = UIController.Instance.CurrentID;
		
		uiScrollList.gameObject.active = true;
		
		viewCamera = UIController.Instance.UIScrollViewCamera;
		
		if(viewCamera == null)
		{
			return;
		}

		if(cursor != null)
			cursor.Hide(true);

		// The viewport covers the full width and the band from 17% to 79% of the screen height.
		viewCamera.orthographicSize = 0.62f;
		viewCamera.rect = new Rect(0.0f, 0.17f, 1.0f, 0.62f);
		mSelectIndex = 0;

		int collect = 0;

		int cnt = 0;

		// 全アイテム数をチェックしてリストに並ぶ文のデータを作る.
		int max = MissionLibrary.NormalMissionCount;
		
		// こころのアイテム.
		for (int i = 0; i < max; i++)
		{
			// Mission IDs are queried 1-based, from 1 to NormalMissionCount.
			MissionData data = MissionLibrary.GetData(1, (i + 1));

			if(data != null && data.Type == 1)
			{
				// An existing row at position cnt is refreshed instead of created again, so
				// reopening reuses rows.
				GameObject obj = uiScrollList.GetObject(cnt);
				if(obj == null)
				{
					// 表示側.
					obj = ObjectPoolManager.CreatePooled(poolPrefab);
					obj.name = "Mission" + data.Id;
					
					UICrazyMenuItem item = obj.GetComponent<UICrazyMenuItem>();
					if(item != null)
					{
						// Setup and UpdateCrazyMenu both return the number of obtained items in
						// that row.
						collect += item.Setup(cnt, data, this, uiScrollList);
					}

					uiScrollList.CustomAddItem(obj);
				}
				else
				{
					UICrazyMenuItem item = obj.GetComponent<UICrazyMenuItem>();
					if(item != null)
					{
						collect += item.UpdateCrazyMenu();
					}
				}
				cnt++;
			}
			
		}

		int itemCount = uiScrollList.ObjectCount;
		// With nothing collected, the labels show "????". The cursor stays hidden because no
		// transform is passed.
		if(collect == 0)
		{
			// 一つもこころのアイテムを持ってない.
			SetupSelectCrazyMenu(0, "????", "????", Color.white, null);
			
		}

		// 収集数.
		if(totalNumLabel != null)
		{
			// Each row has four slots, so 12 rows with 7 items collected shows "7/48".
			max = itemCount * 4;
			totalNumLabel.Text = string.Format(
				"{0:D}/{1:D}", collect, max);
		}
		
		// 選択座標に合わせる.
		uiScrollList.ScrollToItem(mSelectIndex, 0.0f);
		
		// 初期化終了.
		viewCamera.enabled = true;
		isInit = true;
	}

	/// <summary>
	/// こころのアイテムを選択状態にする
	/// </summary>
	/// <param name="index">インデックス</param>
	/// <param name="cmName">こころのアイテム名</param>
	/// <param name="shopName">ショップ名 なければ"????"</param>
	/// <param name="shopColor">ショップのカラー</param>
	/// <param name="trans">カーソルを表示する位置.</param>
	public void SetupSelectCrazyMenu(
		int index, string cmName
		, string shopName, Color shopColor, Transform trans)
	{
		if(cursor != null && trans != null)
		{
			cursor.gameObject.active = true;
			// Parenting the cursor to the icon makes it scroll with the row; the z offset of -0.1
			// separates it from the icon.
			cursor.transform.parent = trans;
			cursor.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
			cursor.Hide(false);
		}

		mSelectIndex = index;
		
		if (cmNameLabel != null)
		{
			cmNameLabel.Text = cmName;
		}

		if (shopNameLabel != null)
		{
			shopNameLabel.color = shopColor;
			shopNameLabel.Text = shopName;
		}
	}

	/// <summary>
	/// 閉じる時の処理
	/// </summary>
	public override void Close()
	{
		if(cursor != null)
		{
			// The cursor is moved back under this controller before the rows are cleared, so it
			// stays out of the row hierarchy.
			cursor.transform.parent = this.transform;
			cursor.Hide(true);
		}

		if(viewCamera != null)
		{
			viewCamera.enabled = false;
		}
		// リストを消去.
		uiScrollList.CustomClearList(true);
		uiScrollList.gameObject.active = false;
		isInit = false;
	}
	
	/// <summary>
	/// UIDressupPanelで押された時の処理
	/// </summary>
	public override void End()
	{
		Close();
	}

	/// <summary>
	/// 描画処理
	/// </summary>
	private void Update()
	{
		if(isInit
		&& cursor != null
		&& cursor.IsHidden() == false)
		{
			// 選択中の項目をチカチカさせる処理.
			Color col = cursor.color;
			// Out-of-range values are reset to 0, not clamped to the nearer bound.
			if (minAlphaCursor < 0.0f || minAlphaCursor > 1.0f)
				minAlphaCursor = 0.0f;
			float range = 1.0f - minAlphaCursor;
			// PingPong runs between 0 and range, so a minimum of 0.5 makes alpha swing from 1 to
			// 0.5 and back every second.
			col.a = 1.0f - Mathf.PingPong(Time.time, range);
			cursor.color = col;
		}
	}
}
