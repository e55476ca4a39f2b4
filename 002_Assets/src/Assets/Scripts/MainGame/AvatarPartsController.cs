/*
 * Drives a layered 2D avatar made of tk2d sprites (head, body, two layers per limb, two weapons,
 * two decorations). InitSpritePartsSetting must run first: it finds each sprite by its GameObject
 * name and records every part's starting local position. Sprites are then set by id or by name,
 * where the name "none" hides a part. Equipment adds a per-part coordinate offset to that starting
 * position. The last visible weapon and decoration sprite ids are kept, so a previewed item can be
 * undone with UndoEquipParts. Skin and dress colours are applied to fixed groups of layers.
 */
using UnityEngine;

/// <summary>
/// アバター表示クラス
/// 部位毎のパーツ情報管理
/// </summary>

public class AvatarPartsController : MonoBehaviour {
    /// <summary>
    /// Part objects assigned from outside; InitSpritePartsSetting reads them by name, and GetParts
    /// searches them.
    /// </summary>
    public GameObject[] parts=null;
	/// <summary>
	/// Packed list holding only the recognised sprite parts, in the order they are met. Its index
	/// does not match the index in parts, and trailing slots stay null when parts holds root,
	/// unknown names or null entries.
	/// </summary>
	protected Transform[] partsTransform=null;
	/// <summary>
	/// Local position of each packed part at init time, using the same index as partsTransform;
	/// equipment offsets are always added to these values.
	/// </summary>
	protected Vector3[] defaultPartsPosition=null;

	protected GameObject root=null;
	protected Transform rootTransform=null;
	protected tk2dSprite head=null;
	protected tk2dSprite body=null;
	protected tk2dSprite body2=null;
	protected tk2dSprite legL=null;
	protected tk2dSprite legL2=null;
	protected tk2dSprite legR=null;
	protected tk2dSprite legR2=null;
	protected tk2dSprite armL=null;
	protected tk2dSprite armL2=null;
	protected tk2dSprite armR=null;
	protected tk2dSprite armR2=null;
	protected tk2dSprite weaponL=null;
	protected tk2dSprite weaponR=null;
	protected tk2dSprite decoB=null;
	protected tk2dSprite decoH=null;
    /// <summary>
    /// The value 1 makes SetSkinColor tint body2 with the skin colour; any other value makes body2
    /// white.
    /// </summary>
    protected int isBody2SkinColor = 0;

	// プレビュー比較用に追加
    private Vector3 weaponLCoordinate = new Vector3(0,0,0);
    private Vector3 weaponRCoordinate = new Vector3(0,0,0);
    private Vector3 decoBCoordinate = new Vector3(0,0,0);
    private Vector3 decoHCoordinate = new Vector3(0,0,0);
    /// <summary>
    /// Sprite ids to restore in UndoEquipParts; -1 means the slot was hidden or empty, so undo
    /// hides it.
    /// </summary>
    public int preWeaponLSpriteId = -1;
    public int preWeaponRSpriteId = -1;
    public int preDecoBSpriteId = -1;
    public int preDecoHSpriteId = -1;

	/// <summary>
	/// All channels are zero until SetSkinColor is called, and BodyParts reapplies this stored
	/// value.
	/// </summary>
	protected Color32 skinColor = new Color32();				        // 肌色本体
	protected Color32 dressColor = (Color32)Color.white;				// 組み合わせ色

	/// <summary>
	/// Packed indices of the equipment parts, filled by InitSpritePartsSetting; they stay -1 if no
	/// part has that name.
	/// </summary>
	private int partsIndexWeaponL=-1;
	private int partsIndexWeaponR=-1;
	private int partsIndexDecoB=-1;
	private int partsIndexDecoH=-1;

	public Transform RootTransform { get { return rootTransform; } }

	/////////////////////////////////////////////////////////////////////////////
	public int HeadSprite {
		get { return head.spriteId; }
		set {
			head.spriteId = value;
		}
	}

	public string HeadSpriteName {
		set {
            // Unlike the other name setters, this one does not treat "none" specially, so the head
            // is never hidden here.
            head.spriteId = head.GetSpriteIdByName(value);
		}
	}

