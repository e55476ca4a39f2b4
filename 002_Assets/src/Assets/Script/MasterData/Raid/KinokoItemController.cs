/*
 * Animates one mushroom icon through a fixed sequence run by Update. InitSetting places it, it
 * rises on an eased curve, pauses, then arcs to the target position and fires the end callback.
 * Once settled in the End state, Shake can wobble it sideways, and Slide pushes it up one row
 * spacing, eased over the slide time. An item pushed to or past the top limit destroys its own
 * GameObject. SetTargetPosition may change the destination at any time, and TargetPos adds the
 * current slide offset to every read of it. One TimeLerp times each phase in turn, while slideLerp
 * runs alongside whatever phase is active.
 */
using UnityEngine;
using System;

public class KinokoItemController : MonoBehaviour
{
    /// <summary>
    /// Height in world units that the item climbs during the Rising phase.
    /// </summary>
    private const float RisingDist = 0.2f;

    /// <summary>
    /// きのこアイテムの状態。
    /// </summary>
    private enum State
    {
        /// <summary>
        /// Stays None until InitSetting runs. After that the states go Rising, Wait, Move, End in
        /// that order, and each switch happens inside Update when timeLerp ends.
        /// </summary>
        None,
        Rising,
        Wait,
        Move,
        End,
    }

    // Tk2dSprite のキャッシュ。
    private tk2dSprite sprite = null;

    // transform のキャッシュ。
    private Transform myTransform = null;

    // 行動済みのフラグ。
    private bool isSetting = false;

    // 開始位置。
    private Vector3 startPos;

    // 終了位置。
    private Vector3 targetPos;

    // 終了時に起動するアクション。
    private Action whenEnd;

    // 経過時間。
    private TimeLerp timeLerp;

    // 現在の状態。
    private State state = State.None;
    
    // きのこスロット内での移動フラグ。
    private bool isSlide = false;
    
    // きのこスロット内での移動にかかる時間。
    private TimeLerp slideLerp;

    /// <summary>
    /// きのこスロット内での移動距離を rect + 余白から算出。
    /// </summary>
    private float SlideDist
    {
        get
        {
            // Row spacing: the slot width divided by the gaps between KinokoItemRowMax rows, so
            // each Slide moves an item up by exactly one row.
            return Constants.Raid.KinokoItemRectWidth / (Constants.Raid.KinokoItemRowMax - 1);
        }
    }

    /// <summary>
    /// 初期化処理。
    /// </summary>
    private void Awake()
    {
        // Awake caches the components that InitSetting uses, so InitSetting must not run before
        // Awake.
        myTransform = transform;
        
        if (sprite == null)
        {
            sprite = GetComponent<tk2dSprite>();
        }

        state = State.None;
    }
    
    /// <summary>
    /// 指定箇所に生成して移動を開始する。
    /// </summary>
    /// <param name="spriteName">スプライト名。</param>
    /// <param name="startPos_">開始位置。</param>
    /// <param name="whenEnd_">終了時に実行するアクション。</param>
    public void InitSetting(string spriteName, Vector3 startPos_, Action whenEnd_)
    {
        // Sets the sprite by name and places the item at the start position in world space. It
        // then arms the Rising phase with KinokoRisingTime. Update does nothing until isSetting is
        // set here.
        sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
        myTransform.position = startPos_;
        
        startPos = startPos_;
        whenEnd = whenEnd_;
        isSetting = true;

        timeLerp.Set(Constants.Raid.KinokoRisingTime);

        state = State.Rising;

        // きのこスロット内での移動フラグを設定。
        isSlide = false;
    }

    /// <summary>
    /// 目的地を書き換える。
    /// </summary>
    /// <param name="targetPos_">目的地。</param>
    public void SetTargetPosition(Vector3 targetPos_)
    {
        // Only stores the destination. Move and End read it through TargetPos on later frames, so
        // changing it mid-flight redirects the arc.
        targetPos = targetPos_;
    }

    /// <summary>
    /// 揺れを設定する。
    /// </summary>
    public void Shake()
    {
        // Shaking is allowed only after the item has settled. In any earlier state timeLerp is
        // still timing a phase, and re-arming it would change that phase's length.
        if (state != State.End)
        {
            return;
        }

        // Half-second wobble, played by the End branch of Update.
        timeLerp.Set(0.5f);
    }

    /// <summary>
    /// 移動中かのフラグ。
    /// </summary>
    /// <returns>移動中かどうか。</returns>
    public bool Moving()
    {
        // True from creation until the item lands, including before InitSetting. False while it is
        // sliding or settled.
        return (state != State.End) && !isSlide;
    }

    /// <summary>
    /// きのこスロット内での移動を開始する。
    /// </summary>
    public void Slide()
    {
        // The slide offset is not yet added to targetPos. TargetPos adds it gradually, and Update
        // commits the full step when slideLerp ends.
        isSlide = true;
        slideLerp.Set(Constants.Raid.KinokoSlideTime);

        Vector3 pos = targetPos;
        // Each slide raises z by 0.001, so the item's depth shifts a little for every row it
        // moves.
        pos.z += 0.001f;
        targetPos = pos;
    }

