/*
 * Manages the underground object's button. Awake takes the sprite and the group button from the
 * same GameObject when they aren't assigned and wires the tap to BaitButton. Start sizes the
 * button to the mesh and disables it. Update then, each frame, disables it while a menu is open,
 * enables it once the business tutorial is finished, and unhides it in normal mode.
 */
using UnityEngine;

using UI;

/// 地下
public class UnderGroundController : MonoBehaviour
{
	public tk2dSprite sprite;						// 地下のスプライト
	public CopWarningLevel warnLevel;				// 警戒レベルを直接叩く
	
    private UISpriteGroupButton group;    			// 残りがある場合のボタン
	
	
	/////////////////////////////////////////////////////////////
	// MonoBehaviour methods
	/////////////////////////////////////////////////////////////
	private void Awake()
	{
		if( sprite == null )
		{
			sprite = GetComponent<tk2dSprite>();
		}
		
		if( group == null )
		{
			group = GetComponent<UISpriteGroupButton>();
			group.button.scriptWithMethodToInvoke = this;
			group.button.methodToInvoke = "BaitButton";
		}
	}
	
	private void Start()
	{
		// サイズを自動取得
		float tWidth = 0.1333f;
		float tHeight = 0.1625f;
		if( sprite != null )
		{
			sprite.GetMeshSize( ref tWidth, ref tHeight );
		}
		
		// ボタンのサイズを自動取得
		if( group != null )
		{
			group.button.Setup( tWidth, tHeight );
			group.button.controlIsEnabled = false;
		}
	}
	
	private void Update()
	{
		if( group != null )
		{
			// An open menu takes precedence, so the button stays disabled then even after the
			// tutorial.
			if( UIController.IsOpenMenu == true )
			{
				group.button.controlIsEnabled = false;
			}
			// ビジネスチュートリアルが終わったらおしていい
			else if( TutorialManager.IsFinishBusinessTutorial() == true ) {
				group.button.controlIsEnabled = true;
			}
			
			if(ApplicationDataManager.AppData.IsNormalMode() == true) {
				if(group.IsHidden() == true) {
					group.Hide(false);
				}
			}
		}
	}
	
	private void BaitButton()
	{
	}
	
	public void Hide( bool isHidden )
	{
		if( group != null )
		{
			group.Hide( isHidden );
		}
	}
	
}