	public int BodySprite {
		get { return body.spriteId; }
		set {
            // This is the only id setter that hides its part for a negative id; the other id
            // setters pass the value straight to the sprite.
            if (value < 0) {
                body.Hide(true);
            } else {
                body.Hide(false);
				body.spriteId = value;
			}
		}
	}

	public string BodySpriteName {
		set {
            if (value == "none") {
                body.Hide(true);
            } else {
                body.Hide(false);
                body.spriteId = body.GetSpriteIdByName(value);
			}
		}
	}

    public bool IsHiddenBodySprite { get { return body.IsHidden(); } }

	public int Body2Sprite {
		get { return body2.spriteId; }
		set {
			body2.spriteId = value;
		}
	}

	public string Body2SpriteName {
		set {
			if(value == "none"){
				body2.Hide(true);
			}else{
				body2.Hide(false);
				body2.spriteId = body2.GetSpriteIdByName(value);
			}
		}
	}

    public bool IsHiddenBody2Sprite { get { return body2.IsHidden(); } }

	public int LegLSprite {
        get { return legL.spriteId; }
        set {
        	legL.spriteId = value;
		}
    }

	public string LegLSpriteName {
		set {
			if(value == "none"){
				legL.Hide(true);
			}else{
				legL.Hide(false);
                legL.spriteId = legL.GetSpriteIdByName(value);
			}
		}
	}

    public bool IsHiddenLegLSprite { get { return legL.IsHidden(); } }

	public int LegL2Sprite {
        get { return legL2.spriteId; }
        set {
			legL2.spriteId = value;
		}
    }

	public string LegL2SpriteName {
		set {
			if(value == "none"){
				legL2.Hide(true);
			}else{
				legL2.Hide(false);
				legL2.spriteId = legL2.GetSpriteIdByName(value);
			}
		}
	}

    public bool IsHiddenLegL2Sprite { get { return legL2.IsHidden(); } }

	public int LegRSprite {
        get { return legR.spriteId; }
        set {
			legR.spriteId = value;
		}
    }

	public string LegRSpriteName {
		set {
			if(value == "none"){
				legR.Hide(true);
			}else{
				legR.Hide(false);
                legR.spriteId = legR.GetSpriteIdByName(value);
			}
		}
	}

    public bool IsHiddenLegRSprite { get { return legR.IsHidden(); } }

	public int LegR2Sprite {
        get { return legR2.spriteId; }
        set {
			legR2.spriteId = value;
		}
    }

	public string LegR2SpriteName {
		set {
			if(value == "none"){
				legR2.Hide(true);
			}else{
				legR2.Hide(false);
				legR2.spriteId = legR2.GetSpriteIdByName(value);
			}
		}
	}

    public bool IsHiddenLegR2Sprite { get { return legR2.IsHidden(); } }

	public int ArmLSprite {
        get { return armL.spriteId; }
        set {
			armL.spriteId = value;
		}
    }

	public string ArmLSpriteName {
		set {
			if(value == "none"){
				armL.Hide(true);
			}else{
				armL.Hide(false);
                armL.spriteId = armL.GetSpriteIdByName(value);
			}
		}
	}

    public bool IsHiddenArmLSprite { get { return armL.IsHidden(); } }

	public int ArmL2Sprite {
        get { return armL2.spriteId; }
        set {
			armL2.spriteId = value;
		}
    }

	public string ArmL2SpriteName {
		set {
			if(value == "none"){
				armL2.Hide(true);
			}else{
				armL2.Hide(false);
                armL2.spriteId = armL2.GetSpriteIdByName(value);
			}
		}
	}

    public bool IsHiddenArmL2Sprite { get { return armL2.IsHidden(); } }

	public int ArmRSprite {
        get { return armR.spriteId; }
        set {
			armR.spriteId = value;
		}
    }

	public string ArmRSpriteName {
		set {
			if(value == "none"){
				armR.Hide(true);
			}else{
				armR.Hide(false);
                armR.spriteId = armR.GetSpriteIdByName(value);
			}
		}
	}

    public bool IsHiddenArmRSprite { get { return armR.IsHidden(); } }

	public int ArmR2Sprite {
        get { return armR2.spriteId; }
        set {
			armR2.spriteId = value;
		}
    }

