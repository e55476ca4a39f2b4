/*
 * Drives the title screen: it picks the logo, shows a purchase alert for a while when the language
 * is Japanese, scales the background to the device, sets the UI language and preloads the avatar
 * bundle. The progress bar merges data-table loading and scene loading into one value. LateUpdate
 * starts the scene transition once the library manager reports completion and the avatar is
 * loaded. When the Korean check is enabled, a Korean system language opens a font-download popup,
 * and its buttons call back into this class to choose the language.
 */
using UnityEngine;
using System.Collections;
using System.IO;

//! コンテンツシーン前のディスプレイシーン.
public class Title : MonoBehaviour {

    public bool isDebug = false;    // デバッグ用にバトルチュートリアル無しでバトルに飛ぶ場合はtrue

    //! 背景画像.アスペクト比が2:3より横長になる端末では画像サイズ調整を行う.
    public tk2dSprite backSprite;

    //! ロゴ画像.
    public tk2dSprite logoSprite;

    //! updateの修正対応、isStartLoadはコンテンツシーンへ移動する際にtrueにする.
    bool isStartLoad;

    //! コンテンツシーンへ移動する処理.
    AsyncOperation async;
	
	//! 購入総額を指定金額を超えたら警告表示
	public SpriteText purchaseAlert;
	public SpriteText purchaseAlertTitle;
	public UIButton purchaseAlertBG;
	public UIButton purchaseAlertBG_br;

    public float waitTime = 3.0f;

    //! 言語判定後の処理.
    public enum LANGUAGE_CONFIRM_PHASE {
        LCP_NONE = 0,
        LCP_FONT_DOWNLOAD,
        LCP_RETRY_DOWNLOAD,
    };

    /// <summary>
    /// While false, a Korean system language is set to English without opening the font popup.
    /// </summary>
    bool languageKoreanCheck = false;                               //! 韓国語言語処理を行うかどうか.(false : 言語処理に進まない)
    public GameObject languageKoreanConfirmPrefab;                  //! 言語説明文ウィンドウのPrefab.
    UIPopUpLanguageConfirm languageConfirmObject;                   //! 言語説明文ウィンドウGameObject.

    //! 読み込み進捗ゲージ.
    public UIGauge bar;

    //! アバターのファイル読み込みが完了したかどうか
    private bool IsAvatarLoadComplete { get; set; }

    //! 起動.
    void Awake() {
        IsAvatarLoadComplete = false;

        // 購入アラートの押下
        purchaseAlertBG.scriptWithMethodToInvoke = this;
        // Both alert buttons call HideAlert by name, so tapping either of them dismisses the alert
        // before waitTime runs out.
        purchaseAlertBG.methodToInvoke = "HideAlert";

        purchaseAlertBG_br.scriptWithMethodToInvoke = this;
        purchaseAlertBG_br.methodToInvoke = "HideAlert";

    }

    //! 基準アスペクト比(2:3)に対する端末の比率から適切なOrthographicSizeを求める.
    float CalcOrthographicSize() {
        // Example: a 768x1024 screen gives an aspect of 1.333 and a rate of 1.125, while a
        // 1080x1920 screen gives 1.778 and a rate of 0.84.
        float aspect = (float)Screen.height / (float)Screen.width;
        float rate = 1.5f / (float)aspect;
        return rate;
    }

    //! 初期化.
    void Start() {
	    if (logoSprite != null) {
            if (LibraryManager.IsJapaneseLanguage()) {
                // 表示
                logoSprite.spriteId = logoSprite.GetSpriteIdByName("logo_jp");

                StartCoroutine( ShowAlertForAWhile() );
            } else {
                // 表示
                logoSprite.spriteId = logoSprite.GetSpriteIdByName("logo_en");

                purchaseAlert.Hide (true);
                purchaseAlertTitle.Hide (true);
                purchaseAlertBG.Hide (true);
                purchaseAlertBG_br.Hide (true);

            }
        }

        // 背景はデバイス基準にスケーリング.
        if (backSprite != null) {
            Vector3 scale = Vector3.one;
            float rate = CalcOrthographicSize();
            // The clamp keeps screens narrower than 2:3 (a rate such as 0.84) at scale 1, so only
            // wider screens enlarge the background.
            if (rate < 1.0f) {
                rate = 1.0f;
            }
            scale *= rate;
            backSprite.scale = scale;
        }

        if (bar != null) {
            // Starting value that Update leaves on the bar until the computed progress passes
            // 0.05.
            bar.Value = 0.05f;
        }

        // 言語判定.
        LanguageJudgment();

        // Runs alongside language setup, and LateUpdate waits on the flag that this coroutine
        // sets.
        StartCoroutine("PreLoadAvatar");

    }

