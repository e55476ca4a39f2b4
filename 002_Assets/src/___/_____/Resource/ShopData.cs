/*
 * Describes one shop type: four items, names in three languages with a second form of each, a
 * color, a threshold, and helpers for price, time, image and label names. As a struct, copies
 * share the itemData array, so SetItemData through any copy changes the items every copy sees.
 * default(ShopData) has a null itemData until the constructor runs. Cost grows by 15 per level
 * above 1, and time and price derive from that cost through GameParameter values. Indexes outside
 * 0..3 make most helpers return -1, "None" or "none" rather than throw.
 */
using UnityEngine;

// 業態データ
public struct ShopData
{
	public string		id;
	private int   industryType; // 業態
	private Color industryColor;// 業態ごさまの文字色
    public string nameJp;
    public string nameEn;
    public string nameKr;
    public string nameJp2;
    public string nameEn2;
    public string nameKr2;
	public int    threshold; // どの程度の出力で施設Level1にするか（数値データは0.5の場合、５で記入する）
	public bool  isDelete;   // 削除フラグ
    // アイテムデータ
    private ItemData[] itemData;   // アイテムデータ
    
    // Atlasで切り替える際の名前
    public string spriteCollectionName;
    
	// コンストラクタ
	// _id ： ID
	public ShopData(string _id){

		// ID
		id = _id;
        // アイテムデータ
        itemData = new ItemData[4];
        // Each of the four items starts with the shop's own id.
        for( int i = 0; i < 4; i++ ){
            itemData[i] = new ItemData(id);
        }
		// 業態
		industryType = -1;
		// 色
		industryColor = Color.white;
		// 名前("日本語版読み、英語版")
		nameJp  = string.Empty;
		nameEn  = string.Empty;
        nameKr  = string.Empty;
		// 名前("日本語版読み、英語版")※反転表示
		nameJp2  = string.Empty;
		nameEn2  = string.Empty;
        nameKr2  = string.Empty;
		// どの程度の出力で散財Level1にするか（数値データは0.5の場合、５で記入する）
		threshold = 0;
        // 画像リソース名
        spriteCollectionName = string.Empty;
		// 削除フラグ
		isDelete = true;

	}//<<constractor

    // ロードしたデータ書き込み系 ==============================
	// アイテムデータ
	public ItemData SetItemData(	int	   index,
                          			string _id,
                          			string _nameJp,
                          			string _nameEn,
                           			string _nameKr,
                          			int	_cost ){
        // No bounds check here, so an index outside 0..3 throws IndexOutOfRangeException.
        itemData[index].Id =    _id;
		itemData[index].NameJp =   _nameJp;
		itemData[index].NameEn =   _nameEn;
		itemData[index].NameKr =   _nameKr;
		itemData[index].Cost =     _cost;
        return itemData[index];
	}

    // プロパティ ==============================
    // 業態
    public int IndustryType{
        get{ return industryType; }
        set{ industryType = value; }
    }
    // 色
    public Color IndustryColor{
        get{ return industryColor; }
        set{ industryColor = value; }
    }

    // ゲームテーブル データ参照系 ==============================
	// アイテムデータ参照
	public ItemData GetItemData(int index){
		// Also unchecked; the same 0..3 index range applies.
		return itemData[index];
	}

	public string GetName(int dim)
	{
	    // An even dim selects the primary names and an odd dim the second form. Since C# gives -1
	    // % 2 == -1, negative odd values also pick the second form.
	    bool nm = (dim%2 == 0)?true:false;
	    if (LibraryManager.IsJapaneseLanguage()) {
	        if (nm == true) return nameJp;
	        else            return nameJp2;
	    }
	    else if (LibraryManager.IsKoreanLanguage()) {
	        if (nm == true) return nameKr;
	        else            return nameKr2;
	    }
		// Any language other than Japanese or Korean gets the English names.
		if (nm == true) return nameEn;
		else            return nameEn2;
	}
    // 消費コインの基礎値＋レベルアップ分
    public int GetCost(int index, int level) {
        if( index < 0 || index > 3 )
            return -1;

        int cost = itemData[index].Cost;
        // Base cost plus 15 per level above 1. A base of 100 at level 3 gives 130, and level 0
        // subtracts 15.
        cost += ( level - 1 ) * 15;
        return cost;
    }

