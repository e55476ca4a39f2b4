/*
 * Shows a spinning loading indicator as one shared object whose active state doubles as the
 * playing flag. Instance finds the root object named KuruKuru or instantiates it from Resources,
 * adding the component if it is missing, and Awake hides it. Play attaches it to the camera named
 * UICamera unless PlayOverScrollCamera has set another parent; StopForThumbnailPlay restores the
 * default placement.
 */
using UnityEngine;

public class UILoadingIndicator : MonoBehaviour
{
    public float MoverCoordY = 0f;
    private static UILoadingIndicator instance = null;
    public static UILoadingIndicator Instance
    {
        get
        {
            // Resolved lazily; OnDestroy clears it so the next access finds or creates a new
            // object.
            if (instance == null)
            {
                GameObject go = GameObject.Find("/KuruKuru");
                if (go == null)
                {
                    go = (GameObject)Instantiate(Resources.Load("UIRes/KuruKuru"));
                }
                if (go != null)
                {
                    if (go.GetComponent<UILoadingIndicator>())
                    {
                        instance = go.GetComponent<UILoadingIndicator>();
                    } 
                    else
                    {
                        instance = go.AddComponent<UILoadingIndicator>();
                    }
                }
            }
            return instance;
        }
    }
    private Transform myTransform;
    private Camera mRenderCamera = null;
    private tk2dSprite mSprite = null;
    private Transform mParentTransform = null;
    /// <summary>
    /// Placement applied on every Play; thumbnail mode replaces these values and
    /// StopForThumbnailPlay restores them.
    /// </summary>
    private Vector3 mDispPosition = new Vector3(0, 0, 2);
    private Vector3 mDispScale = new Vector3(1, 1, 1);

    void Awake()
    {
        myTransform = transform;
        mParentTransform = null;
        mDispPosition = new Vector3(0, 0, 2);
        mDispScale = new Vector3(1, 1, 1);
        if (mSprite == null)
        {
            mSprite = myTransform.Find("Sprite").GetComponent<tk2dSprite>();
            mSprite.Hide(true);
        }
        // Starting inactive means not playing, since IsPlaying reads this flag.
        gameObject.active = false;
    }

    void OnDestroy()
    {
        mRenderCamera = null;
        mParentTransform = null;
        instance = null;
    }

    public void Play()
    {
        // The camera is looked up only while no parent is set; if no camera named UICamera exists,
        // the parent becomes null and the indicator sits at the scene root.
        if (mParentTransform == null)
        {
            Camera uiCamera = GetRenderCamera("UICamera");
            if (uiCamera != null)
            {
                mParentTransform = uiCamera.transform;
            }
        }
        myTransform.parent = mParentTransform;
        myTransform.localPosition = mDispPosition;
        myTransform.localScale = mDispScale;
        gameObject.active = true;
        if (mSprite != null)
        {
            mSprite.Hide(false);
        }
        animation.Play();
    }

    public void Stop()
    {
        gameObject.active = false;
        if (mSprite != null)
        {
            mSprite.Hide(true);
        }
        animation.Stop();
    }

    public bool IsPlaying()
    {
        return gameObject.active;
    }

    /// <summary>
    /// Reparents to the given transform at half scale with an offset, then plays. The parent is
    /// kept, so later Play calls stay there until StopForThumbnailPlay.
    /// </summary>
    public void PlayOverScrollCamera(Transform parentTrans)
    {
        SwitchToScrollViewCameraForThumbnail(parentTrans);
        Play();
    }

    public void StopForThumbnailPlay()
    {
        Stop();
        mParentTransform = null;
        mDispPosition = new Vector3(0, 0, 2);
        mDispScale = new Vector3(1, 1, 1);
    }

    private void SwitchToScrollViewCameraForThumbnail(Transform parentTrans)
    {
        myTransform = transform;
        mParentTransform = parentTrans;
        myTransform.parent = mParentTransform;
        mDispPosition = new Vector3(-0.35f, 0, -1);
        mDispScale = new Vector3(0.5f, 0.5f, 0.5f);
        myTransform.localPosition = mDispPosition;
        myTransform.localScale = mDispScale;
        gameObject.active = false;
    }

    private Camera GetRenderCamera(string name)
    {
        // Caches the first camera whose name matches; later calls return the cached camera
        // whatever name they pass.
        if (mRenderCamera == null)
        {
            foreach (Camera cameraComponent in Camera.allCameras)
            {
                if (cameraComponent != null && cameraComponent.name == name)
                {
                    mRenderCamera = cameraComponent;
                    break;
                }
            }
        }
        return mRenderCamera;
    }

    public void SetPosition(Vector3 pos)
    {
        myTransform.localPosition = pos;
    }
}
