/*
 * Draws a segmented meter. SettingGauge turns a value/max pair into a lit-segment count, and
 * optionally a colour index, and UpdateGauge paints lit segments in that colour and the rest
 * black. The direction field picks whether lighting starts at the first or the last segment. Awake
 * finds the Icon child, which SettingIcon swaps or hides.
 */
using UnityEngine;

public class UITensionGauge : MonoBehaviour
{
    public enum EDirection
    {
        eSmallToBig,
        eBigToSmall,
    }

    /// <summary>
    /// gradations_count segments are painted, so the gradations array needs at least this many
    /// entries.
    /// </summary>
    public int gradations_count = 15;
    public float interval = 0.019f;
    public EDirection direction;
    public Color[] gradationsColor;
    private tk2dSprite mIcon;
    public tk2dSprite[] gradations;

    private Transform myTransform;
    private int mColorThreshold = 0;
    private int mMeterThreshold = 0;

    void Awake()
    {
        myTransform = transform;
        mIcon = myTransform.Find("Icon").GetComponent<tk2dSprite>();
    }

    /// <summary>
    /// eSmallToBig lights indices 0..count-1. For example, count 3 with 15 segments colours indices
    /// 0-2 and blackens 3-14.
    /// </summary>
    private void UpdateGauge(int count, int index)
    {
        if (direction == EDirection.eSmallToBig)
        {
            for (int i = 0; i < gradations_count; ++i)
            {
                if (i < count)
                {
                    gradations[i].color = gradationsColor[index];
                }
                else
                {
                    gradations[i].color = Color.black;
                }
            }
        }
        else
        {
            // count is flipped to the first lit index. For example, count 3 with 15 segments
            // becomes 12, so indices 12-14 are coloured and 0-11 are black.
            count = (gradations_count - count);
            for(int i = gradations_count-1; i >= 0; --i) {
                if(i >= count) {
                    gradations[i].color = gradationsColor[index];
                }else{
                    gradations[i].color = Color.black;
                }
            }
        }
    }

    public void SettingIcon(string icon_name)
    {
        if (mIcon != null)
        {
            // A null or empty name hides the icon instead of looking up a sprite.
            if (string.IsNullOrEmpty(icon_name))
            {
                mIcon.Hide(true);
            }
            else
            {
                mIcon.spriteId = mIcon.GetSpriteIdByName(icon_name);
                mIcon.Hide(false);
            }
        }
    }

    /// <summary>
    /// Integer division sets both the segment count and the colour. For example, value 30 and max
    /// 150 with 15 segments and 5 colours give a threshold of 10, so 3 segments are lit, and a
    /// colour threshold of 30, so colour index 1. A max of zero or less changes nothing.
    /// </summary>
    public void SettingGauge(int value, int max)
    {
        if (max <= 0)
        {
            return;
        }

        mMeterThreshold = max / gradations_count;
        mColorThreshold = max / gradationsColor.Length;

        int count = value / mMeterThreshold;
        int indexColor = value / mColorThreshold;

        UpdateGauge(count, indexColor);
    }

    /// <summary>
    /// Same segment count as above, but the caller supplies the colour index directly.
    /// </summary>
    public void SettingGauge(int index, int value, int max)
    {
        if (max <= 0)
        {
            return;
        }
        
        mMeterThreshold = max / gradations_count;
        mColorThreshold = max / gradationsColor.Length;

        int count = value / mMeterThreshold;
        
        UpdateGauge(count, index);
    }
}