    // 発生時間(分)
    public int GetTime(int index, int level) {
        
        if( index < 0 || index > 3 )
            return -1;

        int cost = GetCost(index, level);
        // Cost divided by GameParameter.StockMinute(), truncated to int; for example, 130 with 10
        // gives 13 minutes.
        int time = (int)(cost /GameParameter.StockMinute());
        return time;
    }

    // 発生時間(秒)
    public int GetTimeSecond(int index, int level) {
        // Does not check the index itself, so an invalid index gives -1 from GetTime and -60 here.
        int time = GetTime(index, level);
        return (time * 60);
    }

    // 消費コイン(発生時間補正)
    public int GetPrice(int index, int level, float discountRate = 0 ) {
        if( index < 0 || index > 3 )
            return -1;

        int cost = GetCost(index, level);
        // Cost times the item's unit price, the stock rate and (1 - discountRate), truncated. A
        // discount of 0.2 keeps 80%, and a discount above 1 makes the result negative, which is
        // then clamped to 0.
        int val = (int)(cost*GameParameter.Instance.GoodsUnitPrice(index)*GameParameter.GoodsStockRate()*(1-discountRate));
        if( val < 0 ) val = 0;
        return val;
    }
	
	// アイテム名
	public string GetItemName( int index ) {
	
        if( index < 0 || index > 3 )
            return "None";

	    if (LibraryManager.IsJapaneseLanguage()) 
            return itemData[index].NameJp;
	    else if (LibraryManager.IsKoreanLanguage())  
            return itemData[index].NameKr;
        return itemData[index].NameEn;
    }

    public string GetGoodsImageName( int index ){
        if( index < 0 || index > 3 )
            return "none";
            
        // The goods image name is the item's id.
        return itemData[index].Id;
	}
	
	// 業態アイコン名
	public string GetIndustryImageName() {
	    return GetIndustryImageName(industryType);
	}
	
    public static string GetIndustryImageName(int type){
	    string imageName = string.Empty;
	    // Int values 1 to 4 map to the four "_off" icon names; anything else gives "none".
	    switch (type) {
	        case 1: //"Food";//"飲食業";
	            imageName = "food_off";
	            break;
	        case 2: // "Entertainment";//"エンタメ業";
	            imageName = "enter_off";
	            break;
	        case 3: //"Service";//"サービス業";
	            imageName = "service_off";
	            break;
	        case 4: //"Retail";//"小売り業";
	            imageName = "retail_off";
	            break;
	        default:            
	            imageName = "none";
	            break;
	    }
	    return imageName;
	}

    public static string GetAbilityImageName(Constants.EAbilityType type){
	    string imageName = string.Empty;
	    // Same icon names as the int overload, keyed by the ability enum.
	    switch (type) {
	        case Constants.EAbilityType.eFood: 
	            imageName = "food_off";
	            break;
	        case Constants.EAbilityType.eEntertainment: 
	            imageName = "enter_off";
	            break;
	        case Constants.EAbilityType.eService:
	            imageName = "service_off";
	            break;
	        case Constants.EAbilityType.eRetail: 
	            imageName = "retail_off";
	            break;
	        default:            
	            imageName = "none";
	            break;
	    }
	    return imageName;
	}

    //助けてSNSのラベル名
    readonly static string[] ABILITY_LABELS = { "HelpFoodLabel", "HelpEnterLabel", "HelpServiceLabel", "HelpRetailLabel" };
    
    /// <summary> 施設ステータス名 </summary>
    public static string GetIndustryName(Constants.EIndustryType type)
    {
        // Shifts the enum's int value down by one and clamps at 0. So 2 reads HelpEnterLabel, 0 or
        // less reads HelpFoodLabel, and values above 4 fall outside the label array.
        int index = (int)type-1 < 0 ? 0 : (int)type-1 ;
        return LanguageLibrary.GetText(ABILITY_LABELS[index]);
    }
    public static string GetAbilityName(Constants.EAbilityType type) {
        // Uses the int value directly, so ability values 0 to 3 map to the four labels, with no
        // clamp.
        return LanguageLibrary.GetText(ABILITY_LABELS[(int)type]);
    }

}
