/*
 * Shows the current avatar and floor counts as text. LateUpdate polls both counts each frame and
 * rewrites a label only when its count differs from the last value written. Awake finds the frame
 * sprite and the two child labels.
 */
using UnityEngine;

public class UIAvatarFloor : MonoBehaviour
{
    private tk2dSprite frameSprite;
    private SpriteText avatarText;
    private SpriteText floorText;
    private int preAvatar;
    private int preFloor;
    private Transform myTransform;
    private bool isSetup;

    private void Awake()
    {
        myTransform = transform;
        if (frameSprite == null)
        {
            frameSprite = GetComponent<tk2dSprite>();
        }
        if (avatarText == null)
        {
            // Children named AvatarText and FloorText must exist, or the GetComponent call on a
            // null Find result throws.
            avatarText = myTransform.Find("AvatarText").GetComponent<SpriteText>();
        }
        if (floorText == null)
        {
            floorText = myTransform.Find("FloorText").GetComponent<SpriteText>();
        }
        isSetup = true;
    }

    private void LateUpdate()
    {
        if (isSetup)
        {
            int avatarCount = AvatarManager.AvatarCount;
            // The last-written values start at 0, so a label keeps its initial text until its
            // count first differs from 0.
            if (preAvatar != avatarCount && avatarText != null)
            {
                avatarText.Text = avatarCount.ToString();
                preAvatar = avatarCount;
            }
            int floorCount = FloorManager.FloorCount;
            if (preFloor != floorCount && floorText != null)
            {
                floorText.Text = floorCount.ToString();
                preFloor = floorCount;
            }
        }
    }

    /// <summary>
    /// Hides or shows the frame and both labels, skipping any that were not found.
    /// </summary>
    public void Hide(bool isHidden)
    {
        if (avatarText != null)
        {
            avatarText.Hide(isHidden);
        }
        if (floorText != null)
        {
            floorText.Hide(isHidden);
        }
        if (frameSprite != null)
        {
            frameSprite.Hide(isHidden);
        }
    }
}