    /// <summary>
    /// 更新。
    /// </summary>
    private void Update()
    {
        // Nothing animates until InitSetting has run.
        if (isSetting == false)
        {
            return;
        }

        if (isSlide)
        {
            // slideLerp advances every frame whatever the state, so a slide can overlap any phase.
            slideLerp.Update(Time.deltaTime);
        }

        switch (state)
        {
            case State.Rising:
            {
                // Rising writes the world position and keeps the x and z set by InitSetting.
                Vector3 pos = myTransform.position;
                timeLerp.Update(Time.deltaTime);

                if (timeLerp.IsEnd())
                {
                    pos.y = startPos.y + RisingDist;
                    state = State.Wait;
                    timeLerp.Set(Constants.Raid.KinokoWaitTime);
                }
                else
                {
                    // Eased rise: (cos(π + vπ) + 1) / 2 runs from 0 to 1 as v goes from 0 to 1.
                    // With RisingDist 0.2 and v = 0.5, the item sits 0.1 above the start. The end
                    // branch snaps exactly to startPos.y + RisingDist.
                    pos.y = startPos.y + (((Mathf.Cos(Mathf.PI + timeLerp.Value * Mathf.PI)) + 1f) * RisingDist / 2);
                }

                myTransform.position = pos;
            }
                break;
            case State.Wait:
                timeLerp.Update(Time.deltaTime);
                if (timeLerp.IsEnd())
                {
                    state = State.Move;
                    // startPos is rebased to local space here because Move interpolates from it
                    // and writes localPosition.
                    startPos = myTransform.localPosition;
                    timeLerp.Set(Constants.Raid.KinokoMoveTime);
                }

                break;
            case State.Move:
            {
                // Starts from the current target, slide offset included, then overwrites x and y
                // with the interpolated values.
                Vector3 pos = TargetPos;
                timeLerp.Update(Time.deltaTime);

                if (timeLerp.IsEnd())
                {
                    if (whenEnd != null)
                    {
                        // The callback runs once, on the frame Move finishes, before the state
                        // becomes End.
                        whenEnd();
                    }

                    state = State.End;
                }
                else
                {
                    // Lerp() を使わないのは、float は強制的に clamp 0f~1f がかかっているため、state に何秒引き延ばしても、補正がかかってしまうため。
                    float t = timeLerp.Value;
                    pos.x = startPos.x + ((pos.x - startPos.x) * t);
                    // Adds an arc that peaks 0.1 above the straight path at t = 0.5 and returns to
                    // zero at both ends.
                    pos.y = startPos.y + ((pos.y - startPos.y) * t) + Mathf.Sin(t * Mathf.PI) * 0.1f;
                    // While moving, the item's z is 0.01 below the target depth. The final frame
                    // writes the target depth unchanged.
                    pos.z = pos.z - 0.01f;
                }

                myTransform.localPosition = pos;
            }

                break;
            case State.End:

                if (isSlide)
                {
                    // While sliding, a settled item follows the eased slide position every frame.
                    myTransform.localPosition = TargetPos;
                }

                // timeLerp stays ended after Move, so this block runs only after Shake re-arms it.
                if (!timeLerp.IsEnd())
                {
                    Vector3 constPos = TargetPos;
                    timeLerp.Update(Time.deltaTime);

                    if (timeLerp.IsEnd())
                    {
                        myTransform.localPosition = constPos;
                    }
                    else
                    {
                        Vector3 pos = myTransform.localPosition;
                        float offset = 0.005f;
                        // sin(v·4π) gives two full left-right swings of 0.005 over the shake time,
                        // centred on the target x. The last frame snaps back to the target.
                        pos.x = constPos.x +
                                (offset * Mathf.Sin((timeLerp.Value * Mathf.PI * 4.0f)));

                        myTransform.localPosition = pos;
                    }
                }

                break;
        }

        if (isSlide)
        {
            if (slideLerp.IsEnd())
            {
                Vector3 position = targetPos;
                // Commits one full row step once the slide time has passed.
                position.y += SlideDist;
                
                // Items pushed to or beyond the top limit are removed instead of kept.
                if (Constants.Raid.KinokoItemLimitTop <= position.y)
                {
                    Destroy(gameObject);
                }
                else
                {
                    targetPos = position;
                    isSlide = false;
                }
                
            }
        }
    }

    /// <summary>
    /// アイテムを見えなくする。（シーンチェンジ時に実行する。）
    /// </summary>
    /// <param name="isHidden"></param>
    public void Hide(bool isHidden)
    {
        sprite.Hide(isHidden);
    }

    private Vector3 TargetPos
    {
        get
        {
            Vector3 pos = targetPos;
            
            if (isSlide)
            {
                // sin(vπ/2) eases out: at v = 0.5 the item has already covered about 71% of
                // SlideDist.
                pos.y += Mathf.Sin(slideLerp.Value * Mathf.PI / 2f) * SlideDist;
            }

            return pos;
        }
    }
}
