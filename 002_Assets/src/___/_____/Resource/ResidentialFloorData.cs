/*
 * Tracks which pets stay on a residential floor through a fixed array of ID slots, using the
 * inherited participantNumber as the count. CopyStayList and RemoveStayList keep occupied slots
 * packed at the front, while AddStayList writes any index directly. Capacity checks use
 * MaxStayNum, yet the array holds four times that many slots. Level is capped at levelMax, and
 * upgrades cost no jewels.
 */
using UnityEngine;

public class ResidentialFloorData : FloorData {

    /// <summary>
    /// stayList has MaxStayNum * 4 = 20 slots, while GetMaxStay reports 5.
    /// </summary>
    public const int MaxStayNum = 5;
    private const int levelMax = 11;
    //受け入れことのできるペットリストそれぞれPetIDが入る
	public string[] stayList = new string[MaxStayNum * 4];

    public override void Setup(int _floorNo,
                               string _id,
                               int _floorType,
                               int _industryType, 
                               string _name) {
        base.Setup (_floorNo,
                    _id,
                    _floorType,
                    _industryType, 
                    _name );
        // Every slot is reset to empty after the base setup.
        for( int i = 0; i < stayList.Length; i++ ){
            stayList[i] = string.Empty;
        }
    }
    
    public int GetMaxStay(){
        return MaxStayNum;
    }
    
    /// <summary>
    /// 5 minus the current count, so 3 stays leave 2; the result is negative if the count exceeds
    /// 5.
    /// </summary>
    public int GetBlankBed(){
        int maxStay = GetMaxStay();
        return (maxStay - participantNumber);
    }
    
    /// <summary>
    /// True only when the count is below 5 and IsBelong() is true.
    /// </summary>
    public bool IsStay() {
        return ( (participantNumber < GetMaxStay()) && IsBelong() );
    }
    
    /// <summary>
    /// Clears all slots, then packs non-empty entries in their given order. For example,
    /// {"a","","b"} fills slots 0 and 1 and sets the count to 2. Null entries are not empty
    /// strings, so they are copied and counted. More than 20 such entries throw
    /// IndexOutOfRangeException.
    /// </summary>
    public void CopyStayList( string[] list ){
        int i_max = stayList.Length;
        for( int i = 0; i < i_max; i++ ){
            stayList[i] = string.Empty;
        }
        int num = 0;
        foreach( string data in list ){
            if( string.Empty != data ){
                stayList[num] = data;
                num++;
            }            
        }
        participantNumber = num;
    }
    
    /// <summary>
    /// An out-of-range index logs an error and returns false with the count unchanged. Otherwise
    /// the slot is overwritten, and the count increments whether or not the slot was already taken.
    /// </summary>
    public bool AddStayList( int index, string avatarId ){
        if( index < 0 || index >= stayList.Length ){
            Debug.LogError( string.Format("Stay Over {0:D}/{1:D}", index, stayList.Length ) );
            return false;
        }
        stayList[index] = avatarId;
        participantNumber++;
        return true;
    }
    
    /// <summary>
    /// Index of the first empty slot, or 20 when none is empty; with a packed list this equals the
    /// number of stays.
    /// </summary>
    public override int GetEmptyOrder(){
        int num = 0;
        foreach( string data in stayList ){
            if( string.Empty == data )
                break;
            num++;
        }
        return num;
    }
    
    /// <summary>
    /// Index of the first slot matching avatarId, or 20 when it is not present.
    /// </summary>
    public int GetOrder( string avatarId ){
        int num = 0;
        foreach( string data in stayList ){
            if( avatarId == data )
                break;
            num++;
        }
        return num;
    }
    
    /// <summary>
    /// Rebuilds a packed copy without any slot equal to avatarId; for example, ["a","b","c"] minus
    /// "b" gives ["a","c"]. The count is decremented only once, even if several slots matched. When
    /// nothing matched it returns false and keeps the old list.
    /// </summary>
    public bool RemoveStayList( string avatarId ){
        int i_max = stayList.Length;
        string[] newList = new string[i_max];
        int num = 0;
        bool removed = false;
        for( int i = 0; i < i_max; i++ ){
            newList[i] = string.Empty;
            if( string.Empty == stayList[i] )
                continue;
            if( stayList[i] == avatarId ){
                removed = true;
                continue;
            }
            newList[num] = stayList[i];
            num++;
        }
        if( num == i_max || !removed )
            return false;

        stayList = newList;
        participantNumber--;
        return true;
    }

    // レベルアップ可能か.
    public override bool IsUpgrade()
    {
        return (level < levelMax);
    }
    // レベルアップ実行.
    public override int Upgrade()
    {
        // Clamped after the increment, so calling at level 11 stays at 11 and returns 11.
        level++;
        if (level > levelMax) level = levelMax;
        
        return level;
    }
    // 必要ジュエル計算
    public override int CalcNeedUpgradeJewel()
    {
        return 0;
    }
}
