/*
 * Loads each table named in TableNames, one per frame, from Resources or from the patch asset
 * bundle, decodes its JSON into nested Hashtables and keeps it by name. InitLoadDataTableManager
 * clears the previous tables and starts the coroutine; callers wait for FinAllLoad before
 * GetTable, which returns null for a table not loaded yet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// データテーブル管理.
// 各テーブルは JSON のオブジェクト { "行ID": { "列名": 値, ... }, ... } で、Resources/Table/テーブル名
// (BriterenPatchManager.UseTableDataFromAssetBundle の時はアセットバンドル "DataTable" のテーブル名) から読む.
// GetTable は 行ID -> (列名 -> 値) の Hashtable を返す. 数値は int (小数は double).
public class BriterenDataTableManager : MonoBehaviour
{
	public const string ResourcePath = "Table/";
	public const string AssetBundleName = "DataTable";

	// LibraryManager が読むテーブル
	public static readonly string[] TableNames =
	{
		"LanguageTable", "PopUpTable", "ShopTable", "VIPDataTable", "TutorialDataTable", "SNSFeedTable", "MissionTable",
		"AvatarBodyTable", "AvatarHeadTable", "AvatarEquipmentTable", "AvatarNameTable",
		"EventTable", "EnemyTable", "GenerateFloorTable", "HelpTable",
		"MonsterTable1", "MonsterTable2", "MonsterTable3", "MonsterTable4", "MonsterTable5", "MonsterNameTable",
		"MonsterSkillTable", "MonsterEggTable", "PetTowerDataTable", "PetEnemyDataTable", "SkillsForShiftUser",
		"URLSchemeTable", "URLSchemeFwdTable",
	};

	private static BriterenDataTableManager instance = null;
	/// <summary>
	/// Returns the cached component, else one found in the scene, else a new one; Awake then sets
	/// instance and keeps the object across scene loads.
	/// </summary>
	public static BriterenDataTableManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(BriterenDataTableManager)) as BriterenDataTableManager;
				if (instance == null)
				{
					instance = new GameObject("BriterenDataTableManager").AddComponent<BriterenDataTableManager>();
				}
			}
			return instance;
		}
	}

	private Dictionary<string, Hashtable> tables = new Dictionary<string, Hashtable>();

	/// <summary>
	/// False from InitLoadDataTableManager until the last table is stored.
	/// </summary>
	public bool FinAllLoad { get; private set; }

	// 0～1
	public float LoadProgress { get; private set; }

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void InitLoadDataTableManager()
	{
		FinAllLoad = false;
		LoadProgress = 0.0f;
		tables.Clear();
		StartCoroutine(LoadAllTables());
	}

	private IEnumerator LoadAllTables()
	{
		BriterenPatchManager patch = BriterenPatchManager.Instance;
		// The source is chosen once per load; without a patch manager every table comes from
		// Resources.
		bool fromAssetBundle = (patch != null && patch.UseTableDataFromAssetBundle);

		for (int i = 0; i < TableNames.Length; i++)
		{
			string name = TableNames[i];
			TextAsset text = null;
			if (fromAssetBundle)
			{
				string path = AssetBundleName + ":" + name;
				// Each table is requested under this component's GameObject and polled once per
				// frame until the patch manager reports it done.
				patch.LoadAssetBundleObject(gameObject, path, false, true);
				while (!patch.IsDoneAssetBundleObject(path))
				{
					yield return new WaitForEndOfFrame();
				}
				text = patch.GetAssetBundleObject(gameObject, path) as TextAsset;
			}
			else
			{
				text = Resources.Load(ResourcePath + name, typeof(TextAsset)) as TextAsset;
			}

			if (text != null)
			{
				// JSON whose root is not an object is stored as null; text that is not valid JSON
				// throws out of the coroutine, leaving FinAllLoad false.
				tables[name] = BriterenJsonDecoder.JsonDecode(text.text) as Hashtable;
			}
			else
			{
				Debug.LogError("Missing DataTable: " + name);
				// A missing table is stored empty, so a library reading it loads no rows instead
				// of failing on null.
				tables[name] = new Hashtable();
			}

			// After the 7th of the 28 tables the progress is 0.25.
			LoadProgress = (float)(i + 1) / TableNames.Length;
			yield return null;
		}

		FinAllLoad = true;
	}

	public Hashtable GetTable(string name)
	{
		Hashtable table = null;
		tables.TryGetValue(name, out table);
		return table;
	}
}
