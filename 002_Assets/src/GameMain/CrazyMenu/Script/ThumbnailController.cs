/*
 * Loads a friend's profile picture from Facebook or Twitter onto an icon mesh and/or a UI sprite,
 * with a badge showing which service it came from. ShowIcon starts a coroutine. A static flag lets
 * only one instance download at a time, and the others check again every five seconds. Everything
 * is hidden in Start and is shown by Hide(false) only after a picture URL was found and
 * downloaded.
 */
using UnityEngine;
using System.Collections;

public class ThumbnailController : MonoBehaviour
{
    public GameObject iconObject;
    public tk2dSprite snsFrame;
    public tk2dSprite snsIcon;
    public UISimpleSprite sprite;
    /// <summary>
    /// Taken from iconObject in Awake; when it stays null, only the UI sprite receives the
    /// downloaded texture.
    /// </summary>
    MeshRenderer thumbnailRenderer;

    void Awake()
    {
        if (thumbnailRenderer == null && iconObject != null)
        {
            thumbnailRenderer = iconObject.GetComponent<MeshRenderer>();
        }
    }

    void Start()
    {
        Hide(true);
    }

    /// <summary>
    /// Static, so it is shared by every ThumbnailController and stays true while any one instance
    /// holds the download slot.
    /// </summary>
    static bool isNowLoading = false;
    /// <summary>
    /// Marks this instance as the one that set isNowLoading, so OnDisable releases the slot only
    /// for its owner.
    /// </summary>
    bool holdsLoading;
    /// <summary>
    /// Set once a Twitter id is used and never cleared; HideIcon uses it to pick the badge sprite.
    /// </summary>
    bool isTwitter;

    public void ShowIcon(string facebookId, string twitterId)
    {
        // With neither id there is nothing to fetch, so no coroutine starts and the thumbnail
        // stays hidden.
        if (string.IsNullOrEmpty(facebookId) && string.IsNullOrEmpty(twitterId))
        {
            return;
        }
        StartCoroutine(StartShowIcon(facebookId, twitterId));
    }

    IEnumerator StartShowIcon(string facebookId, string twitterId)
    {
        //åã®ã¢ã¤ã³ã³ãè½ãã¦ãã£ã¦ããªãã¨!
        while (isNowLoading)
        {
            yield return new WaitForSeconds(5);
        }
        isNowLoading = true;
        holdsLoading = true;

        //ã¢ã¤ã³ã³ããã£ã¦ãã
        string iconPath = null;
        // A Twitter id takes priority over a Facebook id when both are given.
        if (string.IsNullOrEmpty(twitterId))
        {
            iconPath = "https://graph.facebook.com/" + facebookId + "/picture";
        }
        else
        {
            if (SNSController.Instance != null)
            {
                if (SNSController.Instance.TwitterProfileImageURLs.ContainsKey(twitterId))
                {
                    iconPath = SNSController.Instance.TwitterProfileImageURLs[twitterId];
                }
                else
                {
                    // Lookup order is SNSController's in-memory map, then the PlayerPrefs cache
                    // under "twt" plus the id, then a refresh followed by polling.
                    iconPath = PlayerPrefs.GetString("twt" + twitterId, string.Empty);
                    if (string.IsNullOrEmpty(iconPath) && SNSController.Instance != null)
                    {
                        SNSController.Instance.RefreshTwitterTransaction();
                        bool isTransactionDone = false;
                        int maxTry = 10;
                        int curTry = 0;
                        while (!isTransactionDone)
                        {
                            if (SNSController.Instance.TwitterProfileImageURLs.ContainsKey(twitterId))
                            {
                                iconPath = SNSController.Instance.TwitterProfileImageURLs[twitterId];
                                PlayerPrefs.SetString("twt" + twitterId, iconPath);
                                PlayerPrefs.Save();
                                isTransactionDone = true;
                            }
                            else
                            {
                                // curTry counts up from 0 through 10 before it exceeds maxTry, so
                                // the loop waits up to 11 one-second rounds and then gives up with
                                // an empty path.
                                if (curTry > maxTry)
                                {
                                    isTransactionDone = true;
                                }
                                else
                                {
                                    curTry++;
                                    yield return new WaitForSeconds(1);
                                }
                            }
                        }
                    }
                }
            }
            // Set even when SNSController is missing and no path was found.
            isTwitter = true;
        }

        if (!string.IsNullOrEmpty(iconPath))
        {
            WWW www = new WWW(iconPath);
            yield return www;
            if (thumbnailRenderer != null && thumbnailRenderer.material != null)
            {
                thumbnailRenderer.material.mainTexture = www.texture;
            }
            if (sprite != null)
            {
                sprite.SetTexture(www.texture, EAnchor.eMiddle_Center);
            }
            // Reached only after a download; when no path was found, everything stays hidden as
            // Start left it.
            Hide(false);
        }
        // Released even when nothing was downloaded, so the next waiting thumbnail can proceed.
        isNowLoading = false;
        holdsLoading = false;
    }

    void OnDisable()
    {
        // Disabling stops this object's coroutines; without this reset, the static flag would stay
        // true and every other thumbnail would wait forever.
        if (holdsLoading)
        {
            isNowLoading = false;
            holdsLoading = false;
        }
    }

    #region Methods

    public void SetLayer(string layerName)
    {
        if (iconObject != null)
        {
            iconObject.layer = LayerMask.NameToLayer(layerName);
        }
        if (snsFrame != null)
        {
            snsFrame.gameObject.layer = LayerMask.NameToLayer(layerName);
        }
    }

    /// <summary>
    /// Hides or shows the frame, badge, mesh and UI sprite together, skipping any part that is not
    /// assigned.
    /// </summary>
    public void Hide(bool isHidden)
    {
        if (snsFrame != null)
        {
            snsFrame.Hide(isHidden);
        }
        HideIcon(isHidden);
        if (thumbnailRenderer != null)
        {
            thumbnailRenderer.enabled = !isHidden;
        }
        if (sprite != null)
        {
            sprite.Hide(isHidden);
        }
    }

    /// <summary>
    /// Sets the badge sprite again on each call, so it matches isTwitter as it is when Hide runs.
    /// </summary>
    public void HideIcon(bool isHidden)
    {
        if (snsIcon != null)
        {
            if (isTwitter)
            {
                snsIcon.spriteId = snsIcon.GetSpriteIdByName("twitter");
            }
            else
            {
                snsIcon.spriteId = snsIcon.GetSpriteIdByName("facebook");
            }
            snsIcon.Hide(isHidden);
        }
    }

    #endregion
}
