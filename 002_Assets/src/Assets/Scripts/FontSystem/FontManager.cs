/*
 * Loads a font text asset and its material from asset bundles by name, then reports the outcome
 * through flags that other code polls. CreateFontKR copies the public bundle names into private
 * properties and starts the CreateFont coroutine. That coroutine requests both bundles, waits
 * frame by frame until each reports done, fetches both objects, and sets LoadingFlag, ResultFlag
 * and ChangeFlag. ChangeSpriteText applies a loaded font and material pair to every SpriteText in
 * the scene.
 */
using UnityEngine;
using System.Collections;

public class FontManager : MonoBehaviour {
	
	private static FontManager instance = null;
	public static FontManager Instance
	{
		get {
			// Outside play mode the getter returns null instead of searching the scene.
			if( Application.isPlaying == false )
				return null;
			
			if( instance == null )
			{
				// The scene search covers access that happens before this component's Awake has
				// run.
				instance = Object.FindObjectOfType(typeof(FontManager)) as FontManager;
			}
			return instance;
		}
	}
	
	void Awake()
	{
		// Awake takes over the static reference and keeps this GameObject alive across scene
		// loads.
		instance = this;
		DontDestroyOnLoad(gameObject);

		ChangeFlag = false;
	}
	
	// 폰트 에셋번들 이름
	public string fontNameKR;
	public string FontMaterialNameKR;
	
	public bool LoadingFlag{get;set;}
	public bool ResultFlag{get;set;}
	public bool ChangeFlag{get;set;}
	
	private string FontName{get;set;}
	private string FontMaterialName{get;set;}
	
	public TextAsset ChangeFont{get;set;}
	public Material ChangeFontMaterial{get;set;}
	
	public void CreateFontKR()
	{
		FontName = fontNameKR;
		FontMaterialName = FontMaterialNameKR;
		
		// CreateFont reads FontName and FontMaterialName, so both must be assigned before the
		// coroutine starts.
		StartCoroutine("CreateFont");
	}
	
	IEnumerator CreateFont()
	{
		// The flags are reset so that callers see a new load in progress, and ResultFlag stays
		// false unless both assets are found.
		LoadingFlag = true;
		ChangeFlag = false;
		ResultFlag = false;
		
		// 폰트 에셋번들을 로딩한다.
		BriterenPatchManager.Instance.LoadAssetBundleObject(this.gameObject, FontName, false, true);
		BriterenPatchManager.Instance.LoadAssetBundleObject(this.gameObject, FontMaterialName, false, true);
		
		// 폰트 에셋번들이 로딩될때까지 기다린다.
		while(BriterenPatchManager.Instance.IsDoneAssetBundleObject(FontName) == false)
			yield return new WaitForEndOfFrame();
		
		// 폰트 재질 에셋번들이 로딩될때까지 기다린다.
		while(BriterenPatchManager.Instance.IsDoneAssetBundleObject(FontMaterialName) == false)
			yield return new WaitForEndOfFrame();
		
		// 에셋번들 오브젝트로부터 폰트 파일을 가져온다.
		ChangeFont = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, FontName) as TextAsset;
		
		// 에셋번들 오브젝트로부터 폰트 재질 파일을 가져온다.
		ChangeFontMaterial = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, FontMaterialName) as Material;
		
		// 폰트 파일과 폰트 재질 파일이 제대로 가져와졌는지 확인한다.
		if(ChangeFont != null && ChangeFontMaterial != null)
		{
			ChangeFlag = true;
			ResultFlag = true;
		}
		else
			BriterenPatchManager.Instance.ReleaseAssetBundleObject(this.gameObject);
		
		// LoadingFlag is cleared on both paths, so a caller waiting on it can then read
		// ResultFlag.
		LoadingFlag = false;
	}
	
	void ChangeSpriteText(TextAsset textAsset, Material fontMaterial)
	{
		// A null argument leaves every SpriteText unchanged.
		if(textAsset == null || fontMaterial == null)
			return;
		
		// 씬에 존재하는 폰트를 불러온다.
		SpriteText[] spriteTexts = FindObjectsOfType(typeof(SpriteText)) as SpriteText[];
		
		foreach(SpriteText spriteText in spriteTexts)
		{
			// 폰트를 바꿔준다.
			spriteText.SetFont(textAsset, fontMaterial);
		}
	}
	
}