    IEnumerator ShowAlertForAWhile() {
                purchaseAlert.Hide (false);
                purchaseAlertTitle.Hide (false);
                purchaseAlertBG.Hide (false);
                purchaseAlertBG_br.Hide (false);

                // The alert stays visible for waitTime seconds, which defaults to 3.
                yield return new WaitForSeconds( waitTime );

                purchaseAlert.Hide (true);
                purchaseAlertTitle.Hide (true);
                purchaseAlertBG.Hide (true);
                purchaseAlertBG_br.Hide (true);
               
            yield return null;
    }

    //! 現在の進捗を返す.
    float Progress {
        get {
            BriterenDataTableManager instance = BriterenDataTableManager.Instance;
            if (instance == null) {
                return 0.0f;
            }
            float p0 = instance.LoadProgress;
            // Data-table loading fills the first half of the bar, so a LoadProgress of 0.6 shows
            // as 0.3.
            if (Float.Lt(p0, 1.0f)) {
                return p0 / 2.0f;
            }
            // The tables are done, but NextScene has not yet created a scene load, or it took the
            // save-file path, which never creates one.
            if (async == null) {
                return 0.5f;
            }
            // Scene loading fills the second half, so an async.progress of 0.4 shows as 0.7.
            return 0.5f + async.progress / 2.0f;
        }
    }

    void Update() {
        if (bar != null) {
            float v = Progress;
            // Values at or below the 0.05 set in Start are skipped, so the bar does not drop back
            // before loading begins.
            if (v > 0.05f) {
                bar.SetValueImmediately(v);
            }
        }
    }

    //! 描画処理が終了してからアサイン.
    void LateUpdate() {
        // isStartLoad is set right after the start, so NextScene runs only once even though
        // LateUpdate runs every frame.
        if ( !isStartLoad && LibraryManager.Instance != null && LibraryManager.Instance.IsComplete && IsAvatarLoadComplete ) {
            StartCoroutine("NextScene");
            isStartLoad = true;
        }
    }

    //! コンテンツシーンへ移動する.
    IEnumerator NextScene() {
        // debug用.
        if (isDebug) {
            // Build index 2 is loaded when debugging or when the battle tutorial is finished, and
            // index 1 is loaded otherwise.
            async = Application.LoadLevelAsync(2);
        }
        else {
            //バトルチュートリアルスキップフラグ
            if( TutorialManager.IsFinishBattleTutorial() == true ) {
                async = Application.LoadLevelAsync(2);
            }
            else {
                // ローカル(ドキュメントフォルダ)でのデータへの上書き
                if (File.Exists(SaveFileManager.exportZipFileName0WithPath)) {
                    // When the exported save file exists, it is handed to SaveFileManager and no
                    // scene load starts here, so async stays null and Progress holds at 0.5.
                    SaveFileManager.Instance.RetryGameInstance(0, true);
                    yield break;
                }
                else {
                    async = Application.LoadLevelAsync(1);
                }
            }

        }
        while (!async.isDone) {
            yield return async;
        }
        yield return null;
    }

    IEnumerator PreLoadAvatar() {
        string path = "P_Avatar";
        // Requests the P_Avatar bundle and then polls at the end of each frame until the patch
        // manager reports it done.
        BriterenPatchManager.Instance.LoadAssetBundleObject(null, path, false, true);
        while ( !BriterenPatchManager.Instance.IsDoneAssetBundleObject( path ) ) {
            yield return new WaitForEndOfFrame();
        }
        BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundleObject( path );
        if( resultCode == BriterenPatchManager.ResultCode.Success ) {
            IsAvatarLoadComplete = true;
        }
        else {
            // Any result other than Success starts the whole load again in a new coroutine, with
            // no retry count.
            StartCoroutine("PreLoadAvatar");
        }
    }

