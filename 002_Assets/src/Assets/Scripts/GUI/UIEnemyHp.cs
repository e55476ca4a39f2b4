/*
 * Draws an enemy HP gauge as up to five stacked UIGauge bars, each holding MaxValue HP, plus a
 * separate raid bar. Awake finds the frame and the Gauge/Gauge1…5 children, Start hides
 * everything, and Init zeroes every bar and colours the first one. SetGauge splits the current HP
 * across the bars and, in raid mode, sets the raid bar to now/max; Update then pulses that bar's
 * alpha while its value is under Constants.Raid.MonsterLowHP.
 */
using UnityEngine;

/// <summary>
/// 敵Hpゲージクラス
/// </summary>
public class UIEnemyHp : Layout2D
{
    /// <summary>
    /// 値
    /// </summary>
    public int MaxValue = 1000;
    private const int MaxBar = 5;
    private static readonly Color ColorRed = new Color(0.99215686f, 0, 0, 1); // FD0000
    private static readonly Color ColorDarkRed = new Color(0.49803922f, 0, 0, 1); // 7F0000
    private tk2dSprite frame;
    private SpriteText label;
    /// <summary>
    /// bar[i] is bound in Awake to the child Gauge/Gauge{i+1}, unless it is already set.
    /// </summary>
    private UIGauge[] bar = new UIGauge[MaxBar];
    private bool isRaid;
    /// <summary>
    /// Phase of the low-HP alpha pulse; Init resets it to 0.
    /// </summary>
    private float rad;

    public UIGauge raidBar;

    protected override void Awake ()
    {
        base.Awake();
        
        if(frame == null){
            frame = GetComponent<tk2dSprite>();
        }
        
        for(int i = 0;i < MaxBar; ++i){
            if(bar[i] == null){
                int num = i + 1;
                bar[i] = myTransform.Find("Gauge/Gauge"+num).GetComponent<UIGauge>();
            }
        }
        
    }

    private void Start ()
    {
        Hide(true);
    }

    private void Update ()
    {
        if (!isRaid) return;

        UIGauge gauge = raidBar;
        if (gauge.Value < Constants.Raid.MonsterLowHP)
        {
            // Adds 4π per second, which is two pulses per second. The alpha sin/4 + 0.75 swings
            // between 0.5 and 1.0.
            rad += Time.deltaTime * Mathf.PI * 2.0f * 2.0f;
            Color c = gauge.color;
            c.a = Mathf.Sin(rad) / 4 + 0.75f;
            gauge.color = c;
        }
        else
        {
            Color c = gauge.color;
            c.a = 1.0f;
            gauge.color = c;
        }
    }
    
    /// <summary>
    /// Hide the specified isHidden.
    /// </summary>
    /// <param name="isHidden">If set to <c>true</c> is hidden.</param>
    public void Hide(bool isHidden)
    {
        if(frame != null){
            frame.Hide(isHidden);
        }
        for(int i = 0;i < MaxBar; ++i){
            if(bar[i] != null){
                bar[i].Hide(isHidden);
            }
        }
        // raidBar is used without a null check here and in Init and SetGauge, so it must be
        // assigned.
        raidBar.Hide(isHidden);
    }
    
    public void Init(Camera GUICamera, bool isRaid_ = false)
    {
        // ポイント設定処理
        SetPoint(GUICamera);
        
        // ゲージの初期化
        for(int i = 0;i < MaxBar; ++i){
            if(bar[i] != null){
                bar[i].SetValueImmediately(0);
            }
        }
        raidBar.SetValueImmediately(0);

        isRaid = isRaid_;
        rad = 0.0f;

        if (isRaid)
        {
            // Only the first bar's colour depends on raid mode.
            bar[0].color = ColorDarkRed;
        }
        else
        {
            bar[0].color = ColorRed;
        }
    }
    
    /// <summary>
    /// ゲージ数セット処理
    /// </summary>
    /// <param name="now"></param>
    /// <param name="max"></param>
    public void SetGauge(int now, int max)
    {
        if(now < 0){
            now = 0;
        }
        
        // num is now / MaxValue rounded up and capped at five. With MaxValue 1000 and now 2500,
        // num is 3: bar[1] gets 1.0, bar[2] gets 500/1000 = 0.5, and bars 3 and 4 are zeroed by
        // the loop below.
        int num = now / MaxValue;
        if(now % MaxValue != 0){
            num++;
        }
        
        if(num > MaxBar){
            num = MaxBar;
        }
        
        for(int i = 0; i < num; ++i){
            if(bar[i] != null){
                float rate = 1.0f;
                if(i == 0){
                    // When max is below MaxValue the first bar is scaled to max, so 300 of 600
                    // gives 0.5.
                    if(max < MaxValue){
                        rate = (float)now / (float)max;
                    }else{
                        rate = (float)now / (float)MaxValue;
                    }
                }else if(i == num - 1){
                    int val = 0;
                    // The fifth bar takes all HP above four bars' worth, measured against what max
                    // leaves for it. With max 6000 and now 4500 that is 500/2000 = 0.25.
                    if(i == MaxBar - 1){
                        val = now - (MaxValue * i);
                        rate = (float)val / (float)(max - (MaxValue * i));
                    }else{
                        val = now % MaxValue;
                        // An exact multiple of MaxValue shows the last bar full, not empty.
                        if(val == 0){
                            val = MaxValue;
                        }
                        rate = (float)val / (float)MaxValue;
                    }
                }
                bar[i].Value = rate;
            }
        }
        
        if(num < MaxBar){
            for(int i = num; i < MaxBar; ++i){
                if(bar[i] != null){
                    bar[i].Value = 0;
                }
            }
        }

        if (isRaid)
        {
            // The raid bar shows the whole fraction at once, without the per-bar split.
            raidBar.SetValueImmediately((float)now / max);
        }
    }
}
