using UnityEngine;

/// <summary>
/// スキルアイコン
/// </summary>
public class UISkillIcon : MonoBehaviour {

	/// <summary>
	/// スプライト配列
	/// </summary>
	public tk2dSprite[] sprites;

	/// <summary>
	/// テキスト配列
	/// </summary>
	public SpriteText[] texts;

	/// <summary>
	/// 名前
	/// </summary>
	private string _name = string.Empty;

	/// <summary>
	/// 名前プロパティ
	/// </summary>
	public string Name {
		get {
			return this._name;
		}
	}

	/// <summary>
	/// 初期設定
	/// </summary>
	/// <param name="name_">名前</param>
	public void InitSetting(string name_) {
		this._name = name_;
	}

	/// <summary>
	/// 表示/非表示
	/// </summary>
	/// <param name="isHidden">true:非表示</param>
	public void Hide(bool isHidden) {

		// スプライト
		if (sprites != null) {
			foreach (tk2dSprite sprite in sprites) {
				if (sprite == null) {
					continue;
				}
				sprite.Hide(isHidden);
			}
		}

		// テキスト
		if (texts != null) {
			foreach (SpriteText text in texts) {
				if (text == null) {
					continue;
				}
				text.Hide(isHidden);
			}
		}
	}
}