	public string ArmR2SpriteName {
		set {
			if(value == "none"){
				armR2.Hide(true);
			}else{
				armR2.Hide(false);
                armR2.spriteId = armR2.GetSpriteIdByName(value);
			}
		}
	}

    public bool IsHiddenArmR2Sprite { get { return armR2.IsHidden(); } }

	public int WeaponLSprite {
        get { return weaponL.spriteId; }
        set {
			weaponL.spriteId = value;
		}
    }

	public string WeaponLSpriteName {
		set {
			// Before the change, the current sprite is recorded as the previous one (-1 if it was
			// hidden). So a preview such as "sword" over a visible "axe" leaves preWeaponLSpriteId
			// holding the axe id.
			if (weaponL.IsHidden()) { preWeaponLSpriteId = -1; } else { preWeaponLSpriteId = weaponL.spriteId; }
			if(value == "none"){
				weaponL.Hide(true);
			}else{
				weaponL.Hide(false);
                weaponL.spriteId = weaponL.GetSpriteIdByName(value);
			}
		}
	}
    public bool IsHiddenWeaponLSprite { get { return weaponL.IsHidden(); } }
	public Vector3 WeaponLCoordinate { get { return weaponLCoordinate; }}

	public int WeaponRSprite {
        get { return weaponR.spriteId; }
        set {
			weaponR.spriteId = value;
		}
    }

	public string WeaponRSpriteName {
		set {
			if (weaponR.IsHidden()) { preWeaponRSpriteId = -1; } else { preWeaponRSpriteId = weaponR.spriteId; }
			if(value == "none"){
				weaponR.Hide(true);
			}else{
				weaponR.Hide(false);
                weaponR.spriteId = weaponR.GetSpriteIdByName(value);
			}
		}
	}
    public bool IsHiddenWeaponRSprite { get { return weaponR.IsHidden(); } }
	public Vector3 WeaponRCoordinate { get { return weaponRCoordinate; }}

	public int DecoBSprite {
        get { return decoB.spriteId; }
        set {
			decoB.spriteId = value;
		}
    }

	public string DecoBSpriteName {
		set {
			if (decoB.IsHidden()) { preDecoBSpriteId = -1; } else { preDecoBSpriteId = decoB.spriteId; }
			if(value == "none"){
				decoB.Hide(true);
			}else{
				decoB.Hide(false);
                decoB.spriteId = decoB.GetSpriteIdByName(value);
			}
		}
	}
    public bool IsHiddenDecoBSprite { get { return decoB.IsHidden(); } }
	public Vector3 DecoBCoordinate { get { return decoBCoordinate; }}

	public int DecoHSprite {
        get { return decoH.spriteId; }
        set {
			decoH.spriteId = value;
		}
    }

	public string DecoHSpriteName {
		set {
			if (decoH.IsHidden()) { preDecoHSpriteId = -1; } else { preDecoHSpriteId = decoH.spriteId; }
			if(value == "none"){
				decoH.Hide(true);
			}else{
				decoH.Hide(false);
                decoH.spriteId = decoH.GetSpriteIdByName(value);
			}
		}
	}

    public bool IsHiddenDecoHSprite { get { return decoH.IsHidden(); } }
	public Vector3 DecoHCoordinate { get { return decoHCoordinate; }}

    public Color32 SkinColor { get { return skinColor; } }
    public int IsBody2SkinColor { get { return isBody2SkinColor; } }
	public Color32 DressColor { get { return dressColor; } }

	//////////////////////////////////////////////////////////////////////////////

