/*
 * Holds one asset loaded from a parent BriterenAssetContents and keeps it alive by use count. A
 * loading coroutine waits for the parent's bundle, then takes the main asset, loads the named
 * asset, or uses the parent's text. If the loaded GameObject carries a
 * BriterenAssetBundleCollection, each listed bundle object is loaded or reference-counted through
 * the manager. OnDestroy releases those again and removes this entry from the parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BriterenAssetObjectContents : MonoBehaviour {

	public string assetObjectName;
	public BriterenAssetContents parentContents;
	public BriterenPatchManager.ResultCode resultCode;
	public bool mainObject;
	public Object loadObject;
	public bool isGameObject;
	public string loadText;
	public int useCount;
	public string[] assetCollections;

	/// <summary>
	/// isAsyncLoading is true only while an async load holds one of the manager's loading slots.
	/// </summary>
	private bool EndlessRetryFlag { get; set; }
	private bool isAsyncLoading;
	
	void OnDestroy()
	{
		loadObject = null;
		loadText = null;
		// Removing the entry from the parent may start the parent's own destroy timer.
		if( parentContents )
			parentContents.DestroyObject( assetObjectName );
		if( assetCollections != null )
		if( BriterenPatchManager.Instance )
		foreach( string apath in assetCollections )
		{
			if( !string.IsNullOrEmpty( apath ) )
				BriterenPatchManager.Instance.ReleaseAssetBundleObject( null, apath );
		}
		assetCollections = null;
		// The async load's decrement never runs if this object is destroyed mid-load, so it is
		// done here.
		if( isAsyncLoading && BriterenPatchManager.Instance )
			BriterenPatchManager.Instance.DecLoadingAssetBundleObjectCount();
	}
	
	public void SetInfo( BriterenAssetContents parent, string fname, bool mainFlg )
	{
		assetObjectName = fname;
		parentContents = parent;
		useCount = 0;
		// Setting Wait is what lets LoadObject start loading once.
		resultCode = BriterenPatchManager.ResultCode.Wait;
		mainObject = mainFlg;
	}
	
	public void AddUseCount()
	{
		++ useCount;
		StopCoroutine( "destroyTimer" );
	}
	
	public void DelUseCount()
	{
		// The count never goes below 0. Stopping first leaves at most one timer running when it
		// drops to 0.
		useCount = Mathf.Max( 0, useCount - 1 );
		if( useCount == 0 )
		{
			StopCoroutine( "destroyTimer" );
			if( BriterenPatchManager.Instance )
				if( gameObject.active )
					StartCoroutine( "destroyTimer", BriterenPatchManager.Instance.assetObjectDestroyTime );
		}
	}
	
	public void LoadObject( bool backgroundLoading )
	{
		if( resultCode != BriterenPatchManager.ResultCode.Wait ) return;
		
		resultCode = BriterenPatchManager.ResultCode.Download;
		
		StartCoroutine( loadingProcess( backgroundLoading ) );
 	}
	
	public bool CheckCollection()
	{
		// True when no collections are listed or every listed path is done.
		if( assetCollections != null )
		{
			foreach( string apath in assetCollections )
				if( BriterenPatchManager.Instance.IsDoneAssetBundleObject( apath ) == false )
					return false;
		}
		return true;
	}

	private IEnumerator loadingProcess( bool backgroundLoading )
	{
		
		// The key "bundle:object" keeps this object's progress entry apart from the parent's,
		// which uses the bundle name alone.
		string pname = parentContents.assetName + ":" + assetObjectName;
		
		BriterenPatchManager.Instance.SetProgress( pname, 0 );
		while( !parentContents.IsSuccess() )
		{
			// Loading gives up only when the manager reports NoNetworkError, the parent has failed
			// and the parent has no endless retry. Otherwise it keeps waiting through the parent's
			// retries.
			if( BriterenPatchManager.Instance.NoNetworkError && parentContents.IsError() && parentContents.EndlessRetryFlag == false )
			{
				Debug.LogWarning( "アセットバンドルオブジェクトの読み込みに失敗しました！ ->" + pname  );
				resultCode = parentContents.resultCode;
				BriterenPatchManager.Instance.DelProgress( pname );
				yield break;
			}
			yield return new WaitForEndOfFrame();
		}

		AssetBundle ab = parentContents.assetBundle;
		// A bundle-less parent that holds text hands that text over as the result.
		if( ab == null )
		{
			if( !string.IsNullOrEmpty( parentContents.assetText ) )
			{
				loadText = parentContents.assetText;
				resultCode = BriterenPatchManager.ResultCode.Success;
				BriterenPatchManager.Instance.SetProgress( pname, 1 );
			}
			else
			{
				Debug.LogError( "loadAssetBundleObject error. Null asset bundle->" + parentContents.assetName + ":" + assetObjectName );
				resultCode = BriterenPatchManager.ResultCode.ErrorNoAssetBundle;
			}
			BriterenPatchManager.Instance.DelProgress( pname );
			yield break;
		}

		BriterenAssetBundleCollection abc = null;
		if( mainObject == true )
		{
			loadObject = ab.mainAsset;
			resultCode = BriterenPatchManager.ResultCode.Success;
			BriterenPatchManager.Instance.SetProgress( pname, 1 );
			if( loadObject is GameObject )
			{
				isGameObject = true;
				GameObject gobj = loadObject as GameObject;
				abc = gobj.GetComponent< BriterenAssetBundleCollection >();
				if( abc )
					if( abc.useAssetBundleNames != null )
					{
						// The names are copied, so OnDestroy can release them without the loaded
						// prefab's component.
						assetCollections = new string[ abc.useAssetBundleNames.Length ];
						abc.useAssetBundleNames.CopyTo( assetCollections, 0 );
					}
			}
		}
		else
		{
			// Non-main loads wait for a free slot under the manager's cap on concurrent object
			// loads.
			while( BriterenPatchManager.Instance.IsMaxLoadingAssetBundleObjectCount() )
				yield return new WaitForEndOfFrame();
			
			Object obj = null;
			if( backgroundLoading == true )
			{
				BriterenPatchManager.Instance.IncLoadingAssetBundleObjectCount();
				isAsyncLoading = true;
				AssetBundleRequest request = ab.LoadAsync( assetObjectName, typeof( Object ) );
				yield return request;
				isAsyncLoading = false;
				BriterenPatchManager.Instance.DecLoadingAssetBundleObjectCount();
				if( request.isDone )
					obj = request.asset;
				else
				{
					Debug.LogError( "loadAssetBundle error LoadAsync! Damage->" + parentContents.assetName + ":" + assetObjectName );
					resultCode = BriterenPatchManager.ResultCode.ErrorNoAssetBundle;
				}
			}
			else
			{
				obj = ab.Load( assetObjectName, typeof( Object ) );
			}

			if( obj == null )
			{
				Debug.LogWarning( "次のアセットバンドルの読み込みに失敗しました！ ->" + parentContents.assetName + ":" + assetObjectName );
				resultCode = BriterenPatchManager.ResultCode.ErrorNoAssetBundle;
			}
			else
			{
				loadObject = obj;
				resultCode = BriterenPatchManager.ResultCode.Success;
				BriterenPatchManager.Instance.SetProgress( pname, 1 );
				if( loadObject is GameObject )
				{
					isGameObject = true;
					GameObject gobj = loadObject as GameObject;
					abc = gobj.GetComponent< BriterenAssetBundleCollection >();
					if( abc )
						if( abc.useAssetBundleNames != null )
						{
							assetCollections = new string[ abc.useAssetBundleNames.Length ];
							abc.useAssetBundleNames.CopyTo( assetCollections, 0 );
						}
				}
			}
		}
		
		if( resultCode == BriterenPatchManager.ResultCode.Success )
		if( assetCollections != null )
		if( assetCollections.Length > 0 )
		{
			// DownloadCollection marks the object as loaded but with dependencies still pending.
			// Paths already loaded or loading only get their count raised. Other paths are loaded
			// and awaited one after another.
			resultCode = BriterenPatchManager.ResultCode.DownloadCollection;
			foreach( string apath in assetCollections )
			{
				if( !string.IsNullOrEmpty( apath ) )
				{
					BriterenPatchManager.ResultCode ccode = BriterenPatchManager.Instance.CheckAssetBundleObject( apath );
					switch( ccode )
					{
					case BriterenPatchManager.ResultCode.Success:
					case BriterenPatchManager.ResultCode.DownloadCollection:
						BriterenPatchManager.Instance.AddAssetBundleObjectCount( apath );
						break;
					default:
						yield return StartCoroutine( BriterenPatchManager.Instance.WaitLoadAssetBundleObject( null, apath, false, false ) );
						if( BriterenPatchManager.Instance.assetObjectCollectionIdolTime > 0.001f )
							yield return new WaitForSeconds( BriterenPatchManager.Instance.assetObjectCollectionIdolTime );
						break;
					}
				}
			}
			resultCode = BriterenPatchManager.ResultCode.Success;
		}
		BriterenPatchManager.Instance.DelProgress( pname );
	}

	private IEnumerator destroyTimer( float time )
	{
		if( time > 0.01f )
		{
			time += UnityEngine.Random.Range( 0f, 1f );
			yield return new WaitForSeconds( time );
		}
		// Unlike the parent's timer, this timer has no dontDestroy check.
		Destroy( gameObject );
	}
}
