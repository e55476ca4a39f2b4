using UnityEngine;

/// <summary>
/// アバターアイテムパーツ制御クラス
/// </summary>
public class AvatarItemPartsControll : AvatarPartsController
{
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake() {
		// スプライトアニメパーツのオブジェクトを取得
		InitSpritePartsSetting();
	}

	/// <summary>
	/// 有効時処理
	/// </summary>
	private void OnEnable()
	{
		this.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// 無効時処理
	/// </summary>
	private void OnDisable()
	{
		this.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// ステータス設定に使用
	/// </summary>
	/// <param name="apd"></param>
	public void SetupAvatar(AvatarPartsData apd) {
		AvatarBodyData abd = AvatarLibrary.GetAvatarData(apd.Id);
		if (abd == null) {
			return;
		}
		BodyPartsItem(abd);
  }
}
