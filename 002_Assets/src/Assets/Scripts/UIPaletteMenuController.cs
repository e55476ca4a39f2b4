/*
 * Lets the user recolor the current avatar's dress with three RGB sliders, applied to a preview
 * avatar shown in uiAvatar. Init binds the buttons, loads the preview and seeds the sliders from
 * preColor. While isInit is set, Update then pushes the slider values onto the preview every
 * frame. Close and End both pass the preview to srcAvatar.CopyAvatar and delete it, but only Close
 * stores the slider values in preColor and writes the avatar's color to the database.
 */
using UnityEngine;

public class UIPaletteMenuController : UISubController 
{
	/// <summary>
	/// アバター表示用(Base)
	/// </summary>
	public UIAvatar uiAvatar;
	
	public SpriteText avatarName;
	
    public UISlider redSlider;
    public UISlider greenSlider;
    public UISlider blueSlider;
    public UISpriteGroupButton reset;
    public UISpriteGroupButton decide;
	public AudioClip seButton;

	// ユーザがカスタムしている元のアバターを保存
	private AvatarController srcAvatar;
	
	// カスタムカラーを保管し、復元を行います。
	private Color   preColor   = Color.white;

	// 初期化してあるかのフラグ
	private bool isFirst = true;

	// preColorを取得したアバターのID
	private string preAvatarId;

	public override void Init()
	{
		// 値の検査
		if(redSlider == null)
		{
			Debug.LogError("Error!! not found Red Slider.");
		}
		if(greenSlider == null)
		{
			Debug.LogError("Error!! not found Green Slider.");
		}
		if(blueSlider == null)
		{
			Debug.LogError("Error!! not found Blue Slider.");
		}
		
		if(reset != null)
		{
			// The button calls back by method name, so renaming Reset or Decide silently breaks
			// this binding.
			reset.button.scriptWithMethodToInvoke = this;
			reset.button.methodToInvoke = "Reset";
			reset.button.Text = LanguageLibrary.GetText("Reset");
		}
		if(decide != null)
		{
			decide.button.scriptWithMethodToInvoke = this;
			decide.button.methodToInvoke = "Decide";
			decide.button.Text = LanguageLibrary.GetText("Decide");
		}
		
		string avatarId = UIController.Instance.AvatarId;
		AvatarData AvatarData = AvatarManager.GetAvatarData(avatarId);
		if(AvatarData != null && avatarName != null)
		{
			avatarName.Text = AvatarData.AvatarName;
		}
		
		// 元のアバタを保存
		srcAvatar = AvatarManager.GetAvatarController(avatarId);
		if(uiAvatar != null)
		{
			uiAvatar.Setting(avatarId, "wait", false);
		}
		
		// preColor is reloaded from the saved avatar only on the first open or when a different
		// avatar is selected; reopening for the same avatar restores the slider values left at the
		// last Close.
		if(isFirst || preAvatarId != avatarId)
		{
			preColor = srcAvatar.DressColor;
			preAvatarId = avatarId;
			isFirst = false;
		}

	    redSlider.Value   = preColor.r;
	    greenSlider.Value = preColor.g;
	    blueSlider.Value  = preColor.b;
		
		uiAvatar.avatar.SetDressColor(preColor);

		isInit = true;
	}
	
	public override void Close()
	{
		srcAvatar.CopyAvatar(uiAvatar.avatar);
		uiAvatar.DeleteObject();
		
		// 設定内容を保存しておく
		preColor.r = redSlider.Value;
	    preColor.g = greenSlider.Value;
	    preColor.b = blueSlider.Value;
		
		isInit = false;
		
		CrazyTowerDatabaseHelper.Instance.UpdateAvatarColor(srcAvatar);
	}
	
	public override void End()
	{
		srcAvatar.CopyAvatar(uiAvatar.avatar);
		uiAvatar.DeleteObject();
		isInit = false;
	}
	
	private void Update()
	{
		if(isInit)
		{
			// A missing slider leaves its channel at 1.0, so with no sliders at all the dress is
			// drawn white.
			float b = 1.0f;
			float r = b;
			float g = b;
			
			if(redSlider != null) 	r = redSlider.Value;
			if(greenSlider != null)	g = greenSlider.Value;
			if(blueSlider != null)	b = blueSlider.Value;
			
			uiAvatar.avatar.SetDressColor(r, g, b, 1.0f);
		}
	}
	
	public override void Reset()
	{
		// Returns the sliders to the saved avatar's current dress color, not to preColor.
		Color color = srcAvatar.DressColor;	
		redSlider.Value   = color.r;
	    greenSlider.Value = color.g;
	    blueSlider.Value  = color.b;
		uiAvatar.avatar.SetDressColor(color.r, color.g, color.b, 1.0f);

		BriterenSoundManager.playSe(seButton, 1.0f, 1.0f, false, 1);
	}
	
	private void Decide()
	{
		CloseMenu();
	}
}
