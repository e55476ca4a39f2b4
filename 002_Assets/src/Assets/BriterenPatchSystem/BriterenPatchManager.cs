/*
 * Works out where each downloadable bundle file should come from and tracks the loading state of
 * every bundle and object requested through it, as one scene-persistent instance reached through
 * Instance. loadingPatchList reads a version list from the network, then a pre-installed list from
 * StreamingAssets, and, when the network list failed, a copy saved in PlayerPrefs, merging them
 * into file2version and file2loc. Callers name assets as "bundle:file" paths; each bundle gets a
 * child GameObject with a BriterenAssetContents kept in req2abc, whose result codes callers poll
 * or wait on through coroutines. Progress values sit in ab2per until DelProgress queues their
 * removal for the next Update. ChashCheck and ReloadAssetBundleProcess do nothing until
 * patchListResult has reached Success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BriterenPatchManager : MonoBehaviour
{
	/// <summary>
	/// Name of the version list; loadingPatchList fetches it as a bundle object whose bundle and
	/// file parts are both this name, since it contains no ':'.
	/// </summary>
	private const string PATCH_LIST_FNAME = "version_info.txt";
	/// <summary>
	/// SaveErrorException writes 1 here; the next Awake cleans Unity's bundle cache if the stored
	/// value is above zero and then deletes the key, so one saved error causes one cleanup.
	/// </summary>
	private const string PATCH_EXCEPTION_SAVE_KEY = "patch_exception_code";
	
	public bool UseTableDataFromAssetBundle;
	/// <summary>
	/// Base addresses picked by urlType in GetPlatformPath; the platform folder is appended with no
	/// separator, so each needs a trailing '/'.
	/// </summary>
	public string SaleUrl = "http://XXX/";
	public string AppleStoreUrl = "http://203.0.113.10/patch/AppleStore/";
	public string DebugCompanyUrl = "http://203.0.113.10/patch/DebugCompany/";
	public string BriterenDebugUrl = "http://203.0.113.10/patch/BriterenDebug/";
	public string LocalDebugUrl = "file:///F:/unity/PrincessPunt2/PatchTest/";
	public UrlType urlType;
	/// <summary>
	/// Chooses the "tegra" folder instead of "android" in both GetPlatformPath and GetResourcePath.
	/// </summary>
	public bool isTegra;
	public string AndroidVersionName = string.Empty;
	public string IPhoneVersionName = string.Empty;
	public string TegraVersionName = string.Empty;
	public string WebPlayerVersionName = string.Empty;
	public string WindowsVersionName = string.Empty;
	/// <summary>
	/// Keyed by file name with only its last extension removed, holding the version number from the
	/// merged lists; having a key here also makes both path builders append ".csv" to that name.
	/// </summary>
	public Dictionary<string, int> file2version = new Dictionary<string, int>();
	/// <summary>
	/// Where each listed file should be loaded from after merging, keyed the same way as
	/// file2version.
	/// </summary>
	public Dictionary<string, PatchLocation> file2loc = new Dictionary<string, PatchLocation>();

	public PatchListResult patchListResult = PatchListResult.Wait;
	/// <summary>
	/// DispRetryDialog sets this and waits until dialogMessage or AllCancelAndClear clears it.
	/// </summary>
	private bool isRetryDialog;
	private bool isRetryFlag;
	
	/// <summary>
	/// Versions from the last network list parse, kept as strings and only ever compared for
	/// equality; they stay "0" until a network list has been read.
	/// </summary>
	private string networkUnityVersion = "0";
	private string networkMajorVersion = "0";
	private string networkMinorVersion = "0";
	/// <summary>
	/// Set only by the check-for-new-list path when the server's versions differ from the ones
	/// saved in PlayerPrefs; reset each time loadingPatchList starts.
	/// </summary>
	public bool ChangeMinorVersion { get; set; }
	
	/// <summary>
	/// When true, loadingPatchList also reads the pre-installed list and merges it over the network
	/// list.
	/// </summary>
	private bool loadingResourcePatchList = true;

	/// <summary>
	/// Live bundle records keyed by bundle name, the part of an asset path before ':'.
	/// </summary>
	private Dictionary<string, BriterenAssetContents> req2abc = new Dictionary<string, BriterenAssetContents>();
	/// <summary>
	/// Latest progress per asset name; its entry count is what GetProgressCount reports and
	/// WaitRestartPatchSystem waits on.
	/// </summary>
	private Dictionary<string, float> ab2per = new Dictionary<string, float>();
	/// <summary>
	/// Names queued by delProgressDelay; Update removes them from ab2per, so an entry stays counted
	/// until the frame after DelProgress is called.
	/// </summary>
	private ArrayList delProgressNames = new ArrayList();
	
	public Texture2D loadProgressTexture;
	public bool CheckPathList { get; set; }
	public bool CheckPathListLoading { get; set; }
	/// <summary>
	/// When false, a failed network list ends loadingPatchList with ErrorEncode; when true, loading
	/// goes on with the pre-installed list.
	/// </summary>
	private bool noNetworkError = true;
	public bool NoNetworkError {
		get { return noNetworkError; }
	}
	public float networkTimeOutTime = 20.0f;
	public GameObject GameRestartNotifyObject;
	public string GameRestartNotifyFunctionName;
	public float assetDestroyTime = 10.0f;
	public float assetObjectDestroyTime = 10.0f;
	public float assetCompleteIdolTime = 1.0f;
	public float assetObjectCollectionIdolTime = 0.001f;
	public float assetOtherIdolTime = 0.00f;
	/// <summary>
	/// Limits read by IsMaxLoadingAssetBundleCount and IsMaxLoadingAssetBundleObjectCount; the
	/// counters they compare against change only through the Inc and Dec methods.
	/// </summary>
	public int maxLoadingAssetBundleCount = 3;
	public int maxLoadingAssetBundleObjectCount = 5;
	public bool systemRetryDialog = true;
	public int dialogTextID = 99999996;
	public int onceDispLayer = 0;

	/// <summary>
	/// Plain counters with no clamping, so a Dec without a matching Inc drives them negative.
	/// </summary>
	private int loadingAssetBundleCount;
	private int loadingAssetBundleObjectCount;

	/// <summary>
	/// Versions of the pre-installed list, stored by analizeResoucePatchList so
	/// analizeLocalPatchList can reject a saved list from a different Unity or major version.
	/// </summary>
	private string ResouceUnityVersion { get; set; }
	private string ResouceMajorVersion { get; set; }

	public bool isAssetBundleUnloadTrue = false;

	public int totalDownloadCount = 0;
	public int completeDownloadCount = 0;
	//----------------------------------------------------------------
	private static BriterenPatchManager instance = null;
	/// <summary>
	/// Gives null outside play mode; otherwise uses the instance Awake stored, or finds one in the
	/// scene if Awake has not run yet or OnDestroy cleared it.
	/// </summary>
	public static BriterenPatchManager Instance
	{
		get
		{
			if(!Application.isPlaying) return null;
			if(instance == null)
			{
				instance = FindObjectOfType(typeof(BriterenPatchManager)) as BriterenPatchManager;
			}
			return instance;
		}
	}
	//----------------------------------------------------------------
	public bool debugNetworkOnly = false;
	public int debugAssetBundleCount = 0;
	public bool cacheClearFlag = false;
	public bool AndroidModeOfWindows = true;
	/// <summary>
	/// Registers the singleton, keeps it across scene loads, and performs a one-time cache clean if
	/// a previous run saved an exception code.
	/// </summary>
	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		
		bool cacheClean = false;
		// Any PlayerPrefs failure is swallowed so startup continues without the cache clean.
		try
		{
			if(PlayerPrefs.HasKey(PATCH_EXCEPTION_SAVE_KEY))
			{
				int errorCode = PlayerPrefs.GetInt(PATCH_EXCEPTION_SAVE_KEY, 0);
				if(errorCode > 0)
				{
					Debug.Log("BriterenPatchManager cache exception.");
					cacheClean = true;
				}
				PlayerPrefs.DeleteKey(PATCH_EXCEPTION_SAVE_KEY);
			}
		}
		catch
		{
		}
		
		if(cacheClean)
		{
			// The result is only logged; startup continues either way.
			bool ret = Caching.CleanCache();
			Debug.Log( "Caching.CleanCache() ->" + ret );
		}
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	
	/// <summary>
	/// Flushes removals queued by delProgressDelay.
	/// </summary>
	void Update()
	{
		if( delProgressNames.Count > 0 )
		{
			foreach( string assetname in delProgressNames )
			{
				if( ab2per.ContainsKey( assetname ) )
				{
					ab2per.Remove( assetname );
				}
			}
			delProgressNames.Clear();
		}
	}
	
	public void LoadPatchList()
	{
		StartCoroutine( loadingPatchList() );
	}

	public IEnumerator WaitLoadPatchList()
	{
		yield return StartCoroutine( loadingPatchList() );
	}

	/// <summary>
	/// Attaches a BriterenAssetBundleRequest to obj when one is given, starts the load, and records
	/// the path on that component only if the load was started. For example, "ui:button" loads
	/// object "button" from bundle "ui", and "ui" alone loads object "ui" from bundle "ui".
	/// </summary>
	public bool LoadAssetBundleObject( GameObject obj, string assetname, bool backgroundLoading = false, bool endlessRetryFlag = false )
	{
		BriterenAssetBundleRequest request = null;
		if(obj)
		{
			request = obj.GetComponent<BriterenAssetBundleRequest>();
			if( request == null )
				request = obj.AddComponent<BriterenAssetBundleRequest>();
		}
		if( loadAssetBundleObject(assetname, backgroundLoading, endlessRetryFlag) )
		{
			if(request)
				request.AddAssetRequest( assetname );
			
			return true;
		}
		return false;
	}

	/// <summary>
	/// Polls once per frame while the object is Wait, Download or DownloadCollection; Success, any
	/// error code, and None for an untracked path all end the loop.
	/// </summary>
	public IEnumerator WaitLoadAssetBundleObject( GameObject obj, string assetpath, bool backgroundLoading, bool endlessRetryFlag = false )
	{
		bool ret = LoadAssetBundleObject( obj, assetpath, backgroundLoading, endlessRetryFlag );
		if( !ret ) yield break;
		
		bool loop = true;
		while( loop )
		{
			ResultCode rcode = CheckAssetBundleObject( assetpath );
			switch( rcode )
			{
			case ResultCode.Wait:
			case ResultCode.Download:
			case ResultCode.DownloadCollection:
				yield return new WaitForEndOfFrame();
				break;
			default:
				loop = false;
				break;
			}
		}
	}

	/// <summary>
	/// Unlike the wait loops, None counts as not done here, so a path that was never requested
	/// never reports done.
	/// </summary>
	public bool IsDoneAssetBundleObject( string assetpath )
	{
		ResultCode rcode = CheckAssetBundleObject( assetpath );
		switch( rcode )
		{
		case ResultCode.Wait:
		case ResultCode.Download:
		case ResultCode.DownloadCollection:
		case ResultCode.None:
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// A null object or one with no request component counts as done; otherwise the request
	/// component decides.
	/// </summary>
	public bool IsDoneAssetBundleObject( GameObject obj )
	{
		if( obj == null )
		{
			return true;
		}
		BriterenAssetBundleRequest requestObject = obj.GetComponent<BriterenAssetBundleRequest>();
		if(requestObject == null)
        {
            return true;
        }
        return requestObject.IsDone();
	}

	/// <summary>
	/// Gives None whenever the bundle or the object inside it is not tracked.
	/// </summary>
	public ResultCode CheckAssetBundleObject( string assetpath )
	{
		string assetname;
		string filename;
		divideAssetName( assetpath, out assetname, out filename );
		
		if( req2abc.ContainsKey( assetname ) )
		{
			BriterenAssetContents assetContents = req2abc[assetname];
			if(assetContents)
			{
				BriterenAssetObjectContents aoc = assetContents.GetAssetObjectContents( filename );
				if(aoc)
				{
					return aoc.resultCode;
				}
			}
		}
		return ResultCode.None;
	}

	public bool IsGameObject( string assetpath )
	{
		string assetname;
		string filename;
		divideAssetName( assetpath, out assetname, out filename );
		
		if( req2abc.ContainsKey( assetname ) )
		{
			BriterenAssetContents assetContents = req2abc[assetname];
			if(assetContents)
			{
				BriterenAssetObjectContents aoc = assetContents.GetAssetObjectContents( filename );
				if(aoc)
				{
					return aoc.isGameObject;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Adds a use without loading anything; false when the object is not tracked.
	/// </summary>
	public bool AddAssetBundleObjectCount( string assetpath )
	{
		string assetname;
		string filename;
		divideAssetName( assetpath, out assetname, out filename );
		
		if( req2abc.ContainsKey( assetname ) )
		{
			BriterenAssetContents assetContents = req2abc[assetname];
			if(assetContents)
			{
				BriterenAssetObjectContents aoc = assetContents.GetAssetObjectContents( filename );
				if(aoc)
				{
					aoc.AddUseCount();
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Gives null unless the object's state is Success. Each non-null result adds one use count,
	/// through getAssetBundleObject, and records the path on obj's request component, so every
	/// successful call should be paired with ReleaseAssetBundleObject.
	/// </summary>
	public UnityEngine.Object GetAssetBundleObject( GameObject obj, string assetpath )
	{
		BriterenAssetBundleRequest request = null;
		if(obj)
		{
			request = obj.GetComponent<BriterenAssetBundleRequest>();
			if( request == null )
				request = obj.AddComponent<BriterenAssetBundleRequest>();
		}

		UnityEngine.Object retObj = getAssetBundleObject( assetpath );
		if(retObj && request)
		{
			request.AddAssetRequest( assetpath );
		}
		return retObj;
	}

	/// <summary>
	/// Passes noDestroy true, so the bundle survives DestroyAllAssetBundle(false, ...).
	/// </summary>
	public bool LoadAssetBundle( string assetname )
	{
		return loadAssetBundle(assetname, true);
	}
	
	public IEnumerator WaitLoadAssetBundle( string assetname )
	{
		bool ret = LoadAssetBundle( assetname );
		if( !ret ) yield break;
		
		bool loop = true;
		while( loop )
		{
			ResultCode rcode = CheckAssetBundle( assetname );
			switch( rcode )
			{
			case ResultCode.Wait:
			case ResultCode.Download:
			case ResultCode.DownloadCollection:
				yield return new WaitForEndOfFrame();
				break;
			default:
				loop = false;
				break;
			}
		}
	}
	
	public ResultCode CheckAssetBundle( string assetname )
	{
		if( req2abc.ContainsKey( assetname ) )
		{
			BriterenAssetContents assetContents = req2abc[assetname];
			if(assetContents)
			{
				return assetContents.resultCode;
			}
		}
		return ResultCode.None;
	}

	public int GetProgressCount()
	{
		return ab2per.Count;
	}

	/// <summary>
	/// Drops one use count, then removes the path from obj's request list.
	/// </summary>
	public void ReleaseAssetBundleObject( GameObject obj, string assetpath )
	{
		releaseAssetBundleObject( assetpath );
		if(obj)
		{
			BriterenAssetBundleRequest request = obj.GetComponent<BriterenAssetBundleRequest>();
			if(request) request.DelAssetRequest( assetpath );
		}
	}

	/// <summary>
	/// Unlike the two-argument overload, obj is dereferenced without a null check, so callers must
	/// pass a live object.
	/// </summary>
	public void ReleaseAssetBundleObject( GameObject obj )
	{
		BriterenAssetBundleRequest request = obj.GetComponent<BriterenAssetBundleRequest>();
		if(request) request.DelAllAssetRequest();
	}
	
	/// <summary>
	/// Only the bundle's child GameObject is destroyed, after the current frame's updates; its
	/// req2abc entry stays.
	/// </summary>
	public void DestroyAssetBundle( string assetname )
	{
		if( req2abc.ContainsKey( assetname ) )
		{
			BriterenAssetContents assetContents = req2abc[assetname];
			GameObject obj = assetContents.gameObject;
			assetContents = null;
			Destroy(obj);
		}
	}

	/// <summary>
	/// With allDestroy every child goes; otherwise children whose BriterenAssetContents has
	/// dontDestroy are kept and children without that component are removed. req2abc is not cleared
	/// here.
	/// </summary>
	public void DestroyAllAssetBundle( bool allDestroy, bool cleanup )
	{
		ArrayList gos = new ArrayList();
		foreach (Transform child in transform)
		{
			if( allDestroy )
			{
				gos.Add( child.gameObject );
				continue;
			}
			
			BriterenAssetContents ac = child.GetComponent<BriterenAssetContents>();
			if(ac)
			{
				if(!ac.dontDestroy)
				{
					gos.Add( child.gameObject );
				}
			}
			else
			{
				gos.Add( child.gameObject );
			}
		}
		foreach( GameObject obj in gos )
		{
			Destroy(obj);
		}
		
		if( cleanup )
		{
			Cleanup();
		}
	}

	/// <summary>
	/// Waits for any list load and all progress entries to finish before tearing down, so nothing
	/// in flight writes into the cleared maps; Cleanup may run twice when cleanup is true.
	/// </summary>
	public IEnumerator WaitRestartPatchSystem( bool allDestroy, bool cleanup )
	{
		// 全ての反映が完了するまで待つ
		while( patchListResult == PatchListResult.Loading )
		{
			yield return new WaitForEndOfFrame();
		}
		// 全ての反映が完了するまで待つ
		while( GetProgressCount() > 0 )
		{
			yield return new WaitForEndOfFrame();
		}
		
		clearPatchList();
		DestroyAllAssetBundle( allDestroy, cleanup );
		yield return new WaitForSeconds( 0.1f );
		
		Cleanup();
		yield return new WaitForEndOfFrame();
	}

	public void Cleanup()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public void ResetDownloadCount()
	{
		totalDownloadCount = 0;
		completeDownloadCount = 0;
	}

	public void AddTotalDownloadCount()
	{
		totalDownloadCount++;
	}
	
	public void AddCompleteDownloadCount()
	{
		completeDownloadCount++;
	}
	
	public int GetTotalDownloadCount()
	{
		return totalDownloadCount;
	}
	
	public int GetCompleteDownloadCount()
	{
		return completeDownloadCount;
	}
	//----------------------------------------------------------------
	private bool loadAssetBundle( string assetname, bool noDestroy, bool endlessRetryFlag = false )
	{
		// Returns false only for a null or empty name. A tracked entry in an error state is
		// dropped from req2abc and rebuilt (its old GameObject is not destroyed here); a healthy
		// one is reused; otherwise a child GameObject named after the bundle is created and
		// registered before its load begins.
		if( string.IsNullOrEmpty(assetname) )
		{
			return false;
		}
		
		bool exists = req2abc.ContainsKey( assetname );
		if( exists )
		{
			BriterenAssetContents assetContents = req2abc[assetname];
			if( assetContents.IsError() )
			{
				unloadAssetBundle( assetname );
				exists = false;
			}
        }
		if( exists )
		{
			// The flag is only ever raised here, never cleared, so one LoadAssetBundle call
			// protects the bundle from later object-level loads that pass false.
			if(noDestroy)
			{
				BriterenAssetContents assetContents = req2abc[assetname];
				assetContents.dontDestroy = true;
			}
		}
		else
		{
			GameObject obj = new GameObject( assetname );
			obj.transform.parent = transform;
			BriterenAssetContents assetContents = obj.AddComponent<BriterenAssetContents>();
			assetContents.SetInfo( assetname, noDestroy, endlessRetryFlag );
			req2abc[assetname] = assetContents;
			assetContents.LoadAssetBundle();
		}
		
		return true;
	}

	/// <summary>
	/// Splits the path, rejects an empty bundle or file part (such as "ui:"), makes sure the bundle
	/// record exists without setting dontDestroy, then asks that record for the object.
	/// </summary>
	private bool loadAssetBundleObject( string assetpath, bool backgroundLoading, bool endlessRetryFlag = false )
	{
		string assetname;
		string filename;
		divideAssetName( assetpath, out assetname, out filename );
		
		if( string.IsNullOrEmpty(assetname) )
		{
			return false;
		}
		if( string.IsNullOrEmpty(filename) )
		{
			return false;
		}
		
		if( !loadAssetBundle( assetname, false, endlessRetryFlag ) )
		{
			Debug.LogError( "LoadAssetBundleObject() not found patch list!->" + assetpath );
			return false;
		}
		
		BriterenAssetContents assetContents = req2abc[assetname];
		assetContents.LoadAssetObject( filename, backgroundLoading );
		return true;
	}

	/// <summary>
	/// Same polling as WaitLoadAssetBundleObject but with no request component; loadingPatchList
	/// uses it for the version list.
	/// </summary>
	private IEnumerator waitLoadAssetBundleObject( string assetpath, bool backgroundLoading )
	{
		bool ret = loadAssetBundleObject( assetpath, backgroundLoading, false );
		if( !ret ) yield break;
		
		bool loop = true;
		while( loop )
		{
			ResultCode rcode = CheckAssetBundleObject( assetpath );
			switch( rcode )
			{
			case ResultCode.Wait:
			case ResultCode.Download:
			case ResultCode.DownloadCollection:
				yield return new WaitForEndOfFrame();
				break;
			default:
				loop = false;
				break;
			}
		}
	}
	
	/// <summary>
	/// Adds a use count on every successful call, including repeated calls for the same path.
	/// </summary>
	private UnityEngine.Object getAssetBundleObject( string assetpath )
	{
		ResultCode rcode = CheckAssetBundleObject( assetpath );
		if( rcode == ResultCode.Success )
		{
			string assetname;
			string filename;
			divideAssetName( assetpath, out assetname, out filename );
			
			if( req2abc.ContainsKey( assetname ) )
			{
				BriterenAssetContents assetContents = req2abc[assetname];
				if(assetContents)
				{
					BriterenAssetObjectContents aoc = assetContents.GetAssetObjectContents( filename );
					if(aoc)
					{
						aoc.AddUseCount();
						return aoc.loadObject;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Like getAssetBundleObject but returns the loaded text, also adding a use count.
	/// </summary>
	private string getAssetBundleText( string assetpath )
	{
		ResultCode rcode = CheckAssetBundleObject( assetpath );
		if( rcode == ResultCode.Success )
		{
			string assetname;
			string filename;
			divideAssetName( assetpath, out assetname, out filename );
			
			if( req2abc.ContainsKey( assetname ) )
			{
				BriterenAssetContents assetContents = req2abc[assetname];
				if(assetContents)
				{
					BriterenAssetObjectContents aoc = assetContents.GetAssetObjectContents( filename );
					if(aoc)
					{
						aoc.AddUseCount();
						return aoc.loadText;
					}
				}
			}
		}
		return null;
	}

	private void releaseAssetBundleObject( string assetpath )
	{
		string assetname;
		string filename;
		divideAssetName( assetpath, out assetname, out filename );

		unloadAssetBundleObject( assetname, filename );
	}

	/// <summary>
	/// Only forgets the record; its GameObject stays under this transform.
	/// </summary>
	public void unloadAssetBundle( string assetBundleName )
	{
		if( req2abc.ContainsKey( assetBundleName ) )
		{
			req2abc.Remove( assetBundleName );
		}
	}

	public void unloadAssetBundleObject( string aname, string fname )
	{
		if( req2abc.ContainsKey( aname ) )
		{
			BriterenAssetContents assetContents = req2abc[aname];
			if(assetContents)
			{
				BriterenAssetObjectContents aoc = assetContents.GetAssetObjectContents( fname );
				if(aoc)
				{
					aoc.DelUseCount();
				}
			}
		}
	}

	// 全ての処理を停止して、初期化
	public void AllCancelAndClear()
	{
		// StopAllCoroutines stops only coroutines started on this component, such as list loading
		// and delayed progress removal; coroutines running on the destroyed children stop with
		// their GameObjects.
		isRetryDialog = false;
		isRetryFlag = false;
		
		// 全てのコルーチンを停止
		StopAllCoroutines();
		// 全てのアセットを破棄
		DestroyAllAssetBundle( true, true );
		// アセット情報を初期化
		req2abc.Clear();
		// 進捗情報を初期化
		ab2per.Clear();
	}

	/// <summary>
	/// Sends false to the named method; DontRequireReceiver means a missing method raises no error.
	/// </summary>
	private void restartGame()
	{
		if( GameRestartNotifyObject && !string.IsNullOrEmpty(GameRestartNotifyFunctionName) )
		{
			GameRestartNotifyObject.SendMessage( GameRestartNotifyFunctionName, false, SendMessageOptions.DontRequireReceiver );
		}
	}





	public void IncLoadingAssetBundleCount()
	{
		loadingAssetBundleCount++;
	}

	public void DecLoadingAssetBundleCount()
	{
		loadingAssetBundleCount--;
	}

	public int GetLoadingAssetBundleCount()
	{
		return loadingAssetBundleCount;
	}

	public bool IsMaxLoadingAssetBundleCount()
	{
		return ( loadingAssetBundleCount >= maxLoadingAssetBundleCount );
	}

	public void IncLoadingAssetBundleObjectCount()
	{
		loadingAssetBundleObjectCount++;
	}

	public void DecLoadingAssetBundleObjectCount()
	{
		loadingAssetBundleObjectCount--;
	}

	public int GetLoadingAssetBundleObjectCount()
	{
		return loadingAssetBundleObjectCount;
	}

	public bool IsMaxLoadingAssetBundleObjectCount()
	{
		return ( loadingAssetBundleObjectCount >= maxLoadingAssetBundleObjectCount );
	}

	/// <summary>
	/// Builds a download address as base + platform folder + version suffix + "/" + name. For
	/// example, DebugCompany, isTegra false, AndroidVersionName "_v2" and a listed name "texture"
	/// give "&lt;base&gt;android_v2/texture.csv?&lt;random&gt;". EditorDebug points at
	/// "android_output" under Application.dataPath with no suffix or query; an unknown urlType
	/// returns null.
	/// </summary>
	public string GetPlatformPath( string fname )
	{
		string basePath = null;
		string useUnityVersion = string.Empty;
		switch( urlType )
		{
		case UrlType.Sale:
			basePath = SaleUrl;
			break;
		case UrlType.AppleStore:
			basePath = AppleStoreUrl;
			break;
		case UrlType.DebugCompany:
			basePath = DebugCompanyUrl;
			break;
		case UrlType.BriterenDebug:
			basePath = BriterenDebugUrl;
			break;
		case UrlType.LocalDebug:
			basePath = LocalDebugUrl;
			break;
		case UrlType.EditorDebug:
			basePath = "file:///" + Application.dataPath + "/Editor/AssetBundle/";
			useUnityVersion = "_output";
			break;
		default:
			return null;
		}
		
		if( isTegra )
		{
			basePath += "tegra" + useUnityVersion;
			if( urlType != UrlType.EditorDebug ) basePath += TegraVersionName;
		}
		else
		{
			basePath += "android" + useUnityVersion;
			if( urlType != UrlType.EditorDebug ) basePath += AndroidVersionName;
		}
		basePath = basePath + "/" + fname;
		if( file2version.ContainsKey( fname ) )
		{
			basePath += ".csv";
		}
		switch( urlType )
		{
		case UrlType.Sale:
		case UrlType.AppleStore:
		case UrlType.DebugCompany:
		case UrlType.BriterenDebug:
			// The integer overload excludes its upper bound, giving 0 to 599999999 and a different
			// query string on each call for the four remote types; LocalDebug and EditorDebug get
			// none.
			int rnd = Random.Range(0, 600000000);
			basePath += "?"+rnd;
			break;
		}
		
		return basePath;
	}

	/// <summary>
	/// Points at the pre-installed copy under StreamingAssets, for example
	/// "&lt;streamingAssetsPath&gt;/PreInstallAssetBundle/android_output/texture.csv" for a listed
	/// "texture".
	/// </summary>
	public string GetResourcePath( string fname )
	{
		string basePath = "PreInstallAssetBundle/";
		if( isTegra )
		{
			basePath += "tegra_output";
		}
		else
		{
			basePath += "android_output";
		}
		basePath = Application.streamingAssetsPath + "/" + basePath + "/" + fname;
		// Adds a file scheme only when the path has none, leaving platforms whose streaming path
		// already has a scheme unchanged.
		if( !basePath.Contains( "://" ) )
		{
			basePath = "file:///" + basePath;
		}
		if( file2version.ContainsKey( fname ) )
		{
			basePath += ".csv";
		}
		return basePath;
	}
	
	public bool ComparePatchListFileName( string fname )
	{
		return ( fname.CompareTo(PATCH_LIST_FNAME) == 0 );
	}
	
	/// <summary>
	/// Overwrites any earlier value for the same name.
	/// </summary>
	public void SetProgress( string assetname, float per )
	{
		ab2per[assetname] = per;
	}
	
	/// <summary>
	/// Waits for the end of the frame before queuing the name; Update on the following frame
	/// removes it.
	/// </summary>
	public void DelProgress( string assetname )
	{
		StartCoroutine( delProgressDelay( assetname ) );
	}
	
	private IEnumerator delProgressDelay( string assetname )
	{
		yield return new WaitForEndOfFrame();
		delProgressNames.Add( assetname );
	}
	
	// デバッグ用進捗状況表示
	public void DispProgressList()
	{
		foreach( string assetname in ab2per.Keys )
		{
			Debug.Log( "progress->" + assetname );
		}
	}
	
	// 通信エラー時にダイアログを表示する（リトライＯＫ、処理中断）
	public IEnumerator DispRetryDialog()
	{
		// Only waits on the flag; dialogMessage or AllCancelAndClear must clear it to end the
		// wait.
		isRetryDialog = true;
		while( isRetryDialog )
		{
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// SYSTEM_OK ends the wait and sets the retry flag; any other type calls restartGame and leaves
	/// isRetryDialog set, so a DispRetryDialog wait keeps waiting.
	/// </summary>
	private void dialogMessage(BriterenBattle.CallBackType Type)
	{
		if(Type == BriterenBattle.CallBackType.SYSTEM_OK)
		{
			isRetryFlag = true;
			isRetryDialog = false;
		}
		else
		{
			restartGame();
		}
	}
	
	// リトライ指示が来たらtrueを返す
	public bool IsRetry()
	{
		// Set only by dialogMessage and cleared only by AllCancelAndClear in this class.
		return isRetryFlag;
	}

	public void SaveErrorException()
	{
		PlayerPrefs.SetInt(PATCH_EXCEPTION_SAVE_KEY, 1);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Order matters: the network list fills file2version and the network versions first, the
	/// pre-installed list is then compared against them, and the saved list is merged last because
	/// it checks against versions the resource pass stores.
	/// </summary>
	private IEnumerator loadingPatchList()
	{
		file2version.Clear();
		file2loc.Clear();
		patchListResult = PatchListResult.Loading;
		ChangeMinorVersion = false;
		
		bool networkPatchListSuccess = false;
		yield return StartCoroutine( waitLoadAssetBundleObject( PATCH_LIST_FNAME, false ) );
		string txt = getAssetBundleText( PATCH_LIST_FNAME );
		if( !string.IsNullOrEmpty(txt) )
		{
			analizeNetworkPatchList( txt );
			networkPatchListSuccess = true;
		}
		else
		{
			Debug.LogWarning( "loadPatchList() error. no text file->version_info.txt" );
			networkPatchListSuccess = false;
		}
		// Frees the list bundle's GameObject once its text has been read.
		DestroyAssetBundle( PATCH_LIST_FNAME );
		
		if( !noNetworkError && !networkPatchListSuccess )
		{
			patchListResult = PatchListResult.ErrorEncode;
			yield break;
		}
		
		if( loadingResourcePatchList )
		{
			string rpath = GetResourcePath( PATCH_LIST_FNAME );
			WWW www = new WWW( rpath );
			// No timeout applies to this read, unlike the five-second limit in
			// loadingCheckNewPatchList.
			yield return www;
			if( www.error == null && !string.IsNullOrEmpty(www.text) )
			{
				analizeResoucePatchList( www.text );
				patchListResult = PatchListResult.Success;
			}
			else
			{
				Debug.LogError( "loadPatchList() error. (ResourceList) no text file->version_info.txt" );
				patchListResult = PatchListResult.ErrorEncode;
			}
		}
		else
		{
			patchListResult = PatchListResult.Success;
		}

		// The saved copy is used only when the network list failed and the resource step succeeded
		// or was skipped.
		if( patchListResult == PatchListResult.Success && !networkPatchListSuccess ) 
		{
			analizeLocalPatchList();
		}
	}
	
	private void clearPatchList()
	{
		file2version.Clear();
		file2loc.Clear();
		patchListResult = PatchListResult.Wait;
	}
	
	/// <summary>
	/// If the Unity or major version strings differ from the network ones, every file already in
	/// the network list stays Network. Otherwise such a file becomes Resource only when marked R or
	/// C and its network version is not higher than the resource one, while file2version keeps the
	/// network number. For example, network texture 3 against resource texture 3 marked R gives
	/// Resource; a network 4 gives Network. Files only in this list take its version, with C turned
	/// into Resource.
	/// </summary>
	private void analizeResoucePatchList( string txt )
	{
		// txtの書式
		// UnityVersion:3.4.0,MajorVersion:1,MinorVersion:0,amount.unity3d:1,texture.unity3d:1,texture.unity3d.csv:1,
		
		// バージョン情報の取得
		string unityVersion = "0";
		string majorVersion = "0";
		string minorVersion = "0";
		
		Dictionary<string, int> f2v = new Dictionary<string, int>();
		Dictionary<string, PatchLocation> f2l = new Dictionary<string, PatchLocation>();
		// 解析
		analizePatchList( txt, out unityVersion,
		                   out majorVersion,
		                   out minorVersion,
		                   ref f2v,
		                   ref f2l );
		
		// ネットワークリストとリソースリストの比較
		bool resourceUpdate = false;	// リソース側がバージョンアップしていればtrue
		ResouceUnityVersion = unityVersion;
		ResouceMajorVersion = majorVersion;
		if( unityVersion.CompareTo( networkUnityVersion ) != 0 )
		{
			// UnityVersionが違うなら無条件にUnityVersionの新しいとみなす
			resourceUpdate = true;
		}
		else
		{
			// MajorVerisonが違うなら無条件にMajorVerisonの新しいとみなす
			if( majorVersion.CompareTo( networkMajorVersion ) != 0 )
			{
				resourceUpdate = true;
			}
		}
		
		// 解析した情報と、キャッシュデータのバージョン情報を元に、リソースの場所を修正する
		foreach( string fname in f2v.Keys )
		{
			// リソース情報と確認
			PatchLocation loc = f2l[fname];
			
			// ネットワークリストにないか、バージョンアップしていれば、リソースを有効にする
			if( file2version.ContainsKey(fname) )
			{
				bool useResource = true;
				if( !resourceUpdate )
				{
					// ネットワークのリストにあり、マイナーバージョンアップされていないか、共通リソースは
					// バージョンをチェックする
					if( loc == PatchLocation.Resource || loc == PatchLocation.Common )
					{
						if( file2version[fname] > f2v[fname] )
						{
							useResource = true;
						}
						else
						{
							useResource = false;
						}
					}
				}
				if( useResource )
				{
					file2loc[fname] = PatchLocation.Network;
				}
				else
				{
					file2loc[fname] = PatchLocation.Resource;
				}
			}
			else
			{
				// ネットワークリストになければ無条件でリソースを利用する
				file2version[fname] = f2v[fname];
				
				// Commonの場合は、リソースにして、有効にする
				if( loc == PatchLocation.Common )
				{
					loc = PatchLocation.Resource;
				}
				file2loc[fname] = loc;
			}
		}
	}
	
	/// <summary>
	/// Both modes overwrite the network version fields. In normal mode the list fills file2version
	/// and file2loc directly and the saved versions in PlayerPrefs are updated; in check mode it is
	/// parsed into throwaway maps and only ChangeMinorVersion is set.
	/// </summary>
	private void analizeNetworkPatchList( string txt, bool newVersionCheck = false )
	{
		// txtの書式
		// UnityVersion:3.4.0,MajorVersion:1,MinorVersion:0,amount.unity3d:1,texture.unity3d:1,texture.unity3d.csv:1,
		
		// ネットワークリストとキャッシュデータのバージョン情報
		networkUnityVersion = "0";
		networkMajorVersion = "0";
		networkMinorVersion = "0";
		string baseUnityVersion = PlayerPrefs.GetString( "UnityVersion", "none" );
		string baseMajorVersion = PlayerPrefs.GetString( "MajorVersion", "none" );
		string baseMinorVersion = PlayerPrefs.GetString( "MinorVersion", "none" );
		
		// バージョンアップチェックがfalseなら
		if( !newVersionCheck )
		{
			// バージョン情報の取得と解析
			analizePatchList( txt, out networkUnityVersion,
			                   out networkMajorVersion,
			                   out networkMinorVersion,
			                   ref file2version,
			                   ref file2loc );
			
			// ネットワークリストのバージョンに比較
			if( networkMinorVersion.CompareTo( baseMinorVersion ) != 0 &&
			    networkMajorVersion.CompareTo( baseMajorVersion ) == 0 )
			{
				// マイナーバージョン更新
				PlayerPrefs.SetString( "MinorVersion", networkMinorVersion );
			}
			// With no saved versions the defaults "none" differ, so the first successful run also
			// cleans the cache and stores all three.
			if( networkUnityVersion.CompareTo( baseUnityVersion ) != 0 || networkMajorVersion.CompareTo( baseMajorVersion ) != 0 )
			{
				// メジャーバージョン更新
				// （キャッシュデータを削除して新しい情報を記録する）
				Caching.CleanCache();
				PlayerPrefs.SetString( "UnityVersion", networkUnityVersion );
				PlayerPrefs.SetString( "MajorVersion", networkMajorVersion );
				PlayerPrefs.SetString( "MinorVersion", networkMinorVersion );
			}
			
			// Stores the raw list so analizeLocalPatchList can reuse it when a later network read
			// fails.
			PlayerPrefs.SetString( "VersionText", txt );
			PlayerPrefs.Save();
		}
		else
		{
			// 新しいバージョンがないかを確認
			// 解析に使うデータは、loadingCheckNewPatchList()を利用する
			Dictionary<string, int> f2v = new Dictionary<string, int>();
			Dictionary<string, PatchLocation> f2l = new Dictionary<string, PatchLocation>();
			// バージョン情報の取得と解析
			analizePatchList( txt, out networkUnityVersion,
			                   out networkMajorVersion,
			                   out networkMinorVersion,
			                   ref f2v,
			                   ref f2l );

			// ネットワークのバージョンがキャッシュデータのバージョンに比較
			if( networkMinorVersion.CompareTo( baseMinorVersion ) != 0 &&
			    networkMajorVersion.CompareTo( baseMajorVersion ) == 0 )
			{
				// マイナーバージョン更新
				ChangeMinorVersion = true;
			}
			else
			{
				if( networkUnityVersion.CompareTo( baseUnityVersion ) != 0 ||
				    networkMajorVersion.CompareTo( baseMajorVersion ) != 0 )
				{
					// メジャーバージョン更新
					ChangeMinorVersion = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Splits on commas, spaces and newlines, and each token must split into exactly three ':'
	/// parts or it is skipped. For the three version keys only the second part is used; for files
	/// the second part is an integer version and the third a location letter. For example,
	/// "texture.unity3d:4:R" stores key "texture", version 4, Resource (Network when
	/// debugNetworkOnly is set).
	/// </summary>
	private void analizePatchList( string txt,
	                               out string unityVersion,
	                               out string majorVersion,
	                               out string minorVersion,
	                               ref Dictionary<string, int> f2v,
	                               ref Dictionary<string, PatchLocation> f2l )
	{
		// バージョン情報の取得
		unityVersion = "0";
		majorVersion = "0";
		minorVersion = "0";
		
		// 情報の解析
		string[] inAssetBundleList = txt.Split(new char[]{',',' ','\n'});
		foreach( string abstr in inAssetBundleList )
		{
			string[] tmp = abstr.Split(new char[]{':'});
			if(tmp.Length == 3 )
			{
				if( tmp[0].CompareTo("UnityVersion") == 0 )
				{
					unityVersion = tmp[1];
				}
				else if( tmp[0].CompareTo("MajorVersion") == 0 )
				{
					majorVersion = tmp[1];
				}
				else if( tmp[0].CompareTo("MinorVersion") == 0 )
				{
					minorVersion = tmp[1];
				}
				else
				{
					// Only the last extension is removed, so "texture.unity3d.csv" becomes
					// "texture.unity3d", a separate key from "texture".
					string fname = System.IO.Path.GetFileNameWithoutExtension( tmp[0] );
					// The first entry for a name wins; later duplicates are logged and skipped.
					if( f2v.ContainsKey(fname) )
					{
						Debug.LogWarning( "file2version file is found!? ->" + fname );
						continue;
					}
					try
					{
						// A non-integer version throws before either map is written, so the file
						// is left out of both and they keep matching keys.
						int fversion = int.Parse(tmp[1]);
						f2v[fname] = fversion;

						PatchLocation floc;
						if( tmp[2].CompareTo("N") == 0 )
						{
							floc = PatchLocation.Network;
						}
						else if( tmp[2].CompareTo("R") == 0 )
						{
							if( !debugNetworkOnly )
							{
								floc = PatchLocation.Resource;
							}
							else
							{
								floc = PatchLocation.Network;
							}
						}
						else if( tmp[2].CompareTo("C") == 0 )
						{
							if( !debugNetworkOnly )
							{
								floc = PatchLocation.Common;
							}
							else
							{
								floc = PatchLocation.Network;
							}
						}
						else
						{
							// An unknown location letter gives None.
							floc = PatchLocation.None;
						}
						f2l[fname] = floc;
					}
					catch(System.Exception e)
					{
						Debug.LogError( e );
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Reuses the list saved by the last successful network parse, but only when its Unity and
	/// major versions match the pre-installed list.
	/// </summary>
	private void analizeLocalPatchList()
	{
		string localVersionText = PlayerPrefs.GetString( "VersionText", string.Empty );
		if(string.IsNullOrEmpty(localVersionText))
		{
			return;
		}
		
		// ローカルリストとキャッシュデータのバージョン情報
		string unityVersion = "0";
		string majorVersion = "0";
		string minorVersion = "0";
		
		Dictionary<string, int> f2v = new Dictionary<string, int>();
		Dictionary<string, PatchLocation> f2l = new Dictionary<string, PatchLocation>();
		analizePatchList( localVersionText, out unityVersion, out majorVersion, out minorVersion, ref f2v, ref f2l );
		
		// ネットワークリストとローカルリストの比較
		if( unityVersion.CompareTo(ResouceUnityVersion) != 0 || majorVersion.CompareTo(ResouceMajorVersion) != 0 )
		{
			// リソースリストのバージョンより古い場合は、キャッシュは無効
			// リソース側がアップデートされていることが考えられる。
			return;
		}
		
		// 解析した情報と、リソース情報のバージョン（比較的新しい方）を、ネットワーク情報で上書き
		foreach( string fname in f2v.Keys )
		{
			// ローカル情報として保存されているマイナーバージョンを比較する
			PatchLocation loc = f2l[fname];
			if( file2version.ContainsKey(fname) )
			{
				// A saved version replaces a known one only if it is higher and that version is
				// already in Unity's cache for the file's address; for example, resource 3 and
				// saved 5 with 5 cached gives 5 from Network, otherwise 3 stays.
				if( f2v[fname] <= file2version[fname] )
				{
					continue;
				}
				
				// キャッシュが有効であれば、ローカル情報をネットワーク情報として、リソース情報を上書きする
				string path = GetPlatformPath( fname );
				if( !Caching.IsVersionCached( path, f2v[fname] ) )
				{
					continue;
				}
				file2version[fname] = f2v[fname];
				file2loc[fname] = PatchLocation.Network;
			}
			else
			{
				// ローカルリストのみにある場合は無条件でネットワーク情報として、リソース情報に上書きする
				file2version[fname] = f2v[fname];
				// Files known only from the saved list are added as Network without a cache check.
				file2loc[fname] = PatchLocation.Network;
			}
		}
	}
	
	/// <summary>
	/// Text before the first ':' is the bundle name and text after it the file name; further parts
	/// are ignored and with no ':' both are the same. For example, "ui:icons:x" gives "ui" and
	/// "icons".
	/// </summary>
	private void divideAssetName( string assetpath, out string assetname, out string filename )
	{
		string[] names = assetpath.Split(new char[]{':'});
		assetname = names[0];
		filename = assetname;
		if( names.Length > 1 )
		{
			filename = names[1];
		}
	}
	
	/// <summary>
	/// Gives the collection component only for GameObjects; any other object type gives null.
	/// </summary>
	private BriterenAssetBundleCollection getAssetBundleCollection( UnityEngine.Object obj )
	{
		if( obj is GameObject )
		{
			GameObject gObj = obj as GameObject;
			return gObj.GetComponent<BriterenAssetBundleCollection>();
		}
		return null;
	}
	
	/// <summary>
	/// Shows the first entry whose progress is at least 0.01, or the first key if none is. GUI
	/// calls need an OnGUI context and ab2per must be non-empty. For example, a screen 800 wide at
	/// 0.5 draws a bar 395 wide starting 5 in, inside a box 10 tall.
	/// </summary>
	private void updateProgressBar()
	{
		string assetname = null;
		foreach( string key in ab2per.Keys )
		{
			if( assetname == null )
			{
				assetname = key;
			}
			
			float val = ab2per[key];
			if( val >= 0.01f )
			{
				assetname = key;
				break;
			}
		}
		float per = ab2per[assetname];
		
		float boxW = Screen.width;
		float pad = 1.0f;
		float boxH = 8.0f;
		
		GUI.Box( new Rect(0, 0, boxW, boxH + pad * 2 ), string.Empty );
		if( per > 0.01f )
		{
			float drawW = boxW - 10.0f;
			float dispW = per * drawW;
			GUI.DrawTexture( new Rect( 5.0f, pad, dispW, boxH ), loadProgressTexture, ScaleMode.StretchToFill, false );
		}
	}

	/* リロード */
	public void ReloadAssetBundleProcess()
	{
		// Does nothing until the list has loaded successfully; starting by name lets the coroutine
		// be stopped by name.
		if( patchListResult != PatchListResult.Success )
		{
			return;
		}
		
		StartCoroutine( "LoadAssetBundleProcess" );
	}
	
	private IEnumerator LoadAssetBundleProcess()
	{
		CheckPathList = true;
		
		StopCoroutine( "loadingCheckNewPatchList" );
		// The started coroutine sets CheckPathListLoading before its first yield, so the loop
		// below sees it already true and waits.
		StartCoroutine( "loadingCheckNewPatchList" );
		while( CheckPathListLoading )
		{
			yield return new WaitForEndOfFrame();
		}
		
		CheckPathList = false;
	}
	
	/// <summary>
	/// False until the list load succeeds; true for names not in the list and for files served as
	/// Resource; otherwise Unity's cache is asked about the file's address at its listed version.
	/// </summary>
	public bool ChashCheck( string path )
	{
		if( patchListResult != PatchListResult.Success )
		{
			return false;
		}
		// 存在しないパスはキャッシュがある
		if( !file2version.ContainsKey(path) )
		{
			return true;
		}
		
		// リソース側のデータであれば正しいキャッシュがある
		if( file2loc.ContainsKey( path ) && file2loc[path] == PatchLocation.Resource )
		{
			return true;
		}
		string url = GetPlatformPath( path );
		return Caching.IsVersionCached( url, file2version[path] );
	}
	
	/// <summary>
	/// Gives the download five seconds, checked once per frame; on success the text is parsed in
	/// check mode, which only sets ChangeMinorVersion, and on timeout or error the request is
	/// disposed.
	/// </summary>
	private IEnumerator loadingCheckNewPatchList()
	{
		CheckPathListLoading = true;
		string url = GetPlatformPath( PATCH_LIST_FNAME );
		WWW www = new WWW( url );
		float timeOutTime = Time.time + 5.0f;
		bool isTimeout = false;
		while(!www.isDone)
		{
			if( Time.time > timeOutTime )
			{
				isTimeout = true;
				break;
			}
			yield return new WaitForEndOfFrame(); 
		}
		if( !isTimeout && www.error == null )
		{
			if(www.text != null)
			{
				analizeNetworkPatchList( www.text, true );
			}
		}
		else
		{
			www.Dispose();
			www = null;
		}
		
		CheckPathListLoading = false;
	}

	/// <summary>
	/// In this class patchListResult is Wait before any load and after clearPatchList, Loading
	/// while loadingPatchList runs, and then Success or ErrorEncode.
	/// </summary>
	public enum PatchListResult
	{
		Wait,
		Loading,
		Success,
		ErrorNetwork,
		ErrorEncode,
		ErrorApplicationVersion,
		ErrorResource,
		ErrorResouceEncode,
	}
	
	/// <summary>
	/// Network, Resource and Common come from the letters N, R and C in a list entry; None marks
	/// any other letter.
	/// </summary>
	public enum PatchLocation
	{
		Network,
		Resource,
		Common,
		None,
	}
	
	/// <summary>
	/// Wait, Download and DownloadCollection count as in progress in the wait loops; None is
	/// returned for paths that are not tracked.
	/// </summary>
	public enum ResultCode
	{
		Wait,
		Download,			
		DownloadCollection,
		Success,
		ErrorUrl,
		ErrorTimeOut,
		ErrorResource,
		ErrorABVersion,
		ErrorNoAssetBundle,
		ErrorPatchList,
		ErrorLoading,
		ErrorException,
		None,
	}

	/// <summary>
	/// Selects which base address GetPlatformPath uses; EditorDebug builds a local path instead.
	/// </summary>
	public enum UrlType
	{
		Sale,
		AppleStore,
		DebugCompany,
		BriterenDebug,
		LocalDebug,
		EditorDebug,
	}
}
