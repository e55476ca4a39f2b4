/*
 * Abstract base for on-screen menu panels. Awake caches the UIPanel and clears isInit, and Start
 * looks up the shared popup menu unless a subclass already set one. The lifecycle hooks Init,
 * Close, End and Reset are empty for subclasses to fill, while Enable and Disable toggle isInit.
 * CloseMenu and EndMenu forward to UIController, and the default popup callbacks forward to
 * popup.Call.
 */
using UnityEngine;

/// <summary>
/// サブコントローラー.
/// 画面に表示されているメニューを担当するコントローラー.
/// </summary>
public abstract class UISubController : MonoBehaviour
{
    public bool isDebug = false;

    public GameObject poolPrefab;

    /// <summary>
    /// ラベル
    /// </summary>
    public SpriteText[] labels;

    // default popup
    protected UIPopUpMenu popup = null;

    // 初期化した
    protected bool isInit = false;

    /// <summary>
    /// Taken from the same GameObject in Awake unless already assigned.
    /// </summary>
    protected UIPanel panel = null;

    /// <summary>
    /// Object that subclasses set as the anchor for tutorial markers.
    /// </summary>
    protected GameObject markObject = null;

    public System.Action whenEnd; 
    
    //=========================================

    protected virtual void Awake()
    {
        if (panel == null)
        {
            panel = GetComponent<UIPanel>();
        }

        // 初期化していない
        isInit = false;
    }

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected virtual void Start ()
    {
        // GameObject.Find with a leading slash searches from the scene root. If nothing matches,
        // popup stays null.
        if (popup == null)
        {
            GameObject modeMenu = GameObject.Find("/UIController/PopUpMenu");
            if(modeMenu != null)
            {
                popup = modeMenu.GetComponent<UIPopUpMenu>();
            }
        }
	}

    /// <summary>
    /// チュートリアルのチェック
    /// </summary>
    protected virtual void CheckTutorial()
    {

    }

    /// <summary>
    /// Enableの後に呼ばれるように設定
    /// </summary>
    public void SetupLabels()
    {
        // Each label's text is looked up using the label GameObject's own name as the language
        // key.
        if (labels != null)
        {
            foreach (SpriteText label in labels)
            {
                if (label != null)
                {
                    label.Text = LanguageLibrary.GetText(label.name);
                }
            }
        }
    }

    // 文字を消す
    private void DeleteLabels()
    {
        if(labels != null)
        {
            foreach(SpriteText label in labels)
            {
                if(label != null)
                {
                    // The text is cleared before Delete is called on each label.
                    label.Text = string.Empty;
                    label.Delete();
                }
            }
        }
    }

    /// <summary>
    /// パネルのInit.
    /// </summary>
    public virtual void Init()
    {

    }

    /// <summary>
    /// パネルのクローズ.
    /// </summary>
    public virtual void Close()
    {

    }

    /// <summary>
    /// 強制終了
    /// </summary>
    public virtual void End()
    {

    }

    /// <summary>
    /// メニューのイネーブル.
    /// </summary>
    public virtual void Enable()
    {
        // isInit is true only after Enable, and false after Awake or Disable.
        isInit = true;
    }

    /// <summary>
    /// メニューのディセーブル.
    /// </summary>
    public virtual void Disable()
    {
        isInit = false;
    }

    /// <summary>
    /// リセット
    /// </summary>
    public virtual void Reset()
    {

    }

    /// <summary>
    /// メニューを閉じる.
    /// UIControllerのCloseMenuメソッド呼び出し.
    /// </summary>
    protected void CloseMenu()
    {
        UIController.Instance.CloseMenu();
    }

    /// <summary>
    /// メニューを終了する.
    /// UIControllerのEndMenuメソッド呼び出し.
    /// </summary>
    /// <param name="id">End id.(-1)</param>
    protected void EndMenu(int id = -1)
    {
        // With the default id, -1 is passed to UIController.EndMenu.
        UIController.Instance.EndMenu(id);
    }

    /// <summary>
    /// ポップアップの次へボタンタップ
    /// </summary>
    virtual protected void TapPopUpNextButton() {
        // These defaults forward every popup button to popup.Call; subclasses that manage their
        // own popup override them.
        popup.Call ();
    }

    /// <summary>
    /// ポップアップの戻るボタンタップ
    /// </summary>
    virtual protected void TapPopUpBackButton() { 
        popup.Call ();
    }

    /// <summary>
    /// ポップアップの閉じるボタンタップ
    /// </summary>
    virtual protected void TapPopUpCloseButton() { 
        popup.Call ();
    }

    /// <summary>
    /// Default no-op handler for numbered button taps.
    /// </summary>
    virtual public void TapButton(int id) { 
    
    }
}
