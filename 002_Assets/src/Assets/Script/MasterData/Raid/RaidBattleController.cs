/*
 * Single shared component that runs the raid's timed presentations as coroutines and handles the
 * continue-or-lose popup. Each Start* method launches a coroutine that moves or animates the
 * monster, fills the enemy HP gauge or spawns meteors, then calls the optional callback when done.
 * The popup handlers share the popup field and use its No value to tell the continue dialog from
 * the insufficient-jewel dialog. From there they either pay to continue, open the jewel shop and
 * come back, or lose. Initialize must run before StartHitPointGaugeProduction, which reads the
 * cached monsterWork.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidBattleController : MonoBehaviour
{
    public delegate void Callback();

    /// <summary>
    /// Popup numbers stored in the popup's No value; the tap handlers branch on them.
    /// </summary>
    private enum MenuType
    {
        Continue = 0,
        JewelBuy = 1,
    }

    /// <summary>
    /// Set by the first instance to wake. Instance creates a GameObject carrying this component
    /// when none exists.
    /// </summary>
    public static RaidBattleController self = null;

    private MonsterWork monsterWork;

    private UIPopUpMenu popup;

    /// <summary>
    /// True while MeteoProduction is spawning meteors.
    /// </summary>
    private bool isMeteoProduction;
    public bool IsMeteoProduction { get { return isMeteoProduction; } }

    void Awake()
    {
        // Later instances leave the existing reference in place.
        if (self == null)
        {
            self = this;
        }
    }


    public void Initialize()
    {
        // Caches the shared monster data that StartHitPointGaugeProduction reads.
        monsterWork = RaidManager.monsterWork;

        isMeteoProduction = false;
    }

    public Vector3 GetMonsterPosition()
    {
        RaidFloorController floorController = RaidManager.Instance.GetCurrentFloorController();
        // Falls back to the origin when no floor controller is active.
        if (floorController != null)
        {
            return floorController.GetMonsterPosition();
        }

        return Vector3.zero;
    }

    public float GetFrontLineX()
    {
        RaidFloorController floorController = RaidManager.Instance.GetCurrentFloorController();
        // Returns 0 when no floor controller is active.
        if (floorController != null)
        {
            return floorController.GetFrontLine().x;
        }

        return 0f;
    }

    /// <summary>
    /// モンスターの入場（演出）を開始
    /// </summary>
    /// <param name="whenEnd">完了したらコールバックを呼ぶ</param>
    public void StartRaidMonsterAppearing(Callback whenEnd)
    {
        StartCoroutine(RaidMonsterAppearingProduction(whenEnd));
    }

    public void StartHitPointGaugeProduction(Callback whenEnd)
    {
        // The gauge fills toward the monster's current life, truncated to int.
        StartCoroutine(HitPointGaugeProduction((int)monsterWork.life, whenEnd));
    }

    /// <summary>
    /// モンスターを退場（敗北）させるコルーチン
    /// </summary>
    /// <param name="whenEnd">完了したらコールバックを呼ぶ</param>
    public void StartRaidMonsterRetreating(Callback whenEnd)
    {
        StartCoroutine(RaidMonsterRetreatingProduction(whenEnd));
    }

    /// <summary>
    /// モンスターが徐々に入場してくるコルーチン
    /// </summary>
    /// <param name="whenEnd">完了したらコールバックを呼ぶ</param>
    private IEnumerator RaidMonsterAppearingProduction(Callback whenEnd)
    {
        MonsterController monsterCtrl = RaidManager.Instance.Monster;

        if (monsterCtrl == null)
        {
            // Without a monster the coroutine ends at once and whenEnd is never called.
            yield break;
        }

        monsterCtrl.RaidMode(true);

        Vector3 monster_pos = GetMonsterPosition();
        float target_x = monster_pos.x;
        float moveSpeed = 0.5f;
        Transform trans = monsterCtrl.gameObject.transform;

        // Starts 0.2 units right of its spot and walks left at 0.5 units per second, so the entry
        // takes about 0.4 s.
        trans.position = new Vector3(monster_pos.x + 0.2f, monster_pos.y, monster_pos.z);

        // MoveTowards lands exactly on target_x, so the exact comparison ends the loop.
        while (trans.position.x != target_x)
        {
            Vector3 pos = trans.position;
            pos.x = Mathf.MoveTowards(pos.x, target_x, moveSpeed * Time.deltaTime);
            trans.position = pos;

            yield return null;
        }

        if (whenEnd != null)
        {
            whenEnd();
        }
    }

    private IEnumerator HitPointGaugeProduction(int hitPoint, Callback whenEnd)
    {
        int hp = 0;
        // Fill time in seconds is hitPoint / 5000, clamped to 1–5. For example, 12000 HP gives 2,
        // so rate 0.5 fills the gauge in 2 s, and 40000 HP still takes 5 s.
        int temp = hitPoint / 5000;

        if (temp <= 0)
        {
            temp = 1;
        }
        else if (5 < temp)
        {
            temp = 5;
        }

        float rate = 1f / temp;
        float deltaTime = 0f;

        // HP of 0 or less skips the loop and calls back at once.
        while (hp < hitPoint)
        {
            // Lerp clamps its factor at 1, so once elapsed time × rate reaches 1, hp equals
            // hitPoint and the loop stops.
            hp = (int)Mathf.Lerp(0f, hitPoint, deltaTime * rate);
            UIController.Instance.SetEnemyHpGauge(hp, hitPoint);

            deltaTime += Time.deltaTime;
            yield return null;
        }

        if (whenEnd != null)
        {
            whenEnd();
        }
    }

    /// <summary>
    /// モンスターが徐々に退場していくコルーチン
    /// </summary>
    /// <param name="whenEnd">完了したらコールバックを呼ぶ</param>
    private IEnumerator RaidMonsterRetreatingProduction(Callback whenEnd)
    {
        MonsterController monsterCtrl = RaidManager.Instance.Monster;
        if (monsterCtrl == null)
        {
            yield break;
        }

        // Turns the monster to face right and starts its walk animation before moving it.
        if (monsterCtrl.IsRight() == false)
        {
            monsterCtrl.Flip(false);
            monsterCtrl.PlayWalkAnimation(3);
        }

        Vector3 monster_pos = GetMonsterPosition();
        float retreat_distance = 0.5f;
        // The target is 0.5 units right of the spot, reached at 0.5 units per second (about 1 s
        // from the standing position).
        float target_x = monster_pos.x + retreat_distance;
        float moveSpeed = 0.5f;
        Transform trans = monsterCtrl.gameObject.transform;

        while (trans.position.x != target_x)
        {
            Vector3 pos = trans.position;
            pos.x = Mathf.MoveTowards(pos.x, target_x, moveSpeed * Time.deltaTime);
            trans.position = pos;

            yield return null;
        }

        if (whenEnd != null)
        {
            whenEnd();
        }
    }

    /// <summary>
    /// フロアをクリアした時の演出
    /// </summary>
    /// <param name="whenEnd">演出終了時の終了コールバック</param>
    public void StartFloorClearProduction(MonsterController monster, Callback whenEnd)
    {
        StartCoroutine(FloorClearProduction(monster, whenEnd));
    }

    /// <summary>
    /// フロアをクリアした時の演出コルーチン
    /// </summary>
    /// <param name="whenEnd">演出終了時の終了コールバック</param>
    private IEnumerator FloorClearProduction(MonsterController monster, Callback whenEnd)
    {
        // Plays the celebration animation and waits one second before calling back.
        monster.PlayPleasureAnimation();
        yield return new WaitForSeconds(1f);

        if (whenEnd != null)
        {
            whenEnd();
        }
    }

    #region Continue and lose

    /// <summary>
    /// コンティニュー選択画面を開く
    /// </summary>
    public void OpenContinuePopup(bool isFirst)
    {
        PopUpData data = PopUpLibrary.GetData("RaidContinue");

        if (data != null)
        {
            string title = LanguageLibrary.GetText(data.Title);
            // Fills the message with the continue price and the number of enemies left.
            string text = string.Format(LanguageLibrary.GetText(data.Text), Constants.Raid.ContinueJewelPrice, RaidManager.Instance.GetEnemyLeft());
            popup = UIController.Instance.CallPopUp(title, text, null, this, true, 0, false, false);

            float offsetY = 0.47f;
            Vector3 pos;

            // The first opening puts the window at y 0 and drops the background by offsetY. A
            // reopening raises the window by offsetY and keeps the background at 0. Both share the
            // same slide-in position.
            if (isFirst)
            {
                pos = popup.transform.position;
                pos.y = 0f;
                popup.transform.position = pos;

                pos = popup.window.transform.position;
                pos.y = 0f;
                popup.window.transform.position = pos;
                popup.window.inPosition = new Vector3(20f, offsetY, -1f);

                pos = popup.background.transform.position;
                pos.y = -offsetY;
                popup.background.transform.position = pos;
            }
            else
            {
                pos = popup.transform.position;
                pos.y = 0f;
                popup.transform.position = pos;

                pos = popup.window.transform.position;
                pos.y = offsetY;
                popup.window.transform.position = pos;
                popup.window.inPosition = new Vector3(20f, offsetY, -1f);

                pos = popup.background.transform.position;
                pos.y = 0f;
                popup.background.transform.position = pos;
            }
        }
    }

    /// <summary>
    /// UIPopUp用の、次へを押した時のメソッド
    /// </summary>
    public void TapPopUpNextButton()
    {
        if (popup.No == (int)MenuType.Continue)
        {
            ApplicationData applicationData = ApplicationDataManager.AppData;
            // Deducts the price only when the balance covers it, then hides the popup and resumes
            // the raid.
            if (applicationData.IsSubJewel(Constants.Raid.ContinueJewelPrice))
            {
                applicationData.AddJewel(-Constants.Raid.ContinueJewelPrice, 130, true, true);

                popup.Hide(true);
                RaidManager.Instance.OnContinue();
            }
            else
            {
                // Replaces popup with the insufficient-jewel dialog numbered JewelBuy, so the next
                // tap takes the JewelBuy branches.
                popup = UIController.InsufficientJewel((int)MenuType.JewelBuy, this);
                popup.Hide(false);

                Vector3 pos;
                pos = popup.transform.position;
                pos.y = 0f;
                popup.transform.position = pos;

                pos = popup.window.transform.position;
                pos.y = 0f;
                popup.window.transform.position = pos;

                pos = popup.background.transform.position;
                pos.y = 0f;
                popup.background.transform.position = pos;
            }
        }
        else if (popup.No == (int)MenuType.JewelBuy)
        {
            popup.Hide(true);

            UIController controller = UIController.Instance;
            controller.HideRaidBattleUI();
            // When the jewel menu closes, this reopens the continue popup in its first-opening
            // layout and restores the battle UI parts hidden for the shop.
            controller.CallMenu("JewelMenuPanel", 1, true, false, true, () =>
            {
                OpenContinuePopup(true);
                UIMushroomCounter.Instance.ShowFrameOnly();
                UIController.Instance.HideMenuBar(true);
                UIController.Instance.HideHuntingButton(true);
                UIController.Instance.HideSkillPanel(false);
                UIController.Instance.HidePauseButton(false);
                UIController.Instance.HideEnemyGauge(false);
            });
        }
    }

    /// <summary>
    /// UIPopUp用の、戻るを押した時のメソッド
    /// </summary>
    public void TapPopUpBackButton()
    {
        if (popup.No == (int)MenuType.Continue)
        {
            Vector3 pos;

            // Resets the popup's positions to y 0 before hiding it.
            pos = popup.transform.position;
            pos.y = 0f;
            popup.transform.position = pos;

            pos = popup.window.transform.position;
            pos.y = 0f;
            popup.window.transform.position = pos;

            pos = popup.background.transform.position;
            pos.y = 0f;
            popup.background.transform.position = pos;

            popup.Hide(true);
            // Marks the raid lost, then walks the monster off before showing the lose panel.
            // Scrolling is locked right away, not after the walk.
            RaidManager.Instance.OnLose();
            StartRaidMonsterRetreating(() =>
            {
                UIController.Instance.HideRaidBattleUI();
                UIController.Instance.CallMenu("RaidLosePanel", 0, true, false, true, null);
            });
            InputManipulation.LockScroll();
        }
        else if (popup.No == (int)MenuType.JewelBuy)
        {
            popup.Hide(true);
            // Leaving the jewel dialog returns to the continue choice in its reopening layout.
            OpenContinuePopup(false);
        }
    }

    /// <summary>
    /// UIPopUp用の、クローズボタンを押した時のメソッド
    /// </summary>
    public void TapPopUpCloseButton()
    {
        // Closing counts as choosing back, so on the continue dialog it ends the raid.
        TapPopUpBackButton();
    }

    #endregion

    public static RaidBattleController Instance
    {
        get
        {
            // When no instance exists, creates a host object so callers always receive one.
            if (self == null)
            {
                GameObject gameObject = new GameObject("RaidBattleController");
                self = gameObject.AddComponent<RaidBattleController>();
            }
            return self;
        }
    }
    public void StartMeteoProduction(MonsterSkill skillData)
    {
        StartCoroutine(MeteoProduction(skillData));
    }
    private IEnumerator MeteoProduction(MonsterSkill skillData)
    {
        isMeteoProduction = true;

        int meteo_count = 0;
        int meteo_count_max = 4;
        float total_time = 0f;

        // Spawns four meteors, the n-th once unpaused time reaches n × SkillMeteoSpan, counting
        // from 0. The first spawns on the first unpaused frame.
        while (meteo_count != meteo_count_max)
        {
            // While paused no time builds up, which delays the remaining spawns.
            if (ApplicationDataManager.AppData.isPause)
            {
                yield return null;
                continue;
            }
            
            // At most one meteor spawns per frame, so a long frame delays later spawns instead of
            // bunching them.
            if (Constants.Raid.SkillMeteoSpan * meteo_count <= total_time)
            {
                RaidManager.Instance.CreateMeteo(skillData);
                meteo_count++;
            }

            total_time += Time.deltaTime;
            yield return null;
        }

        isMeteoProduction = false;
    }
}
