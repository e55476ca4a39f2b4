/*
 * Shows one row of the floor upgrade list. Awake finds the Ticket, Level and FloorName children.
 * InitSetting fills them from an UpgradeFloorHistory and, if the object is active, starts Open,
 * which spins all three about the X axis and eases them to rest with SmoothDamp. OnDisable resets
 * their rotations, so a row that is reused starts level.
 */
using UnityEngine;
using System.Collections;

public class UIFloorUpgradeItem : MonoBehaviour {
    // ==============================================
    // ゲーム変数宣言
    // ==============================================
    public float speed = 0.5f;

    // ==============================================
    // variables
    // ==============================================
    private tk2dSprite ticket;
    private SpriteText level;
    private SpriteText floorName;

    private bool isOpen;

    /// <summary>
    /// Indexed by UpgradeFloorHistory.ticket, the ticket type 0 to 3 that FloorUpgrade records.
    /// </summary>
    private string[] ticket_name = new string[]{
        "ticket_bronze",
        "ticket_silver",
        "ticket_gold",
        "ticket_platina"
    };

    private void Awake()
    {
        if(ticket == null){
            ticket = transform.Find("Ticket").GetComponent<tk2dSprite>();
        }
        if(level == null){
            level = transform.Find("Level").GetComponent<SpriteText>();
        }
        if(floorName == null){
            floorName = transform.Find("FloorName").GetComponent<SpriteText>();
        }
    }

    // =============================================
    // 初期化
    // =============================================
    public void InitSetting(UpgradeFloorHistory data){

        ticket.spriteId = ticket.GetSpriteIdByName(ticket_name[data.ticket]);

        // An IndustryType of -1 is treated as no floor: the level text is cleared and white
        // MissingLevelUpFloor text is shown at the centre.
        if (data.data.IndustryType != -1)
        {
            // before 2 and after 3 produce "Lv2⇒Lv3".
            level.Text = string.Format("Lv{0:D}⇒Lv{1:D}", data.before, data.after);
            floorName.color = data.data.IndustryColor;
            floorName.Text = data.data.GetName(MoveTowerDimension.Instance.CurrentDimension);
            floorName.transform.localPosition = new Vector3(0.1f, -0.04f, -0.1f);
        }
        else
        {
            level.Text = string.Empty;
            floorName.color = Color.white;
            floorName.Text = LanguageLibrary.GetText("MissingLevelUpFloor");
            floorName.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);	
        }

        // A coroutine can only start on an active object. isOpen is cleared so that Open runs its
        // spin again.
        if(gameObject.active){
            isOpen = false;
            StartCoroutine(Open());
        }
    }
    
    void OnDisable()
    {
        StopCoroutine("Open");
        // Resets every part to identity, so a row disabled mid-spin is not left tilted.
        Quaternion rot = Quaternion.identity;
        if(ticket != null){
            ticket.transform.localRotation = rot;
        }
        if(level != null){
            level.transform.localRotation = rot;
        }
        if(floorName != null){
            floorName.transform.localRotation = rot;
        }
    }
    
    void OnDestroy()
    {
        StopCoroutine("Open");
    }
    
    private IEnumerator Open()
    {
        if(!isOpen)
        {
            float xVelocity = 0.0f;
            float smoothTime = 0.3f;
            // The angle starts at 1170 degrees and SmoothDamp moves it toward 0 with a 0.3 s
            // smooth time, once per frame.
            float xAngle = 1170.0f;
            bool isLoop = true;
            while(isLoop)
            {
                xAngle = Mathf.SmoothDamp(xAngle, 0.0f, ref xVelocity, smoothTime);
                // The spin ends once the angular speed is within ±1 degree per second, and the
                // angle is then snapped to exactly 0.
                if(xVelocity >= -1.0f && xVelocity <= 1.0f)
                {
                    isLoop = false;
                    xAngle = 0.0f;
                }
                Quaternion rot = Quaternion.AngleAxis(xAngle, Vector3.right);
                ticket.transform.localRotation = rot;
                level.transform.localRotation = rot;
                floorName.transform.localRotation = rot;
                yield return null;
            }
            isOpen = true;
        }
        yield return null;
    }
}
