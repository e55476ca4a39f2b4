/*
 * Shows a copy of an existing avatar inside the UI, built from that avatar's controller and data.
 * Setting records the request and starts DelaySetting when the object is active; otherwise
 * OnEnable starts it later. A static flag lets only one instance build at a time, while the others
 * poll once a second. DeleteObject destroys the built copy and resets state, and DelaySetting
 * calls it before each build.
 */
using UnityEngine;
using System.Collections;

public class UIAvatar : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; true while one DelaySetting is building.
    /// </summary>
    private static bool isNowSetting = false;

    /// <summary>
    /// Defaults to this object's transform in Awake when left unset.
    /// </summary>
    public Transform dispPosition;
    public float scale = 1.0f;

    private string mAvatarId = string.Empty;
    private string mAnimName = string.Empty;
    private AvatarData mAvatarData;

    private bool isLeft;
    private bool isSetting;
    private bool isInit;

    public bool IsExistsAvatarObject()
    {
        return (avatarObject != null);
    }

    private GameObject avatarObject;
    private AvatarController avatarComponent;
    private Transform myTransform;

    public AvatarController avatar { get { return avatarComponent; } }

    private void Awake()
    {
        myTransform = transform;
        if (dispPosition == null)
        {
            dispPosition = myTransform;
        }
        avatarObject = null;
    }

    public void Setting(string avatarId, string animName = "wait", bool isLeft = false)
    {
        if (string.IsNullOrEmpty(avatarId))
        {
            Debug.LogError("UIAvatar Empty Setting AvatarId");
            return;
        }
        mAvatarId = avatarId;
        mAnimName = animName;
        this.isLeft = isLeft;
        // Marks the request as pending so OnEnable can start the build if the object is inactive
        // now.
        isSetting = true;
        if (base.gameObject.active)
        {
            StartCoroutine(DelaySetting(avatarId, animName, isLeft));
        }
    }

    public IEnumerator DelaySetting(string avatarId, string animName, bool isLeft = false)
    {
        // Waits in one-second steps until no other instance is building.
        while (isNowSetting)
        {
            yield return new WaitForSeconds(1f);
        }
        isNowSetting = true;
        AvatarController avatarCtrl = AvatarManager.GetAvatarController(avatarId);
        // If the source avatar is not found, nothing is built and isInit stays false, so the next
        // OnEnable with a pending request tries again.
        if (avatarCtrl != null)
        {
            mAvatarData = AvatarManager.GetAvatarData(avatarId);
            // DeleteObject clears the id, animation name, isSetting and isInit, so the values are
            // set again below; after a build, isSetting is false and isInit is true.
            DeleteObject();
            mAvatarId = avatarId;
            mAnimName = animName;
            if (avatarObject == null)
            {
                avatarObject = AvatarManager.CreateAvatarObject(false);
            }
            avatarObject.transform.parent = myTransform;
            avatarComponent = avatarObject.GetComponent<AvatarController>();
            if (avatarComponent != null)
            {
                avatarComponent.Setup("UIAvatar", mAvatarData, false, "UIComponent");
                // Snaps to dispPosition in world space, then adjusts in local space: y is lowered
                // by 0.1 and z is set to -0.5.
                avatarObject.transform.position = dispPosition.position;
                Vector3 pos = avatarObject.transform.localPosition;
                avatarComponent.SetPosition(pos.x, pos.y - 0.1f, -0.5f);
                avatarComponent.SetScale(scale);
                avatarComponent.CopyAvatar(avatarCtrl);
                avatarComponent.PlayAnimation(animName, false, 1f, WrapMode.Loop);
                // Flips at once when the copy faces away from the wanted side; otherwise a flip
                // toward the wanted side is reserved using the source avatar's data.
                if (isLeft)
                {
                    if (avatarComponent.IsRight())
                    {
                        avatarComponent.Flip (false);
                    }
                    else
                    {
                        avatarComponent.FlipReserve(EAvatarDirection.eLeft, avatarCtrl.GetAvatarData);
                    }
                }
                else
                {
                    if (!avatarComponent.IsRight())
                    {
                        avatarComponent.Flip(false);
                    }
                    else
                    {
                        avatarComponent.FlipReserve(EAvatarDirection.eRight, avatarCtrl.GetAvatarData);
                    }
                }
            }
            isInit = true;
        }
        // Released even when the avatar was not found, so waiting instances can continue.
        isNowSetting = false;
        yield return null;
    }

    /// <summary>
    /// Only valid after a build; before one, avatarComponent is null.
    /// </summary>
    public void CopyAvatar(AvatarController ctrl)
    {
        avatarComponent.CopyAvatar(ctrl);
    }

    public void DeleteObject()
    {
        if (avatarObject != null)
        {
            UnityEngine.Object.Destroy(avatarObject);
            avatarObject = null;
            mAvatarId = string.Empty;
            mAnimName = string.Empty;
            isLeft = false;
        }
        avatarComponent = null;
        isSetting = false;
        isInit = false;
    }

    private void OnEnable()
    {
        // A pending, unbuilt request is built now; an avatar that is already built replays its
        // stored animation on loop.
        if (isSetting && !isInit)
        {
            StartCoroutine(DelaySetting(mAvatarId, mAnimName, isLeft));
        }
        else if (avatarComponent != null)
        {
            avatarComponent.PlayAnimation(mAnimName, false, 1f, WrapMode.Loop);
        }
    }
}
