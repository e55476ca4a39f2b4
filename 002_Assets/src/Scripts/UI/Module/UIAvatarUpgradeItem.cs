/*
 * Fills one list row with an avatar's floor, name and up to four industry values, each shown as
 * its current value and its value after the upgrade, then plays a flip-in animation. Awake records
 * the bar's starting position. PreSetting uses that position to size the row and stores
 * upgradeNum, so PreSetting should run before InitSetting. InitSetting packs the present
 * industries into the front slots and hides the rest. If the object is active, it starts
 * OpenProduction, which spins the labels and the first upgradeNum slots about the x axis down to
 * 0. OnDisable sets those rotations back to identity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAvatarUpgradeItem : MonoBehaviour
{
	// ラベル郡
	public SpriteText floorName;
	public SpriteText avatarName;
	public SpriteText[] upgradeLabels = new SpriteText[4];
	public SpriteText[] upgradeLabels2 = new SpriteText[4];
	public SpriteText[] arrows = new SpriteText[4];

	// スプライト郡
	public tk2dSprite[] industryIcons = new tk2dAnimatedSprite[4];

	// リストアイテム
	public UIListItem listItem;

	// 全体のリスト位置合わせ用バー
	public GameObject bar;
	private Vector3 barOriginalPosition;

	public float speed = 0.5f;

	// オープン回数
	private int upgradeNum;
	// オープン済みチェックフラグ
	private bool isOpen;
	// アイコン等の数
	private int itemCount = 0;

	void Awake() {
		barOriginalPosition = bar.transform.localPosition;
	}

	public void PreSetting( int upgradeNum_ ) {
		upgradeNum = upgradeNum_;
		// Each upgrade beyond the first adds 0.133 to the row height. For example, upgradeNum_ 3
		// gives 0.266, so listItem.height becomes 0.566 and the bar drops 0.266 below its Awake
		// position.
		float height = (upgradeNum_-1) * 0.133f;
		listItem.height = 0.3f + height;
		Vector3 pos = barOriginalPosition;
		pos.y -= height;
		bar.transform.localPosition = pos;
	}

	// UIリストアイテム初期設定
	public void InitSetting(PetTowerData towerData, AvatarData avatar, Dictionary<Constants.EIndustryType, int> industries) {
		int floor = 1;
		int dimensionOffset=1;
		// Dimension 0 uses an offset of 1, so InvolvedFloor 15 shows as 6F. Dimension 1 gives an
		// offset of 131, so the same floor shows as 136F.
		if (MoveTowerDimension.Instance.CurrentDimension > 0)
		{
			dimensionOffset = MoveTowerDimension.Instance.CurrentDimension * 129 + 2;
		}
		string floorDesc = string.Empty;
		// A jobless avatar shows the floor it is involved with and that floor's shop name for the
		// current dimension. Any other avatar shows its job name and its work floor.
		if (avatar.IsJobless()) {
			floor = avatar.InvolvedFloor - 10 + dimensionOffset;
			FloorData floorData = FloorManager.GetFloorData(avatar.InvolvedFloor);
			ShopData shopData = ShopLibrary.GetData(floorData.FloorId);
			floorDesc = shopData.GetName(MoveTowerDimension.Instance.CurrentDimension);
		} else {
			Color color = Color.white;
			floorDesc = avatar.AvatarJobName(ref color);
			floor = avatar.WorkFloor - 10 + dimensionOffset;
		}
		floorName.Text = floor.ToString() + "F " + floorDesc;

		avatarName.Text = avatar.AvatarName;

		itemCount = 0;
		// Types 1 to 4 are checked in order, and only those in industries take a slot, packed from
		// slot 0. With types 2 and 4 present, slot 0 shows type 2 and slot 1 shows type 4. The
		// second label adds the dictionary's increase to the current status.
		for ( int i = 1; i <= 4; ++i )
		{
			Constants.EIndustryType type = (Constants.EIndustryType)i;
			if ( industries.ContainsKey( type ) )
			{
			    int industryStatus = avatar.GetIndustryStatus(type);
			    industryIcons[itemCount].spriteId = industryIcons[itemCount].GetSpriteIdByName(ShopData.GetIndustryImageName((int)type));
			    Color32 color = Constants.IndustryColor.GetIndustryColor( type );
			    upgradeLabels[itemCount].color = color;
				upgradeLabels[itemCount].Text = industryStatus.ToString();
			    upgradeLabels2[itemCount].color = color;
			    upgradeLabels2[itemCount].Text = (industryStatus + industries[type]).ToString();

				industryIcons[itemCount].Hide(false);
				upgradeLabels[itemCount].Hide(false);
				upgradeLabels2[itemCount].Hide(false);
				arrows[itemCount].Hide(false);
				itemCount++;
			}
		}

		HideUnuseItems();

		// コルーチン起動
		if (gameObject.active) {
			isOpen = false;
			StartCoroutine(OpenProduction());
		}
	}

	// 使っていないアイテムの非表示処理
	void HideUnuseItems() {
		for(int i = itemCount; i < 4; ++i) {
			industryIcons[i].Hide(true);
			upgradeLabels[i].Hide(true);
			upgradeLabels2[i].Hide(true);
			arrows[i].Hide(true);
		}
	}
	
	void OnDisable() {
		StopCoroutine("OpenProduction");
		// Rotations are set back to identity so the next display does not begin at a leftover
		// angle.
		Quaternion originalRotation = Quaternion.identity;
		for ( int i = 0; i < upgradeNum; ++i ) {
			industryIcons[i].transform.localRotation = originalRotation;
			upgradeLabels[i].transform.localRotation = originalRotation;
			upgradeLabels2[i].transform.localRotation = originalRotation;
			arrows[i].transform.localRotation = originalRotation;
		}
		if ( floorName != null ) {
			floorName.transform.localRotation = originalRotation;
		}
		if ( avatarName != null ) {
			avatarName.transform.localRotation = originalRotation;
		}
	}

	void OnDestroy()
	{
		StopCoroutine("OpenProduction");
	}

	IEnumerator OpenProduction() {

		if (!isOpen) {
			float xVelocity = 0.0f;
			float smoothTime = 0.3f;
			// SmoothDamp eases the angle from 1170 degrees, more than three turns, toward 0 over
			// roughly 0.3 seconds, one step per frame. The loop ends once the angular speed is
			// within ±1 degree per second, and the angle is snapped to 0.
			float xAngle = 1170.0f;

			bool is_loop = true;
			while ( is_loop ) {
				xAngle = Mathf.SmoothDamp(xAngle, 0, ref xVelocity , smoothTime);
				if ( -1 <= xVelocity && xVelocity <= 1 ) {
					is_loop = false;
					xAngle = 0.0f;
				}
				Quaternion quaternion = Quaternion.AngleAxis (xAngle, Vector3.right);
				for ( int i = 0; i < upgradeNum; ++i ) {
					industryIcons[i].transform.localRotation = quaternion;
					upgradeLabels[i].transform.localRotation = quaternion;
					upgradeLabels2[i].transform.localRotation = quaternion;
					arrows[i].transform.localRotation = quaternion;
				}
				floorName.transform.localRotation = quaternion;
				avatarName.transform.localRotation = quaternion;
				yield return null;
			}
			isOpen = true;
		}
		yield return null;
	}
}