	public void InitSpritePartsSetting(){
		// Both arrays take the full parts length even though fewer slots may be used.
		int size = parts.Length;
		partsTransform = new Transform[size];
		defaultPartsPosition = new Vector3[size];

		// i counts only accepted parts, so the packed arrays have no gaps: for parts [root, head,
		// body], head gets slot 0, body slot 1, and slot 2 stays null.
		int i = 0;
		foreach(GameObject obj in parts){
			if(obj != null){
				bool isInputId = true;
				tk2dSprite spr = obj.GetComponent<tk2dSprite>();
				// Duplicate names each take a slot, but the sprite field keeps only the last
				// match. Sprite parts need a tk2dSprite component, or their field is left null.
				switch(obj.name){
                    case "head": head = spr; partsTransform[i] = obj.transform; break;
				    case "body": body = spr; partsTransform[i] = obj.transform; break;
                    case "body2": body2 = spr; partsTransform[i] = obj.transform; break;
                    case "legL": legL = spr; partsTransform[i] = obj.transform; break;
                    case "legL2": legL2 = spr; partsTransform[i] = obj.transform; break;
                    case "legR": legR = spr; partsTransform[i] = obj.transform; break;
                    case "legR2": legR2 = spr; partsTransform[i] = obj.transform; break;
                    case "armL": armL = spr; partsTransform[i] = obj.transform; break;
                    case "armL2": armL2 = spr; partsTransform[i] = obj.transform; break;
                    case "armR": armR = spr; partsTransform[i] = obj.transform; break;
                    case "armR2": armR2 = spr; partsTransform[i] = obj.transform; break;
                    case "weaponL": weaponL = spr; partsTransform[i] = obj.transform; partsIndexWeaponL = i; break;
                    case "weaponR": weaponR = spr; partsTransform[i] = obj.transform; partsIndexWeaponR = i; break;
                    case "decoB": decoB = spr; partsTransform[i] = obj.transform; partsIndexDecoB = i; break;
				    case "decoH": decoH = spr; partsTransform[i] = obj.transform; partsIndexDecoH = i; break;
                    // Root is kept apart and does not take a packed slot, so ResetTransform
                    // handles it separately.
                    case "root": root = obj; rootTransform = obj.transform; isInputId = false; break;
			        default: isInputId = false;	break;
				}

				// The default position is stored at index i before i advances, which keeps it
				// matched to the transform at partsTransform[i].
				if(isInputId){
                    defaultPartsPosition[i] = obj.transform.localPosition;
                    i++;
				}
			}
		}
	}

	// アバターパーツを初期値に戻す
	protected void ResetTransform(bool isRight){
		// Puts every packed part back to no rotation, unit scale and its default position.
		int size = partsTransform.Length;

		for(int i=0; i<size; i++){
            if (partsTransform[i] != null) {
            	Vector3 v = defaultPartsPosition[i];
	            partsTransform[i].localRotation = Quaternion.identity;
	            partsTransform[i].localScale = Vector3.one;
                // A visible equipment part also gets its stored offset added, for example a
                // default of (0,1,0) plus a weapon offset of (0.2,0,0) gives (0.2,1,0). Hidden
                // equipment returns to the bare default.
                if (partsIndexDecoH == i && !IsHiddenDecoHSprite) {
                    v += this.decoHCoordinate;
                } else if (partsIndexDecoB == i && !IsHiddenDecoBSprite) {
                    v += this.decoBCoordinate;
                } else if (partsIndexWeaponL == i && !IsHiddenWeaponLSprite) {
                    v += this.weaponLCoordinate;
                } else if (partsIndexWeaponR == i && !IsHiddenWeaponRSprite) {
                    v += this.weaponRCoordinate;
                }
                // When isRight is false, z is negated, which flips the draw order of the parts
                // rather than their x position.
                if (!isRight) {
                    v.z = v.z * -1;
                }
	            partsTransform[i].localPosition = v;
            }
        }

		// Only yaw is kept on the root; pitch and roll are cleared.
		if(rootTransform != null){
			Quaternion q = rootTransform.localRotation;
			Vector3 e = q.eulerAngles;
			e.x = e.z = 0;
			q.eulerAngles = e;
			rootTransform.localRotation = q;
		}
	}

