/*
 * Shows the avatars upgraded in a raid as a scrolling list and lets the player finish the screen.
 * Init sets up the scroll camera, the mushroom sprites and the labels, then starts
 * AddItemProduction, which adds one list entry per upgraded avatar with a sound and a half-second
 * pause. The shared isSkip and isDisplay flags link that coroutine to TapButton: a tap during
 * playback removes the pauses, and a tap after playback ends the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAvatarUpgradeListController : UISubController
{
	public UICustomScrollList uiScrollList;
	public SpriteText title;
	public SpriteText label;

	// 「次へ」的な
	public UISpriteGroupButton next;

	// キノコ
	public tk2dSprite[] mushrooms;

	// 追加音
	public AudioClip addSe;

	private Camera viewCamera;

	// アイテムの表示が終了したか
	private bool isDisplay;
	// 飛ばすか
	private bool isSkip;

	public override void Init()
	{
		if( uiScrollList == null ) { return; }

		// ボタン有効化
		if(next != null) {
			next.button.scriptWithMethodToInvoke = this;
			next.button.methodToInvoke = "TapButton";
			next.Hide(false);
		}

		// カメラ取得切替
		viewCamera = UIController.Instance.UIScrollViewCamera;
		if ( viewCamera != null ) {
			// Narrows the scroll camera to a band that starts 17% up the screen and is 62% tall,
			// so the list renders only inside that area.
			viewCamera.orthographicSize = 0.62f;
			viewCamera.rect = new Rect( 0, 0.17f, 1.0f, 0.62f );
			uiScrollList.renderCamera = viewCamera;
		}

		// データを取得
		RaidResultSeed seed = RaidManager.totalResultSeed;

		// アイテムの再生だけする
		bool isPlayItem = ( seed.upgradedAvatars != null && 0 < seed.upgradedAvatars.Count );

		// アイテムが出きったかのフラグOFF
		isDisplay = false;

		// スキップはしない
		isSkip = false;

		// キノコの名前適用
		Constants.ERaidTowerGrade grade = RaidManager.Instance.GetGrade();
		// Assumes mushrooms holds at least four sprites; each index is cast to an ability type to
		// pick its sprite name for the current tower grade.
		for ( int i = 0; i < 4; ++i )
		{
			mushrooms[i].spriteId = mushrooms[i].GetSpriteIdByName( RaidManager.GetKinokoName(( Constants.EAbilityType )i, grade) );
		}

		// リストにないよメッセージの適用
		title.Text = LanguageLibrary.GetText( "AvatarLevelUp" );
		// With upgrades to play, the button starts as SKIP; otherwise the label shows the
		// not-found message instead.
		if (isPlayItem) {
			next.button.Text = "SKIP";
			if ( label != null ) {
				label.Text = LanguageLibrary.GetText( "AvatarLevelUpLabel" );
				label.Hide(false);
			}
		} else {
			if ( label != null )
			{
				string s = LanguageLibrary.GetText( "AvatarLevelUpNotFound" );
				label.Text = s;
				label.Hide(false);
			}
		}

		// ※重複棲み分けの為、カメラ有効化のタイミングを変更
		if ( viewCamera != null ) { viewCamera.enabled = true; }

		StartCoroutine( AddItemProduction() );

		isInit = true;
	}

	public override void Close()
	{
		StopCoroutine("AddItemProduction");

		if ( viewCamera != null ) { viewCamera.enabled = false; }

		if ( uiScrollList != null ) {
			uiScrollList.CustomClearList(true);
		}

		RaidManager.Instance.OnAvatarUpgradeEnd();
	}

	public override void End() {
		Close();
	}

	// ボタンを押したときの処理
	void TapButton() {
		// The same button is used twice: the first tap only sets isSkip, and once every entry is
		// shown the next tap closes the menu.
		if( isDisplay )
		{
			UIController.Instance.EndMenu( -1, true );
		}
		// まだアイテムが全部出きっていない場合
		else{
			// 演出飛ばすをオンに
			isSkip = true;
		}
	}

	// ============================================================
	// リストアイテム制御コルーチン
	// ============================================================
	IEnumerator AddItemProduction()
	{
        int cnt = 0;
		PetTowerData towerData = RaidManager.Instance.TowerData;
		Dictionary<AvatarData, Dictionary<Constants.EIndustryType, int>> upgradedAvatars = RaidManager.totalResultSeed.upgradedAvatars;
		if ( upgradedAvatars != null )
        foreach (KeyValuePair<AvatarData, Dictionary<Constants.EIndustryType, int>> pair in upgradedAvatars)
        {
           	// Reuses any list object already at this index and takes a pooled one only when there
           	// is none; only new objects get inserted, at position 0.
           	GameObject component = uiScrollList.GetObject(cnt);
			bool newObj = false;
			if ( component == null) {
				component = ObjectPoolManager.CreatePooled( poolPrefab );
				newObj = true;
			}
            if (component != null)
            {
				UIAvatarUpgradeItem uiItem = component.GetComponent<UIAvatarUpgradeItem>();
				if ( uiItem != null ) {
					uiItem.PreSetting( pair.Value.Count );
				}

		        if(newObj) {
		            uiScrollList.CustomInsertItem(component, 0);
		        }

	            if ( uiItem != null ) {
					uiItem.InitSetting(towerData, pair.Key, pair.Value);
	            }

                cnt++;
            }

			// When skipping, the rest of the entries are added in the same frame with no sound.
			if ( isSkip == false ) {
				BriterenSoundManager.playSe(addSe);
		        yield return new WaitForSeconds(0.5f);
			}
        }

		// ※取得アイテムが全部出た
		isDisplay = true;
		// Marks the end of playback, so the next tap closes the menu.
		next.button.Text = "OK";
	}
}
