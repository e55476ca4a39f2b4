/*
 * Builds and holds the avatar parts catalogue. Init merges the head, body and equipment entries
 * from AvatarLibrary into one dictionary keyed by Id, and marks the ids the database lists as
 * purchased. It then copies the basic or bought parts into four sorted per-category lists, which
 * the index lookups and counts read from. BuyParts and UnLockParts later flag a part, append it
 * through AddDressingList and store the id, so the lists and counters only grow until Init runs
 * again. RandomParts draws from the dictionary rather than the lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarPartsManager : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance to run Awake; later instances leave it unchanged, so Instance keeps
    /// returning the first one.
    /// </summary>
    private static AvatarPartsManager self = null;
	public static AvatarPartsManager Instance {
		get { return self; }
	}

    /// <summary>
    /// Per-category counters kept in step with the lists below; the deco and weapon counts are
    /// split by attach side, and GetPartsNum adds the two halves together.
    /// </summary>
    private int nPartsHead = 0;
    private int nPartsBody = 0;
    private int nPartsDecoH = 0;
    private int nPartsDecoB = 0;
    private int nPartsWeaponR = 0;
    private int nPartsWeaponL = 0;

    /// <summary>
    /// Every library part keyed by Id, owned or not; the per-category lists hold only the entries
    /// offered for dressing.
    /// </summary>
    private Dictionary<string, AvatarPartsData> avatarPartsList = new Dictionary<string, AvatarPartsData>();
    private ArrayList mHeadList = new ArrayList();
    private ArrayList mBodyList = new ArrayList();
    private ArrayList mDecoList = new ArrayList();
    private ArrayList mWeaponList = new ArrayList();
	/// <summary>
	/// Scratch list for RandomParts, emptied after each draw so candidates don't carry over into
	/// the next call.
	/// </summary>
	private ArrayList lotList = new ArrayList();

    private PartsSortClass comparer = new PartsSortClass();

    public AvatarPartsData GetAvatarPartsData(string key)
    {
        if (avatarPartsList.ContainsKey(key))
        {
            return avatarPartsList[key];
        }
        return null;
    }

    /// <summary>
    /// Type 1 to 4 picks the head, body, deco or weapon list; any other type, or an index at or
    /// past the end, gives null. Only the upper bound is checked, so a negative index makes
    /// ArrayList throw. After Init, index 0 of the deco and weapon lists is the blank "none" entry.
    /// </summary>
    public AvatarPartsData GetAvatarPartsData(int index, int type)
    {
        if (type == 1)
        {
            if (index < mHeadList.Count)
            {
                return (AvatarPartsData)mHeadList[index];
            }
        }
        else if (type == 2)
        {
            if (index < mBodyList.Count)
            {
                return (AvatarPartsData)mBodyList[index];
            }
        }
        else if (type == 3)
        {
            if (index < mDecoList.Count)
            {
                return (AvatarPartsData)mDecoList[index];
            }
        }
        else if (type == 4)
        {
            if (index < mWeaponList.Count)
            {
                return (AvatarPartsData)mWeaponList[index];
            }
        }
        return null;
    }

	private void Awake() {
		if(self == null){
			self = this;
		}
	}
	
    void Start()
    {
        // Because Init runs here, lookups made before this object's first frame see empty lists.
        Init();
    }

    /// <summary>
    /// Clears the counters, the dictionary and the four lists so Init can rebuild them; without
    /// this, the dictionary Adds in Init would throw on ids already present.
    /// </summary>
    private void Reset()
    {
        // ë¨¼ì å¨é¨åé¤
        nPartsHead = 0;
        nPartsBody = 0;
        nPartsDecoH = 0;
        nPartsDecoB = 0;
        nPartsWeaponR = 0;
        nPartsWeaponL = 0;
        avatarPartsList.Clear();
        mHeadList.Clear();
        mBodyList.Clear();
        mDecoList.Clear();
        mWeaponList.Clear();
    }

    public void Init()
    {
        Reset();

        // ãªã¹ãä½æ
        nPartsHead = 0;
        // Dictionary.Add throws if an Id repeats, within or across the three libraries, so ids
        // must be unique across the whole catalogue.
        foreach (AvatarHeadData head in AvatarLibrary.headDataList.Values)
        {
            head.Init(AvatarPartsData.PARTS_TYPE.eHEAD);
            avatarPartsList.Add(head.Id, head);
        }

        nPartsBody = 0;
        foreach (AvatarBodyData body in AvatarLibrary.dataList.Values)
        {
            body.Init(AvatarPartsData.PARTS_TYPE.eBODY);
            avatarPartsList.Add(body.Id, body);
        }

        nPartsDecoH = 0;
        nPartsDecoB = 0;
        nPartsWeaponR = 0;
        nPartsWeaponL = 0;
        foreach (AvatarEquipmentData equip in AvatarLibrary.equipmentDataList.Values)
        {
            // Equipment defaults to deco; only a right- or left-hand attach makes it a weapon, so
            // any attach value not tested here still goes to the deco list.
            int type = AvatarPartsData.PARTS_TYPE.eDECO;
            if(equip.Attach == AvatarEquipmentData.ATTACH_TYPE.eHEAD)
            {
                type = AvatarPartsData.PARTS_TYPE.eDECO;
            }
            else if (equip.Attach == AvatarEquipmentData.ATTACH_TYPE.eBODY)
            {
                type = AvatarPartsData.PARTS_TYPE.eDECO;
            }
            else if (equip.Attach == AvatarEquipmentData.ATTACH_TYPE.eHAND_RIGHT)
            {
                type = AvatarPartsData.PARTS_TYPE.eWEAPON;
            }
            else if (equip.Attach == AvatarEquipmentData.ATTACH_TYPE.eHAND_LEFT)
            {
                type = AvatarPartsData.PARTS_TYPE.eWEAPON;
            }
            equip.Init(type);
            avatarPartsList.Add(equip.Id, equip);
        }

        //è³¼å¥ãã¼ã¿ä½æ
		List<string> buyItems = CrazyTowerDatabaseHelper.Instance.SelectPurchasedItemIdList();
        // Purchased ids missing from the catalogue are skipped; a null result leaves every IsBuy
        // untouched.
        if(buyItems != null)
        {
            foreach (string id in buyItems)
            {
                if (avatarPartsList.ContainsKey(id))
                {
                    avatarPartsList[id].IsBuy = true;
                }
            }
        }

        //ãªã¹ãå¥ãæ¿ã
        AvatarEquipmentData addEquip = null;
        foreach (AvatarPartsData data in avatarPartsList.Values)
        {
            if (data != null)
            {
                // A part is listed if it is basic, or of the ePUKAPUKA sale type and bought; any
                // other sale type stays only in the dictionary.
                bool isInclude = false;
                // åºæ¬ã¾ãã¯è³¼å¥æ¸ã¿
                if (data.SaleType == AvatarPartsData.SALE_TYPE.eBASIC ||
                    (data.SaleType == AvatarPartsData.SALE_TYPE.ePUKAPUKA && data.IsBuy) )
                {
                    isInclude = true;
                }

                if (isInclude)
                {
                    switch (data.PartsType)
                    {
                        case AvatarPartsData.PARTS_TYPE.eHEAD:
                            mHeadList.Add(data);
                            nPartsHead++;
                            break;

                        case AvatarPartsData.PARTS_TYPE.eBODY:
                            mBodyList.Add(data);
                            nPartsBody++;
                            break;

                        case AvatarPartsData.PARTS_TYPE.eDECO:
                            mDecoList.Add(data);
                            // A deco attached neither to the head nor to the body is listed but
                            // counted in neither deco counter; weapons below follow the same rule
                            // for the two hands.
                            addEquip = (AvatarEquipmentData)data;
                            if (addEquip.Attach == AvatarEquipmentData.ATTACH_TYPE.eHEAD)
                            {
                                nPartsDecoH++;
                            }
                            else if (addEquip.Attach == AvatarEquipmentData.ATTACH_TYPE.eBODY)
                            {
                                nPartsDecoB++;
                            }
                            break;

                        case AvatarPartsData.PARTS_TYPE.eWEAPON:
                            mWeaponList.Add(data);
                            addEquip = (AvatarEquipmentData)data;
                            if (addEquip.Attach == AvatarEquipmentData.ATTACH_TYPE.eHAND_RIGHT)
                            {
                                nPartsWeaponR++;
                            }
                            else if (addEquip.Attach == AvatarEquipmentData.ATTACH_TYPE.eHAND_LEFT)
                            {
                                nPartsWeaponL++;
                            }
                            break;
                    }
                }
            }
        }

        //ã½ã¼ããã
        mHeadList.Sort(comparer);
        mBodyList.Sort(comparer);
        mDecoList.Sort(comparer);
        mWeaponList.Sort(comparer);

        //ç©ºç½
        nPartsDecoH++;
        AvatarEquipmentData decoH = new AvatarEquipmentData();
        decoH.Id = "none";
        decoH.Init(AvatarPartsData.PARTS_TYPE.eDECO);
        decoH.Attach = AvatarEquipmentData.ATTACH_TYPE.eHEAD;
        mDecoList.Insert(0, decoH);

        // The same kind of blank slot for weapons, counted in the left-hand weapon counter while
        // its Attach is set to the right hand.
        nPartsWeaponL++;
        AvatarEquipmentData weaponL = new AvatarEquipmentData();
        weaponL.Id = "none";
        weaponL.Init(AvatarPartsData.PARTS_TYPE.eWEAPON);
        weaponL.Attach = AvatarEquipmentData.ATTACH_TYPE.eHAND_RIGHT;
        mWeaponList.Insert(0, weaponL);
    }

    /// <summary>
    /// Counts include the blank entries: after Init with 2 bought head decos and 1 body deco, eDECO
    /// gives 3 + 1 = 4. Unknown types give 0.
    /// </summary>
    public int GetPartsNum(int type)
    {
        int num = 0;
        switch (type)
        {
            case AvatarPartsData.PARTS_TYPE.eHEAD: num = nPartsHead; break;
            case AvatarPartsData.PARTS_TYPE.eBODY: num = nPartsBody; break;
            case AvatarPartsData.PARTS_TYPE.eDECO: num = nPartsDecoH + nPartsDecoB; break;
            case AvatarPartsData.PARTS_TYPE.eWEAPON: num = nPartsWeaponR + nPartsWeaponL; break;
            default: break;
        }
        return num;
    }

    public bool IsBuyParts(string key)
    {
        // Returns false for an unknown key or a null entry.
        if (!avatarPartsList.ContainsKey(key)) { return false; }
        AvatarPartsData parts = avatarPartsList[key];
        if (parts != null)
        {
            return parts.IsBuy;
        }
        return false;
    }

    /// <summary>
    /// Returns false without changes for an unknown key, or when IsSubJewel rejects the price and
    /// the part is not free; IsSubJewel is still called when isFree is set. The part is flagged and
    /// listed before any jewels are taken, and the id is then written to the database.
    /// </summary>
    public bool BuyParts(string key, bool isCoworkPart = false, bool isQuararixPart = false, bool isFree = false)
    {
        if (!avatarPartsList.ContainsKey(key)) { return false; }
        AvatarPartsData parts = avatarPartsList[key];
        ApplicationData appData = ApplicationDataManager.AppData;
        if (appData.IsSubJewel(parts.Price) == false && !isFree) { return false; }

        if (parts != null)
        {
            parts.IsBuy = true;
            AddDressingList(parts);
        }

        // This is the default log reason; isCoworkPart takes precedence when both flags are set.
        int logCode = (int)PaymentHistory.EReason.eBuyHead;
        if(isCoworkPart)
        {
            // ã³ã©ãã¼ã·ã§ã³ãã£
            logCode = (int)PaymentHistory.EReason.eBuyCoworkItem;
        }
        else if(isQuararixPart)
        {
            // ä½å®ã³ã©ã
            logCode = (int)PaymentHistory.EReason.eBuyQuararixItem;
        }

        if (!isFree)
        {
            // The price is negated so that AddJewel subtracts it.
            appData.AddJewel(-parts.Price, logCode, true, true);
        }

        CrazyTowerDatabaseHelper.Instance.InsertPurchasedItemId(key);
        return true;
    }

	// ãã³ãã 
	public AvatarPartsData RandomParts(int type, int _gender, bool isBuy = false)
	{
		// Only basic parts of the given type count. The first match becomes the fallback returned
		// when no candidate qualifies, and null is returned if nothing matches at all.
		AvatarPartsData pData = null;
		
		foreach(AvatarPartsData parts in avatarPartsList.Values){
			if(parts.SaleType == AvatarPartsData.SALE_TYPE.eBASIC && parts.PartsType == type){
				if(pData==null){
					pData = parts;
				}
				// Parts with a negative price can be the fallback but are never drawn. A negative
				// gender is treated as 1, which matches any requested gender. With isBuy set this
				// only happens for bought parts, so an unbought part with a negative gender
				// qualifies only if _gender equals that value.
				if(parts.Price >= 0){
					int gender = parts.Gender;
					if(isBuy){
						if (parts.IsBuy && gender < 0){
							gender = 1;
						}
					}else{
						if(gender < 0){
							gender = 1;
						}
					}

					if(gender == 1 || gender == _gender ){
						lotList.Add(parts);
					}
				}
			}
		}

		//åè£ãªã
		int num = lotList.Count;
		// Nothing was added, so lotList is already empty for the next call.
		if(num == 0) return pData;

		//ãã³ãã 乱æ°åé¤
        int lot = Random.Range(0, num);
		// With int arguments Random.Range excludes the upper bound, so with 3 candidates lot is 0,
		// 1 or 2.
		pData = (AvatarPartsData)lotList[lot];

		lotList.Clear();
		
		return pData;
	}
	
	// ã¢ã¤ãã è§£é²
	public bool UnLockParts(string key)
	{
        // Works like BuyParts without the price check, the jewel charge or the payment log;
        // returns true for any known key.
        if (!avatarPartsList.ContainsKey(key)) { return false; }
        AvatarPartsData parts = avatarPartsList[key];
		if(parts != null){
			parts.IsBuy = true;
            AddDressingList(parts);
		}

		CrazyTowerDatabaseHelper.Instance.InsertPurchasedItemId(key);
		return true;
	}

    /// <summary>
    /// Adds a newly owned part to its category list once, bumps the matching counter and re-sorts.
    /// A part already listed, such as a basic one, is left alone so no count is doubled.
    /// </summary>
    private void AddDressingList(AvatarPartsData data)
    {
        if (data == null) { return; }
        AvatarEquipmentData addEquip = null;

        switch (data.PartsType)
        {
            case AvatarPartsData.PARTS_TYPE.eHEAD:
                if (!mHeadList.Contains(data))
                {
                    mHeadList.Add(data);
                    nPartsHead++;
                    mHeadList.Sort(comparer);
                }
                break;

            case AvatarPartsData.PARTS_TYPE.eBODY:
                if (!mBodyList.Contains(data))
                {
                    mBodyList.Add(data);
                    nPartsBody++;
                    mBodyList.Sort(comparer);
                }
                break;

            case AvatarPartsData.PARTS_TYPE.eDECO:
                if (!mDecoList.Contains(data))
                {
                    mDecoList.Add(data);
                    addEquip = (AvatarEquipmentData)data;
                    if (addEquip.Attach == AvatarEquipmentData.ATTACH_TYPE.eHEAD)
                    {
                        nPartsDecoH++;
                    }
                    else if (addEquip.Attach == AvatarEquipmentData.ATTACH_TYPE.eBODY)
                    {
                        nPartsDecoB++;
                    }
                    mDecoList.Sort(comparer);
                }
                break;

            case AvatarPartsData.PARTS_TYPE.eWEAPON:
                if (!mWeaponList.Contains(data))
                {
                    mWeaponList.Add(data);
                    addEquip = (AvatarEquipmentData)data;
                    if (addEquip.Attach == AvatarEquipmentData.ATTACH_TYPE.eHAND_RIGHT)
                    {
                        nPartsWeaponR++;
                    }
                    else if (addEquip.Attach == AvatarEquipmentData.ATTACH_TYPE.eHAND_LEFT)
                    {
                        nPartsWeaponL++;
                    }
                    mWeaponList.Sort(comparer);
                }
                break;

            default:
                break;
        }
    }   

    /// <summary>
    /// Orders parts with any "none" entry first, then by price, then by ListNo. When an ePUKAPUKA
    /// part is compared with another kind, it counts as costing -10. For example, an ePUKAPUKA part
    /// priced 300 against a basic part priced 0 compares -10 with 0 and sorts first; two ePUKAPUKA
    /// parts compare their real prices.
    /// </summary>
    private class PartsSortClass : IComparer
    {

        #region IComparer ãã³ã¼
        public int Compare(object x, object y)
        {
            AvatarPartsData a = (AvatarPartsData)x;
            AvatarPartsData b = (AvatarPartsData)y;

            //ç©ºç©å¤å®
            if(a.Id == "none" || b.Id == "none") { return b.Id == "none" ? 1 : -1; }

            int xSalePrice = a.Price;
            int ySalePrice = b.Price;

            // ã³ã¤ã³åã²ã¼ãã°ã£ãã«ãã³ã¼ã¸ã£ãã¢ã¤ãã ãã¡ãã¨æåã«è¡¨ç¤ºããæé ãçµããå¾ã«ããã
            if (a.SaleType != AvatarPartsData.SALE_TYPE.ePUKAPUKA || b.SaleType != AvatarPartsData.SALE_TYPE.ePUKAPUKA)
            {
                if (a.SaleType == AvatarPartsData.SALE_TYPE.ePUKAPUKA)
                {
                    xSalePrice = -10;
                }
                if (b.SaleType == AvatarPartsData.SALE_TYPE.ePUKAPUKA) 
                {                         
                    ySalePrice = -10;
                }
            }
            
            // Every branch below sets rc, so this -1 is never returned.
            int rc = -1;
            if (xSalePrice > ySalePrice) 
            { 
                rc = 1; 
            }
            else if (xSalePrice < ySalePrice) 
            { 
                rc = -1; 
            }
            else if (xSalePrice == ySalePrice)
            {
                // Equal prices fall back to ListNo; equal ListNo gives 0, and ArrayList.Sort may
                // leave such parts in either order.
                rc = 0;
                if (a.ListNo > b.ListNo)
                {
                    rc = 1;
                }
                else if (a.ListNo < b.ListNo)
                {
                    rc = -1;
                }
            }

            return rc;
        }
        #endregion
    }

}