	/// <summary>
	/// Equipment slots are filled from data.Attach, not from the AvatarData field the id came from.
	/// With multiDeco false, each equip hides its partner slot, so in the order WeaponL, WeaponR,
	/// DecoB, DecoH a later item of a pair clears an earlier one.
	/// </summary>
	public void SetSprite(AvatarData avd, Color32 _dressColor, bool isDeco=false, bool multiDeco=false){
        HeadSpriteName = avd.HeadId;
        BodySpriteName = avd.BodyId;
        Body2SpriteName = avd.BodyId2;
        LegLSpriteName = avd.LeftLegId;
        LegL2SpriteName = avd.LeftLegId2;
        LegRSpriteName = avd.RightLegId;
        LegR2SpriteName = avd.RightLegId2;
        ArmLSpriteName = avd.LeftArmId;
        ArmL2SpriteName = avd.LeftArmId2;
        ArmRSpriteName = avd.RightArmId;
        ArmR2SpriteName = avd.RightArmId2;

		// A false return means no manager or no data was found for the id, so the slot is hidden
		// instead.
		if(!EquipParts(avd.WeaponL, multiDeco)){
			WeaponLSpriteName = "none";
		}
		if(!EquipParts(avd.WeaponR, multiDeco)){
			WeaponRSpriteName = "none";
		}
		if(!EquipParts(avd.DecoB, multiDeco)){
			DecoBSpriteName = "none";
		}
		if(!EquipParts(avd.DecoH, multiDeco)){
			DecoHSpriteName = "none";
		}
		
        SetDressColor(_dressColor);
        // The previous ids are taken from the saved data and replace those the equip calls
        // recorded. preDecoHSpriteId keeps whatever the equip calls left.
        preWeaponLSpriteId = avd.PreWeaponLSpriteId;
        preWeaponRSpriteId = avd.PreWeaponRSpriteId;
        preDecoBSpriteId = avd.PreDecoBSpriteId;
    }

	///////////////////////////////////////////////////////////////////////////////////////////
	public void SetSkinColor(Color32 col, bool isBody=false){
		// Skin goes on the first layer of each limb, and on body2 only when isBody is true; the
		// head is never tinted.
		if(isBody){ body2.color = col; }else{ body2.color = Color.white; }
		legL.color = col;
		legR.color = col;
		armL.color = col;
		armR.color = col;
		skinColor = col;
	}

	public void SetSkinColor(float r, float g, float b, float a=1.0f, bool isBody=false){
		// Float channels run from 0 to 1 and become bytes in Color32, so 1.0 gives 255 and 0.5
		// gives about 128.
		SetSkinColor((Color32)new Color(r, g, b, a), isBody);
	}


	public void SetDressColor(Color32 col){
		// Dress colour goes on the body and on the second layer of each limb, the layers that
		// SetSkinColor leaves alone.
		body.color = col;
		legL2.color = col;
		legR2.color = col;
		armL2.color = col;
		armR2.color = col;
		dressColor = col;
	}