    //! システム設定の言語判定.
    void LanguageJudgment() {
        if (Application.systemLanguage == SystemLanguage.Japanese) {
            // 日本語.
            LibraryManager.Instance.InitLanguageType(LibraryManager.LANGUAGE_TYPE.LT_JP);
        }
        else if (Application.systemLanguage == SystemLanguage.Korean) {
            // 韓国語.
            if (languageKoreanCheck == false) {
                LibraryManager.Instance.InitLanguageType(LibraryManager.LANGUAGE_TYPE.LT_EN);
            }
            else {
                // English is used if the popup cannot be created; otherwise the language is set
                // later by the popup buttons or by CreateFontKR.
                if(LanguageKoreanPreparation() == false) {
                    LibraryManager.Instance.InitLanguageType(LibraryManager.LANGUAGE_TYPE.LT_EN);
                }
            }
        }
        else {
            // それ以外になったら言語を英語に設定.
            LibraryManager.Instance.InitLanguageType(LibraryManager.LANGUAGE_TYPE.LT_EN);
        }
    }

    //! 韓国語判定でfontファイルがない時の処理.
    bool LanguageKoreanPreparation() {
        // Returns false, which leaves English to the caller, when the prefab does not instantiate
        // as a GameObject or has no UIPopUpLanguageConfirm.
        GameObject languageKonreanConfirmObj = Instantiate(languageKoreanConfirmPrefab) as GameObject;
        if (languageKonreanConfirmObj == null) {
            return false;
        }
        languageConfirmObject = languageKonreanConfirmObj.GetComponent<UIPopUpLanguageConfirm>();
        if (languageConfirmObject == null) {
            return false;
        }

        // Parented under this object at z 0.5, with identity rotation and unit scale, so it sits
        // in this screen's local space.
        languageKonreanConfirmObj.transform.parent = transform;
        languageKonreanConfirmObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.5f);
        languageKonreanConfirmObj.transform.localRotation = Quaternion.identity;
        languageKonreanConfirmObj.transform.localScale = Vector3.one;

        // Passes this component together with the message key and the phase as an int.
        languageConfirmObject.Setup(this, "LanguageConfirmKorean", (int)LANGUAGE_CONFIRM_PHASE.LCP_FONT_DOWNLOAD);
        return true;
    }

    //! コールバック処理用の起動メソッド.
    void TapPopUpNextButton() {
        (languageConfirmObject as UIPopUpLanguageConfirm).gameObject.SetActiveRecursively(false);
        // Hides the popup and then downloads the Korean font.
        StartCoroutine("CreateFontKR");
    }
    void TapPopUpBackButton() {
        (languageConfirmObject as UIPopUpLanguageConfirm).gameObject.SetActiveRecursively(false);
        // Back hides the popup and keeps English.
        LibraryManager.Instance.InitLanguageType(LibraryManager.LANGUAGE_TYPE.LT_EN);
    }

    //! fontファイルダウンロード開始.
    IEnumerator CreateFontKR() {
        // Without a font manager there is no way to get the Korean font, so English is used.
        if (FontManager.Instance == null) {
            LibraryManager.Instance.InitLanguageType(LibraryManager.LANGUAGE_TYPE.LT_EN);
            yield break;
        }

        if (!UILoadingIndicator.Instance.IsPlaying()) {
            UILoadingIndicator.Instance.Play();
            UILoadingIndicator.Instance.SetPosition(new Vector3(0.0f, 0.0f, 1.5f));
        }

        FontManager.Instance.CreateFontKR();

        // Checks once a second whether FontManager still reports that it is loading.
        while (FontManager.Instance.LoadingFlag) {
            yield return new WaitForSeconds(1.0f);
        }

        if (FontManager.Instance.ResultFlag) {
            LibraryManager.Instance.InitLanguageType(LibraryManager.LANGUAGE_TYPE.LT_KR);
        }
        else {
            // On failure no language is set, and the popup is shown again with the retry message,
            // so the user chooses Next or Back again.
            languageConfirmObject.Setup(this, "LanguageConfirmRetryKorean", (int)LANGUAGE_CONFIRM_PHASE.LCP_FONT_DOWNLOAD);
            (languageConfirmObject as UIPopUpLanguageConfirm).gameObject.SetActiveRecursively(true);
        }

        // The loading indicator is stopped whether the download succeeded or failed.
        if (UILoadingIndicator.Instance.IsPlaying()) {
            UILoadingIndicator.Instance.Stop();
        }
    }

	//　アラートをタップで消去
	public void HideAlert(){
		// Hides all four alert parts at once instead of waiting for waitTime.
		StopCoroutine(
			"ShowAlertForAWhile");
				purchaseAlert.Hide (true);
				purchaseAlertTitle.Hide (true);
				purchaseAlertBG.Hide (true);
				purchaseAlertBG_br.Hide (true);
	}

}
