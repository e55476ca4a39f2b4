/*
 * Sub menu that starts the t_Crane tutorial if it is unfinished and, on Init, calls InitSetting on
 * each non-null entry of menus.
 */
using UnityEngine;

public class UIBattleUpgradeMenuController : UISubController
{
	public UIUpgradeMenu[] menus;

	protected override void CheckTutorial()
    {
        if (!TutorialManager.IsFinish("t_Crane"))
        {
            TutorialManager.Instance.StartTutorial("t_Crane");
        }
    }

	public override void Init()
    {
		foreach(UIUpgradeMenu m in menus){
			if(m != null){
				m.InitSetting();
			}
		}
	}
}