	public void SetDressColor(float r, float g, float b, float a=1.0f){
		SetDressColor((Color32)new Color(r, g, b, a));
	}
	///////////////////////////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// アバターのコピー
	/// </summary>
	public void CopyAvatar(AvatarController src){
		// A null source leaves this avatar unchanged.
		if(src == null){
			return;
		}

		// Each part below is copied by id; a part hidden on the source is hidden here and keeps
		// its own old sprite id.
		HeadSprite = src.HeadSprite;
		
		if(src.IsHiddenBodySprite){
            body.Hide(true);
        }else{
            body.Hide(false);
            BodySprite = src.BodySprite;
		}

		if(src.IsHiddenBody2Sprite){
            body2.Hide(true);
        }else{
            body2.Hide(false);
            Body2Sprite = src.Body2Sprite;
		}

		if(src.IsHiddenLegLSprite){
            legL.Hide(true);
        }else{
            legL.Hide(false);
            LegLSprite = src.LegLSprite;
		}

		if(src.IsHiddenLegL2Sprite){
            legL2.Hide(true);
        }else{
            legL2.Hide(false);
            LegL2Sprite = src.LegL2Sprite;
		}

		if(src.IsHiddenLegRSprite){
            legR.Hide(true);
        }else{
            legR.Hide(false);
            LegRSprite = src.LegRSprite;
		}

		if(src.IsHiddenLegR2Sprite){
            legR2.Hide(true);
        }else{
            legR2.Hide(false);
            LegR2Sprite = src.LegR2Sprite;
		}

		if(src.IsHiddenArmLSprite){
            armL.Hide(true);
        }else{
            armL.Hide(false);
            ArmLSprite = src.ArmLSprite;
		}

		if(src.IsHiddenArmL2Sprite){
            armL2.Hide(true);
        }else{
            armL2.Hide(false);
            ArmL2Sprite = src.ArmL2Sprite;
		}

		if(src.IsHiddenArmRSprite){
            armR.Hide(true);
        }else{
            armR.Hide(false);
            ArmRSprite = src.ArmRSprite;
		}

		if(src.IsHiddenArmR2Sprite){
            armR2.Hide(true);
        }else{
            armR2.Hide(false);
            ArmR2Sprite = src.ArmR2Sprite;
		}

		if(src.IsHiddenWeaponRSprite){
            weaponR.Hide(true);
        }else{
            weaponR.Hide(false);
            // The int setters used for equipment leave the pre ids alone, which are copied from
            // the source at the end.
            WeaponRSprite = src.WeaponRSprite;
			weaponRCoordinate = src.WeaponRCoordinate;
			// The offset is applied to the transform at once, so the copy matches without waiting
			// for ResetTransform. A slot hidden on the source keeps this avatar's old offset.
			partsTransform[partsIndexWeaponR].localPosition = defaultPartsPosition[partsIndexWeaponR] + weaponRCoordinate;
		}
		
		if(src.IsHiddenWeaponLSprite){
            weaponL.Hide(true);
        }else{
            weaponL.Hide(false);
            WeaponLSprite = src.WeaponLSprite;
			weaponLCoordinate = src.WeaponLCoordinate;
			partsTransform[partsIndexWeaponL].localPosition = defaultPartsPosition[partsIndexWeaponL] + weaponLCoordinate;
		}
		
		if(src.IsHiddenDecoBSprite){
            decoB.Hide(true);
        }else{
            decoB.Hide(false);
            DecoBSprite = src.DecoBSprite;
			decoBCoordinate = src.DecoBCoordinate;
			partsTransform[partsIndexDecoB].localPosition = defaultPartsPosition[partsIndexDecoB] + decoBCoordinate;
		}
	
		if(src.IsHiddenDecoHSprite){
            decoH.Hide(true);
        }else{
            decoH.Hide(false);
            DecoHSprite = src.DecoHSprite;
			decoHCoordinate = src.DecoHCoordinate;
			partsTransform[partsIndexDecoH].localPosition = defaultPartsPosition[partsIndexDecoH] + decoHCoordinate;
		}

        // The flag is copied before SetSkinColor, because it decides whether body2 gets the skin
        // colour.
        isBody2SkinColor = src.IsBody2SkinColor;
        SetSkinColor(src.SkinColor, isBody2SkinColor == 1);
        SetDressColor(src.DressColor);
        preWeaponLSpriteId = src.preWeaponLSpriteId;
        preWeaponRSpriteId = src.preWeaponRSpriteId;
        preDecoBSpriteId = src.preDecoBSpriteId;
        preDecoHSpriteId = src.preDecoHSpriteId;
    }

	//ショップ用のみ使用 壊しちゃダメ
	public void BodyParts(AvatarBodyData abd){
		// Loads a body set by name, and any name of "none" hides that layer.
		if(abd == null){ return; }

        BodySpriteName = abd.BodyId;
        Body2SpriteName = abd.BodyId2;
        LegLSpriteName = abd.LeftLegId;
        LegL2SpriteName = abd.LeftLegId2;
        LegRSpriteName = abd.RightLegId;
        LegR2SpriteName = abd.RightLegId2;
        ArmLSpriteName = abd.LeftArmId;
        ArmL2SpriteName = abd.LeftArmId2;
        ArmRSpriteName = abd.RightArmId;
        ArmR2SpriteName = abd.RightArmId2;

        // A weapon is hidden when both layers of its arm are hidden. BodyPartsItem has no such
        // step.
        if (armL.IsHidden() && armL2.IsHidden()) weaponL.Hide(true);
        if (armR.IsHidden() && armR2.IsHidden()) weaponR.Hide(true);

        SetDressColor(abd.DefaultColor);

        isBody2SkinColor = abd.IsBody2SkinColor;
        // The new body set only changes the body2 flag; the stored skin colour is reapplied with
        // it.
        SetSkinColor(skinColor, IsBody2SkinColor == 1);
    }

