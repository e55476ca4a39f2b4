/*
 * Shows one monster in a list with a profile icon and a label, and forwards taps to the list
 * controller. Awake caches the button and the child named Label. InitSetting then reparents a
 * supplied icon object, picks its sprite and wires the tap.
 */
using UnityEngine;



public class UIMonsterItem : MonoBehaviour
{
    SpriteText label;
    UIListButton button;

    public Transform frame;
    tk2dSprite profileIcon;

    private int mIndex = 0;
    private int mDataId = 0;
    private UIPictureBookMonsterList mCtrl;

    private void Awake()
    {
        if (button == null)
        {
            button = GetComponent<UIListButton>();
        }

        if (label == null)
        {
            label = transform.Find("Label").GetComponent<SpriteText>();
        }
    }

    public void InitSetting(GameObject profIconObject, int index, int dataId, string text, UIPictureBookMonsterList ctrl, bool isOpen)
    {
        // Moves the icon under frame and resets its local transform, so every item places it the
        // same way.
        profIconObject.transform.parent = frame;
        profIconObject.transform.localPosition = new Vector3(-0.3636939f, 0, -0.099999f);
        profIconObject.transform.localRotation = Quaternion.identity;
        profIconObject.transform.localScale = Vector3.one;
        profileIcon = profIconObject.GetComponent<tk2dSprite>();

        mIndex = index;
        mDataId = dataId;
        mCtrl = ctrl;

        if (button != null)
        {
            button.scriptWithMethodToInvoke = this;
            // The button calls the handler by name, so TapSelect must keep this name.
            button.methodToInvoke = "TapSelect";
        }

        if (label != null)
        {
            label.Text = text;
        }
        // The sprite name is ptIcn plus the data id, so id 12 looks up ptIcn12; entries that are
        // not open are drawn as a black silhouette.
        string name_ = "ptIcn" + dataId.ToString();
        profileIcon.spriteId = profileIcon.GetSpriteIdByName(name_);
        if (!isOpen)
        {
            profileIcon.color = Color.black;
        }
    }

    private void TapSelect()
    {
        if (mCtrl != null)
        {
            mCtrl.TapSelect(mIndex, mDataId);
        }
    }
}
