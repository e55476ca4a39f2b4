/*
 * Loads one asset bundle, or a plain text file, for a named asset and shares it among child
 * objects that each load one asset out of it. LoadAssetBundle starts a coroutine that waits for
 * the manager's patch list, then repeats downloadUrlWWW until it succeeds or gives up. Two helper
 * coroutines end the polling loop: one when the WWW completes, the other when progress stalls too
 * long. Children register in fname2aoc through LoadAssetObject and leave through DestroyObject.
 * When the last child leaves, a delayed timer destroys this object, and OnDestroy unloads the
 * bundle and tells the manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BriterenAssetContents : MonoBehaviour {
	
	public string assetName;

	private string nowLoadingRequestName = null;
	private WWW nowLoadingWWW;
	
	private bool retryFlag = false;

	public BriterenPatchManager.ResultCode resultCode;
	public AssetBundle assetBundle;
	public string assetText;
	public bool dontDestroy;
	
	private float timeOutTime;
	
	public bool EndlessRetryFlag { get; set; }
	
	private Dictionary< string, BriterenAssetObjectContents > fname2aoc = new Dictionary< string, BriterenAssetObjectContents >();
	
	/// <summary>
	/// The in-flight WWW is disposed and the manager's loading count decremented here, because the
	/// matching decrement in downloadUrlWWW never runs once this object is gone. Without a manager
	/// the bundle is unloaded with true.
	/// </summary>
	void OnDestroy()
	{
		if( assetBundle )
		{
			bool arg = true;
			if( BriterenPatchManager.Instance )
				arg = BriterenPatchManager.Instance.isAssetBundleUnloadTrue;	
			
			assetBundle.Unload( arg );
		}
		assetBundle = null;
		
		if( nowLoadingWWW != null )
		{
			nowLoadingWWW.Dispose();
			if( BriterenPatchManager.Instance )
				BriterenPatchManager.Instance.DecLoadingAssetBundleCount();
		}
		nowLoadingWWW = null;
		
		if( BriterenPatchManager.Instance )
			BriterenPatchManager.Instance.unloadAssetBundle( assetName );
	}
	
	public void SetInfo( string aname, bool noDestroy, bool endlessRetryFlag )
	{
		assetName = aname;
		dontDestroy = noDestroy;
		EndlessRetryFlag = endlessRetryFlag;
	}
	
	public void LoadAssetBundle()
	{
		// Checking both fields keeps repeated calls from starting a second download coroutine.
		if( resultCode == BriterenPatchManager.ResultCode.Success )	return;
		if( (bool)assetBundle ) return;
		
 		StartCoroutine( loadAssetBundleProcess() );
 	}
	
	public void LoadAssetObject( string fname, bool backgroundLoading )
	{
		BriterenAssetObjectContents aoc = null;
		// An existing child is reused and only its use count grows, so each asset name has one
		// child per bundle.
		if( fname2aoc.ContainsKey( fname ) )
		{
			aoc = fname2aoc[ fname ];
			aoc.AddUseCount();
		}
		else
		{
			GameObject assetObj = new GameObject( fname );
			assetObj.transform.parent = transform;
	 		aoc = assetObj.AddComponent< BriterenAssetObjectContents >();	 	
	 		bool mainf = false;
	 		// A child whose name equals the bundle name is the bundle's main object and will take
	 		// mainAsset instead of loading by name.
	 		if( assetName.CompareTo( fname ) == 0 )
	 			mainf = true;
	 		aoc.SetInfo( this, fname, mainf );
			fname2aoc[ fname ] = aoc;
			aoc.AddUseCount();
	 		aoc.LoadObject( backgroundLoading );
	 	}
	 	// A new request cancels a pending self-destroy that DestroyObject may have started.
	 	StopCoroutine( "destroyTimer" );
	}
	
	public bool IsSuccess()
	{
		if( resultCode == BriterenPatchManager.ResultCode.Success ) return true;
		return false;
	}
	
	public bool IsError()
	{
		// Only waiting, in-progress, success and None codes count as non-errors; any other code is
		// an error.
		switch( resultCode )
		{
		case BriterenPatchManager.ResultCode.Wait:
		case BriterenPatchManager.ResultCode.Download:
		case BriterenPatchManager.ResultCode.DownloadCollection:
		case BriterenPatchManager.ResultCode.Success:
		case BriterenPatchManager.ResultCode.None:
			return false;
		}
		return true;
	}
	
	public void DestroyObject( string assetObjectName )
	{
		if( fname2aoc.ContainsKey( assetObjectName ) )
		{
			fname2aoc.Remove( assetObjectName );
		}
		// The timer starts only when no children remain, a manager exists and the object is
		// active.
		if( fname2aoc.Count == 0 )
		if( BriterenPatchManager.Instance )
		if( gameObject.active )
			StartCoroutine( "destroyTimer", BriterenPatchManager.Instance.assetDestroyTime );
	}
	
	public BriterenAssetObjectContents GetAssetObjectContents( string assetObjectName )
	{
		if( fname2aoc.ContainsKey( assetObjectName ) )
			return fname2aoc[ assetObjectName ];
		return null;
	}

	private IEnumerator loadAssetBundleProcess()
	{
		if( assetBundle ) yield break;
		
		resultCode = BriterenPatchManager.ResultCode.Download;
		
		if( BriterenPatchManager.Instance.patchListResult == BriterenPatchManager.PatchListResult.Wait )
			BriterenPatchManager.Instance.LoadPatchList();
		
		// If ComparePatchListFileName matches while the list is still loading, the patch-list
		// checks below are skipped.
		bool checkpatchlist = true;
		while( BriterenPatchManager.Instance.patchListResult == BriterenPatchManager.PatchListResult.Loading )
		{
            if (BriterenPatchManager.Instance.ComparePatchListFileName(assetName))
            {
                checkpatchlist = false;
                break;
            }
            yield return new WaitForEndOfFrame();
		}
		
		if( checkpatchlist )
		{
			if( BriterenPatchManager.Instance.patchListResult != BriterenPatchManager.PatchListResult.Success )
			{
				Debug.LogError( "loadAssetBundle error. patch list result error!" );
				resultCode = BriterenPatchManager.ResultCode.ErrorPatchList;
				yield break;
			}
			if( !BriterenPatchManager.Instance.file2version.ContainsKey( assetName ) )
			{
				Debug.LogError( "このアセットバンドルはパッチリストに存在しません！->" + assetName );
				resultCode = BriterenPatchManager.ResultCode.ErrorNoAssetBundle;
				yield break;
			}
		}
		
		BriterenPatchManager.Instance.AddTotalDownloadCount();
		
		BriterenPatchManager.Instance.SetProgress( assetName, 0 );
		
		string fname = assetName;
		
		bool isResource = false;
		if( BriterenPatchManager.Instance.file2loc.ContainsKey( fname ) && BriterenPatchManager.Instance.file2loc[ fname ] == BriterenPatchManager.PatchLocation.Resource )
			isResource = true;
		else
			isResource = false;
		
		// downloadUrlWWW sets retryFlag on a failure it will retry, so this loop runs until
		// success or a failure with no retry.
		do
		{
			retryFlag = false;
			yield return StartCoroutine( downloadUrlWWW( fname, isResource ) );
		} while( retryFlag );
		
		BriterenPatchManager.Instance.AddCompleteDownloadCount();
		
		BriterenPatchManager.Instance.DelProgress( assetName );
	}
	
	System.Collections.IEnumerator downloadWWWSub( string myRequestName )
	{
		// When the WWW finishes, clearing nowLoadingRequestName is what ends the polling loop in
		// downloadUrlWWW.
		yield return nowLoadingWWW;
		if( BriterenPatchManager.Instance.assetCompleteIdolTime > 0.001f )
			yield return new WaitForSeconds( BriterenPatchManager.Instance.assetCompleteIdolTime );
		nowLoadingRequestName = null;
	}
	
	/// <summary>
	/// timeOutTime is pushed forward whenever progress changes, so this fires on a stall, not on
	/// total time. With networkTimeOutTime 10, ten seconds with no progress change set ErrorTimeOut
	/// and end the polling loop.
	/// </summary>
	System.Collections.IEnumerator downloadTimeOut()
	{
		while( Time.time < timeOutTime )
		{
			yield return new WaitForSeconds( 0.1f );
		}
		resultCode = BriterenPatchManager.ResultCode.ErrorTimeOut;
		nowLoadingRequestName = null;
	}
	
	IEnumerator downloadUrlWWW( string fname, bool isResource )
	{
		string url = "";
		if( isResource == false )
			url = BriterenPatchManager.Instance.GetPlatformPath( fname );
		else
			url = BriterenPatchManager.Instance.GetResourcePath( fname );
				
		// Waiting here keeps the number of bundle downloads under the manager's cap. The increment
		// below pairs with the decrement after the polling loop.
		while( BriterenPatchManager.Instance.IsMaxLoadingAssetBundleCount() )
			yield return new WaitForEndOfFrame();
		
		timeOutTime = Time.time + BriterenPatchManager.Instance.networkTimeOutTime;
		StartCoroutine( "downloadTimeOut" );
		
		BriterenPatchManager.Instance.IncLoadingAssetBundleCount();
		
		WWW www = null;
		try
		{
			// Versioned, non-resource files go through the versioned cache; all other files are
			// fetched directly.
			if( BriterenPatchManager.Instance.file2version.ContainsKey( fname ) && isResource == false )
				www = WWW.LoadFromCacheOrDownload( url, BriterenPatchManager.Instance.file2version[ fname ] );
			else
				www = new WWW( url );
		}
		catch
		{
			resultCode = BriterenPatchManager.ResultCode.ErrorException;
			Debug.LogWarning( "パッチ読み込み例外発生(1)!!->" + fname );
		}
		
		if( resultCode == BriterenPatchManager.ResultCode.ErrorException )
		{
			try
			{
				if( www != null )
					www.Dispose();
			}
			catch
			{
				Debug.LogWarning( "パッチ読み込み例外発生(3)!!->" + fname );
			}
			www = null;
		}
				
		nowLoadingWWW = www;
		// When creating the WWW threw, no request name is set and the polling loop below is
		// skipped.
		if( nowLoadingWWW != null )
		{
			nowLoadingRequestName = fname;
			StartCoroutine( "downloadWWWSub", fname );
		}
		else
		{
			nowLoadingRequestName = null;
		}
		
		float oldProgress = -1;
		while( nowLoadingRequestName != null )
		{
			float progress = nowLoadingWWW.progress;
			if( !Mathf.Approximately( oldProgress, progress ) )
			{
				// Progress stays below 0.99 here, so a full value is reported only on success.
				if( progress < 0.99f )
					BriterenPatchManager.Instance.SetProgress( assetName, progress );
				timeOutTime = Time.time + BriterenPatchManager.Instance.networkTimeOutTime;
				oldProgress = progress;
			}
			yield return new WaitForEndOfFrame();
		}
		
		BriterenPatchManager.Instance.DecLoadingAssetBundleCount();
		
		// Both helpers are stopped, so the one that did not end the loop cannot change state
		// later.
		StopCoroutine( "downloadWWWSub" );
		StopCoroutine( "downloadTimeOut" );
		
		if( resultCode == BriterenPatchManager.ResultCode.ErrorTimeOut )
		{
		}
		else
		if( resultCode != BriterenPatchManager.ResultCode.ErrorException )
		{	
			try
			{
				if( www.error != null )
					resultCode = BriterenPatchManager.ResultCode.ErrorUrl;			
				else
				{
					resultCode = BriterenPatchManager.ResultCode.Success;
					BriterenPatchManager.Instance.SetProgress( assetName, 1 );
				}
			}
			catch
			{
				resultCode = BriterenPatchManager.ResultCode.ErrorException;
				Debug.LogWarning( "パッチ読み込み例外発生(2)!!->" + fname );
			}
		}
		
		if( resultCode == BriterenPatchManager.ResultCode.ErrorException )
		{
			BriterenPatchManager.Instance.SaveErrorException();
		}
		
		if( resultCode != BriterenPatchManager.ResultCode.Success )
		{
			Debug.LogWarning( "アセットバンドル読み込みエラー!!!->" + assetName + " ,resultCode->" + resultCode + " error->" + ( (www!=null) ? www.error : "" ) );
			if( nowLoadingWWW != null )
				nowLoadingWWW.Dispose();
			nowLoadingWWW = null;
			
			if( BriterenPatchManager.Instance.NoNetworkError && EndlessRetryFlag == false )
			{
			}
			else
			{
				// Resetting to Download clears a stale ErrorTimeOut or ErrorException, which the
				// next attempt's checks would otherwise read as its own.
				retryFlag = true;
				resultCode = BriterenPatchManager.ResultCode.Download;
			}
			yield break;
		}
		
		// Files without a version entry are treated as text; versioned files yield an asset
		// bundle.
		if( !BriterenPatchManager.Instance.file2version.ContainsKey( fname ) )
			assetText = www.text;
		else
			assetBundle = www.assetBundle;
		
		if( nowLoadingWWW != null )
			nowLoadingWWW.Dispose();
		nowLoadingWWW = null;
	}
	
	private IEnumerator destroyTimer( float time )
	{
		if( time > 0.01f )
		{
			// Up to one extra random second spreads out destruction of bundles released together.
			time += UnityEngine.Random.Range( 0f, 1f );
			yield return new WaitForSeconds( time );
		}
		if( dontDestroy == false )
			Destroy( gameObject );
	}
}