    public void BodyPartsItem(AvatarBodyData abd) {
        if (abd == null) { return; }

        BodySpriteName = abd.BodyId;
        Body2SpriteName = abd.BodyId2;
        LegLSpriteName = abd.LeftLegId;
        LegL2SpriteName = abd.LeftLegId2;
        LegRSpriteName = abd.RightLegId;
        LegR2SpriteName = abd.RightLegId2;
        ArmLSpriteName = abd.LeftArmId;
        ArmL2SpriteName = abd.LeftArmId2;
        ArmRSpriteName = abd.RightArmId;
        ArmR2SpriteName = abd.RightArmId2;

        SetDressColor(abd.DefaultColor);

        isBody2SkinColor = abd.IsBody2SkinColor;
        SetSkinColor(skinColor, IsBody2SkinColor == 1);
    }


    /// <summary>
    /// 比較していた装備だったら元に戻す
    /// </summary>
    public void UndoEquipParts() {
        // Restores each slot from the recorded ids by using the id setters, which leave those ids
        // unchanged, so calling it twice gives the same result. Coordinate offsets and positions
        // are not restored.
        if (preWeaponLSpriteId < 0) {
            weaponL.Hide(true);
        } else {
            weaponL.Hide(false);
            WeaponLSprite = preWeaponLSpriteId;
        }
        if (preWeaponRSpriteId < 0) {
            weaponR.Hide(true);
        } else {
            weaponR.Hide(false);
            WeaponRSprite = preWeaponRSpriteId;
        }
        if (preDecoBSpriteId < 0) {
            decoB.Hide(true);
        } else {
            decoB.Hide(false);
            DecoBSprite = preDecoBSpriteId;
        }
        if (preDecoHSpriteId < 0) {
            decoH.Hide(true);
        } else {
            decoH.Hide(false);
            DecoHSprite = preDecoHSpriteId;
        }
    }

    public bool EquipParts(string partsId, bool multiDeco=false) {
        // Returns true only when the manager exists and knows the id. The explicit cast throws if
        // the data found is not AvatarEquipmentData.
        if (AvatarPartsManager.Instance != null) {
            AvatarPartsData apd = AvatarPartsManager.Instance.GetAvatarPartsData(partsId);
            if (apd != null) {
                EquipParts((AvatarEquipmentData)apd, multiDeco);
                return true;
            }
        }
        return false;
    }

    public void EquipParts(AvatarEquipmentData data, bool multiDeco=false) {
        // Null data changes no sprite but clears all four previous ids, so a later undo hides
        // every equipment slot.
        if (data == null) {
            preWeaponLSpriteId = -1;
            preWeaponRSpriteId = -1;
            preDecoBSpriteId = -1;
            preDecoHSpriteId = -1;
            return;
        }
        // All four current ids are stored whether or not the sprites are hidden. Slots that the
        // switch then sets by name replace this with -1 or the visible id, and untouched slots
        // keep the raw id.
        preWeaponLSpriteId = WeaponLSprite;
        preWeaponRSpriteId = WeaponRSprite;
        preDecoBSpriteId = DecoBSprite;
        preDecoHSpriteId = DecoHSprite;

        // The index stays -1 for attach 0 and for unknown values, so no part is moved.
        int i = -1;
        switch (data.Attach) {
		case 0: // nothing
			RemoveEquipParts();
			break;
		case 1: // DecoH
			DecoHSpriteName = data.Id;
			decoHCoordinate = data.Coordinate;
			// When multiDeco is false, equipping one decoration hides the other and clears its
			// offset. The weapon cases pair left and right the same way.
			if(!multiDeco){				
                DecoBSpriteName = "none";
				decoBCoordinate = Vector3.zero;
			}
			i = partsIndexDecoH;
			break;
		case 2: // DecoB
			DecoBSpriteName = data.Id;
			decoBCoordinate = data.Coordinate;
			if(!multiDeco){				
                DecoHSpriteName = "none";
				decoHCoordinate = Vector3.zero;
			}
			i = partsIndexDecoB;
			break;
		case 3: // WeaponR 右手
			WeaponRSpriteName = data.Id;
			weaponRCoordinate = data.Coordinate;
			if(!multiDeco){
				WeaponLSpriteName = "none";
				weaponLCoordinate = Vector3.zero;
			}
			i = partsIndexWeaponR;
			break;
		case 4: // WeaponL 左手
			WeaponLSpriteName = data.Id;
			weaponLCoordinate = data.Coordinate;
			if(!multiDeco){
				WeaponRSpriteName = "none";
				weaponRCoordinate = Vector3.zero;
			}
			i = partsIndexWeaponL;
			break;
		default:
			break;
		}

        // The move is made only for an index above zero, so -1 and the part in packed slot 0 are
        // never repositioned here.
        if (i > 0) {
            partsTransform[i].localPosition = defaultPartsPosition[i] + data.Coordinate;
        }
    }

