/*
 * Runs one floor event with a criminal and a target avatar. Setup checks how many existing
 * residents the floor can lend. It then places the two avatars under the floor, either as new
 * avatars or as borrowed residents, and gives each a direction, equipment and a looping animation.
 * Complete grants the event's jewels and shows a marquee. Reset returns borrowed avatars to their
 * saved positions and undoes any equipment, returns new avatars to the pool, and ends the floor's
 * event. isSetup blocks a second Setup until Reset.
 */
using UnityEngine;
using DataTable;

public class EventParameter : MonoBehaviour
{
	public Vector3           jewelPos = Vector3.zero;

	private	int				 mFloor;
	private	EventData        eventData;
	private	GameObject       criminal;
    private GameObject       target;
	private	Vector3          originCriminal;
    private Vector3          originTarget;
	private	bool             isEquipCriminal;
    private bool             isEquipTarget;
	private	bool             isSetup = false;

	// 不審者もしくはターゲットが既存のキャラを使用する場合、
	// その使用数をオーバーしていないか確認する
	private bool IsConditionCheck(EventData evd, int _floor)
	{
		int chkNum = 0;
		// chkNum counts the borrowed residents needed (0–2). If both are borrowed and the floor
		// reports 1, the check fails.
		if( evd.CriminalType == Constants.EventType.BelongCharacter ) { chkNum++; }
		if( evd.TargetType   == Constants.EventType.BelongCharacter ) { chkNum++; }

		// 同じフロアで実行されている使用中のイベント数取得
		int nowNum = FloorManager.Instance.GetUseEventNum( _floor );

		if( chkNum > nowNum ) { return false; }

		return true;
	}

	public bool Setup(int _floor, EventData _eventData, Transform floorTransform)
	{
		if( isSetup ) { return false; }

		// 発生条件
		if( !IsConditionCheck(_eventData, _floor) ) { return false; }

		// mFloor must be set before the avatars are created, because borrowing a resident looks up
		// this floor.
		mFloor    = _floor;
		eventData = _eventData;
		criminal  = CreateEventAvatar(eventData, floorTransform);
		// Only the criminal is required. A missing target still counts as a successful setup.
		if( criminal == null ) { return false; }
		target    = CreateEventAvatar(eventData, floorTransform, true);

		// jewelPos takes the criminal's world position after it has been placed on the floor.
		if( criminal != null ){ jewelPos = criminal.transform.position; }

		isSetup = true;

		return true;
	}
	// 不審者とターゲットのアバターを用意する
	// パラメータ情報を設定
	// 所属キャラの場合は、元の位置を保存しておく
	private GameObject CreateEventAvatar(EventData eventData, Transform floorTransform, bool isTarget = false)
	{
		int emType;
		int emGender;
		// ターゲットと不審者で処理を切り替える
		if( isTarget )
		{
			emType   = eventData.TargetType;
			emGender = eventData.TargetGender;
		}
		else
		{
			emType   = eventData.CriminalType;
			emGender = eventData.CriminalGender;
		}

		GameObject obj = null;
		switch( emType ) {
		case Constants.EventType.NewAvatar :
			obj = AvatarManager.CreateAvatar( false, emGender );
			if( obj != null ) { 
				if( isTarget ) { obj.name = "TargetlEventAvatar"; } 
				else           { obj.name = "CriminalEventAvatar"; }
			}
			break;
		case Constants.EventType.BelongCharacter :
			// すでに所属にいる人物を割り当てる
			obj = FloorManager.Instance.GetBelongAvatar( mFloor );
			if( obj != null ) {
				// The world position is saved before the avatar is reparented, so Reset can put
				// the resident back exactly.
				if( isTarget ) { originTarget   = obj.transform.position; } 
				else           { originCriminal = obj.transform.position; }
			}
			break;
		default: break;
		}

		if( obj != null )
		{
			Vector3 eventPos;
			if( isTarget )
			{
				SetupEventAvatar(obj, eventData.TargetDir, eventData.TargetEquip, eventData.TargetAnim, ref isEquipTarget);
				eventPos = eventData.TargetPos;
			}
			else
			{
				SetupEventAvatar(obj, eventData.CriminalDir, eventData.CriminalEquip, eventData.CriminalAnim, ref isEquipCriminal);
				eventPos = eventData.CriminalPos;
			}
			obj.transform.parent        = floorTransform;
			// The event position is relative to the floor transform.
			obj.transform.localPosition = Vector3.zero + eventPos;
		}
		return obj;
	}

	// 向き・装備・アニメーションの設定
	private void SetupEventAvatar(GameObject obj, int dir, string equip, string anim, ref bool equipFlag)
	{
		if( obj != null ){
			AvatarController controller = obj.GetComponent<AvatarController>();
			if( controller != null )
			{
				// 向き
				controller.SetDirection( dir );
				// 装備
				equipFlag = false;
				AvatarEquipmentData avatarEquipmentData = AvatarLibrary.GetAvatarEquipmentData(equip);
				if (avatarEquipmentData != null){
					controller.EquipParts(avatarEquipmentData, false);
					equipFlag = true;
				}
				// アニメーション
				controller.PlayAnimation( anim, false, 1.0f, WrapMode.Loop );
			}
		}
	}

	public void Complete()
	{
		if( eventData != null ) {
			int value = eventData.GetJewel;
			ApplicationDataManager.AppData.AddJewel( value, -10, true, true );

			string txt = LanguageLibrary.GetText("CompleteEvent");
			// The localized text receives the jewel amount as its {0} argument.
			txt		   = string.Format(txt, value);
			UIController.Instance.SetMarquee(txt);
		}
	}

	public void Reset()
	{
		if( criminal != null ){
			// Reset reads eventData, so it is meant to follow a successful Setup.
			if( eventData.CriminalType == Constants.EventType.BelongCharacter ) {
				// 所属キャラは元に戻し
				criminal.transform.position = originCriminal;
				AvatarController control = criminal.GetComponent<AvatarController>();
				if( control != null )
				{
					if( isEquipCriminal ) { control.UndoEquipParts(); }
					control.PlayAnimation( "wait", true, 1.0f, WrapMode.Loop );
				}
			}
			// それ以外は削除
			else { ObjectPoolManager.DestroyPooled( criminal, true ); }
		}
		if (target != null)
		{
			if (eventData.TargetType == Constants.EventType.BelongCharacter) {
				// 所属キャラは元に戻し
				target.transform.position = originTarget;
				AvatarController control = target.GetComponent<AvatarController>();
				if( control != null )
				{
					if( isEquipTarget ) { control.UndoEquipParts(); }
					control.PlayAnimation( "wait", true, 1.0f, WrapMode.Loop );
				}
			}
			// それ以外は削除
			else { ObjectPoolManager.DestroyPooled( target, true ); }
		}
		// EndEvent and the flag reset run even when there were no avatars, which lets Setup run
		// again on this component.
		EventManager.Instance.EndEvent( mFloor );
		isSetup = false;
	}
}
