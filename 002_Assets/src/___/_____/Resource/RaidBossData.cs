/*
 * Holds one raid boss row: id, prefab id, names in three languages, life and four industry values.
 * GetName picks the name for the current language. exp is a public field with no property.
 */
using UnityEngine;

// レイドボスデータクラス
public class RaidBossData
{
	private	int				         id;  //  ID 10000 プルデラ
	private	int				prefabId;  //  プレハブのID
	private	string		        nameJp;  //  名前（日本語版読み） プルデラ
	private	string		        nameEn;  //  名前（英語版読み） Puldera
    /// <summary>
    /// Read by GetName for Korean; an unset value stays null.
    /// </summary>
    private string              nameKr;  //  名前（韓国語版読み） ぷるでら
	private	int				       life;   //  HP化
	private	int				       food;   //  食属性
	private	int			     entertainment;  //  エンタ属性
	private	int			        service;  //  サービス属性
	private	int			         retail;  //  小売属性
	/// <summary>
	/// Public with no property, unlike the other fields, so callers use it directly.
	/// </summary>
	public	int				        exp;  //  経験値
	
    // #ID 10000 プルデラ.
    public int Id
    {
        get { return id; }
        set { id = value; }
    }
    // #プレハブのID.
    public int PrefabId
    {
        get { return prefabId; }
        set { prefabId = value; }
    }
    // #名前（日本語版読み） プルデラ.
    public string NameJp
    {
        get { return nameJp; }
        set { nameJp = value; }
    }
    // #名前（英語版読み） Puldera.
    public string NameEn
    {
        get { return nameEn; }
        set { nameEn = value; }
    }
    // #名前（韓国語版読み）.
    public string NameKr {
        get { return nameKr; }
        set { nameKr = value; }
    }
    // #HP化.
    public int Life
    {
        get { return life; }
        set { life = value; }
    }
    // #食属性.
    public int Food
    {
        get { return food; }
        set { food = value; }
    }
    // #エンタ属性.
    public int Entertainment
    {
        get { return entertainment; }
        set { entertainment = value; }
    }
    // #サービス属性.
    public int Service
    {
        get { return service; }
        set { service = value; }
    }
    // #小売属性.
    public int Retail
    {
        get { return retail; }
        set { retail = value; }
    }

    public string GetName() {
        // Japanese is checked before Korean; every other language falls back to the English name.
        if (LibraryManager.IsJapaneseLanguage()) {
            return nameJp;
        }
        else if (LibraryManager.IsKoreanLanguage()) {
            return nameKr;
        }
        else {
            return nameEn;
        }
    }
}