    public string GetEquipReverse(string partsId) {
        if (AvatarPartsManager.Instance != null) {
            // Using "as" means that a part that is not equipment gives "-1" instead of an error,
            // and IsReverse reads "-1" as no reverse.
            AvatarEquipmentData data = AvatarPartsManager.Instance.GetAvatarPartsData(partsId) as AvatarEquipmentData;
            if (data != null) {
                return data.IdReverse;
            }
        }
        return "-1";
    }

    public void RemoveEquipParts() {
        // Each name setter records the current visible id as previous before hiding, so
        // UndoEquipParts can bring the removed items back.
        DecoHSpriteName = "none";
        DecoBSpriteName = "none";
        WeaponLSpriteName = "none";
        WeaponRSpriteName = "none";
        decoHCoordinate = Vector3.zero;
        decoBCoordinate = Vector3.zero;
        weaponLCoordinate = Vector3.zero;
        weaponRCoordinate = Vector3.zero;
    }

    //ショップ用のみ使用 壊しちゃダメ
    public GameObject GetParts(string name){
		// Walks the raw parts list, so root and parts with unknown names can be found too; the
		// first matching name wins, and null is returned if none match.
		foreach(GameObject obj in parts){
			if(obj != null){
				if(obj.name == name){
					return obj;
				}
			}
		}
		
		return null;
	}

    public void EquipDecoH(string decoH) {
        // The data is looked up in AvatarLibrary rather than the manager. Only the transform
        // moves: decoHCoordinate is not updated, so a later ResetTransform uses the old stored
        // offset.
        AvatarEquipmentData data = AvatarLibrary.GetAvatarEquipmentData(decoH);
        if (data != null) {
            int i = partsIndexDecoH;
            // The position is set before the sprite name, and the partner slot is not cleared
            // here, unlike EquipParts.
            partsTransform[i].localPosition = defaultPartsPosition[i] + data.Coordinate;
            DecoHSpriteName = decoH;
        }
    }

    public void EquipDecoB(string decoB) {
        AvatarEquipmentData data = AvatarLibrary.GetAvatarEquipmentData(decoB);
        if (data != null) {
            int i = partsIndexDecoB;
            partsTransform[i].localPosition = defaultPartsPosition[i] + data.Coordinate;
            DecoBSpriteName = decoB;
        }
    }

    public bool IsReverse(string id) {
        // Returns false for null, empty and a fixed set of marker ids; any other string returns
        // true without a lookup.
        if(string.IsNullOrEmpty(id)){ return false; }
		if(id == "-1"){ return false; }
		if(id == "Deco_Air"){ return false; }
        if (id == "null") { return false; }
        if (id == "none") { return false; }
 
        return true;
    }

	public void SetSpriteHead(string headId){
		// Null or empty ids leave the current sprite as it is, while "none" is still passed on,
		// and for parts other than the head it hides them.
		if(!string.IsNullOrEmpty(headId)){
            HeadSpriteName = headId;
		}
	}

	public void SetSpriteBody(string bodyId, string bodyId2){
		if(!string.IsNullOrEmpty(bodyId)){
			BodySpriteName = bodyId;
		}
		
		if(!string.IsNullOrEmpty(bodyId2)){
            Body2SpriteName = bodyId2;
		}
	}

	public void SetSpriteWeaponL(string id){
		if(!string.IsNullOrEmpty(id)){			
            WeaponLSpriteName = id;
		}
	}

	public void SetSpriteWeaponR(string id){
		if(!string.IsNullOrEmpty(id)){
			WeaponRSpriteName = id;
		}
	}

	public void SetSpriteDecoH(string id){
		if(!string.IsNullOrEmpty(id)){
			DecoHSpriteName = id;
		}
	}

	public void SetSpriteDecoB(string id){
		if(!string.IsNullOrEmpty(id)){
            DecoBSpriteName = id;
		}
	}

}
