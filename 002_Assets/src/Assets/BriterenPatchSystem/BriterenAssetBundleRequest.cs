// The asset-bundle objects one game object holds through BriterenPatchManager: one entry per use, released with the object.
using System.Collections.Generic;
using UnityEngine;

public class BriterenAssetBundleRequest : MonoBehaviour
{
	private List<string> assetPaths = new List<string>();

	public void AddAssetRequest(string assetpath)
	{
		assetPaths.Add(assetpath);
	}

	public void DelAssetRequest(string assetpath)
	{
		assetPaths.Remove(assetpath);
	}

	// Gives back every use this object still holds.
	public void DelAllAssetRequest()
	{
		List<string> held = new List<string>(assetPaths);
		assetPaths.Clear();
		if (BriterenPatchManager.Instance == null)
		{
			return;
		}
		foreach (string assetpath in held)
		{
			BriterenPatchManager.Instance.ReleaseAssetBundleObject(null, assetpath);
		}
	}

	public bool IsDone()
	{
		foreach (string assetpath in assetPaths)
		{
			if (!BriterenPatchManager.Instance.IsDoneAssetBundleObject(assetpath))
			{
				return false;
			}
		}
		return true;
	}

	void OnDestroy()
	{
		DelAllAssetRequest();
	}
}
