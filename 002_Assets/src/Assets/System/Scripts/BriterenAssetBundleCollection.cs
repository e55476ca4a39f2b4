// Marks a bundled prefab with the other asset bundles ("bundle:object" paths) it needs; BriterenAssetObjectContents loads and releases them with it.
using UnityEngine;

public class BriterenAssetBundleCollection : MonoBehaviour
{
	/// <summary>
	/// Paths in the "bundle:object" form that BriterenPatchManager takes.
	/// </summary>
	public string[] useAssetBundleNames;
}
