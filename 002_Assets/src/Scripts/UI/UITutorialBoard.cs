using UnityEngine;

/// <summary>
/// チュートリアル案内盤表示用コントローラー
/// </summary>
public class UITutorialBoard : MonoBehaviour
{
	/// <summary>
	/// 案内盤の背景ボタン
	/// </summary>
	public UIButton back;

	/// <summary>
	/// 案内盤の線ボタン
	/// </summary>
	public UIButton[] lines;

	/// <summary>
	/// 案内盤のスプライト
	/// </summary>
	public tk2dSprite[] sprites;

	/// <summary>
	/// 案内盤のテキスト
	/// </summary>
	public SpriteText label;

	/// <summary>
	/// 非表示を切り替え
	/// </summary>
	/// <param name="isHidden">true:非表示</param>
	public void Hide(bool isHidden)
	{		
		if(back != null)
		{
			back.Hide(isHidden);
		}
		
		if(label != null)
		{
			label.Hide(isHidden);
		}
		
		foreach(UIButton line in lines)
		{
			if(line != null)
			{
				line.Hide(isHidden);
			}
		}
		
		foreach(tk2dSprite sprite in sprites)
		{
			if(sprite != null)
			{
				sprite.Hide(isHidden);
			}
		}
	}

	/// <summary>
	/// 設定
	/// </summary>
	public void Setting(string message)
	{
		// 何も入力がなければ非表示を強制
		if(!string.IsNullOrEmpty(message))
		{
			if(label != null)
			{
				label.Text = message;
			}
			Hide(false);
		}
		else
		{
			Hide(true);
		}
	}
}
