/*
 * Holds one raid floor's number, id, type, industry bonus, participant count, name and display
 * floor. Setup assigns five of these in one call; participantNumber and dispFloor are set only
 * through their own properties.
 */
using UnityEngine;
using GameTables;

// レイドフロアデータクラス
public class RaidFloorData
{
	private	int    		floorNo  ;  // フロア番号
	private	string		floorId  ;  // FloorID
	private	int			floorType  ;  // フロア種別 0：未開放、1：ボスフロア、2：通常フロア	
	private	int			industryType  ;  // 業態ボーナス
	private	int			participantNumber  ;  // 参加人数
	private	string		floorName  ;  // 階層名
	private int         dispFloor = -1;

	// #フロア番号.
    public int Floor {
        get {
            // Computed on each read as floorNo plus 10, so floorNo 3 reads as 13; it has no
            // setter.
            return 10 + floorNo;
        }
    }
    public int FloorNo {
        get { return floorNo; }
        set { floorNo = value; }
    }
	// #FloorID.
    public string FloorId
    {
        get { return floorId; }
        set { floorId = value; }
    }
	// #フロア種別 0：未開放、1：ボスフロア、2：通常フロア.
    public int FloorType
    {
        get { return floorType; }
        set { floorType = value; }
    }
	// #業態ボーナス.
    public int IndustryType
    {
        get { return industryType; }
        set { industryType = value; }
    }
	// #参加人数.
    public int ParticipantNumber
    {
        get { return participantNumber; }
        set { participantNumber = value; }
    }
	// #階層名.
    public string FloorName
    {
        get { return floorName; }
        set { floorName = value; }
    }
    
    /// <summary>
    /// 現在階表示（-1で非表示）.
    /// </summary>
    public int DispFloor
    {
        get { return dispFloor; }
        set { dispFloor = value; }
    }
    
    /// <summary>
    /// Leaves participantNumber and dispFloor untouched, so values from an earlier use remain after
    /// a new Setup.
    /// </summary>
    public void Setup( int _floorNo,
                       string _id,
                       int _floorType,
                       int _industryType, 
                       string _name ){
       floorNo = _floorNo;
       floorId = _id;
       floorType = _floorType;
       industryType = _industryType;
       floorName = _name;
    }
}
