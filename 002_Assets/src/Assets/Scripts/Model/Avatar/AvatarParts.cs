/*
 * Abstract base for avatar appearance data: ids for the head, body, arms and legs, an overlay id
 * for body, arms and legs, "Reverse" ids for the body, weapons and decorations, previous sprite
 * ids, and skin and dress colours. Every field is reached through a plain get/set property, so
 * callers read and write the state directly with no checks or side effects.
 */
using UnityEngine;

public abstract class AvatarParts {

    #region メンバー

    /// <summary>
    /// Part ids have no initializer and start as null, unlike the weapon and decoration ids below,
    /// which start as "none".
    /// </summary>
    protected string headId;

    protected string bodyId;
    protected string bodyId2;         // body overlay

    /// <summary>
    /// The body is the only body part with a "Reverse" id here; arms, legs and head have none.
    /// </summary>
    protected string bodyIdReverse;

    protected string rightArmId;
    protected string rightArmId2;     // body overlay
    protected string leftArmId;
    protected string leftArmId2;      // body overlay

    protected string rightLegId;
    protected string rightLegId2;     // body overlay
    protected string leftLegId;
    protected string leftLegId2;      // body overlay

    /// <summary>
    /// This is an int, not a bool, and it starts at 0 because it has no initializer.
    /// </summary>
    protected int isBody2SkinColor;   // body overlayのskinが元のskinに戻るフラグ

    /// <summary>
    /// "none" is the starting value for each weapon and decoration slot, so an unset slot reads as
    /// "none" rather than null.
    /// </summary>
    protected string weaponL = "none";
    protected string weaponR = "none";
    protected string decoB   = "none";
    protected string decoH   = "none";

    /// <summary>
    /// Mirrors the four ids above slot by slot, with the same "none" default.
    /// </summary>
    protected string weaponLReverse = "none";
    protected string weaponRReverse = "none";
    protected string decoBReverse = "none";
    protected string decoHReverse = "none";

    /// <summary>
    /// These start at -1, so a slot with no stored previous sprite id reads as -1.
    /// </summary>
    protected int preWeaponLSpriteId = -1;
    protected int preWeaponRSpriteId = -1;
    protected int preDecoBSpriteId = -1;
    protected int preDecoHSpriteId = -1;
    /// <summary>
    /// new Color32() leaves all four channels, alpha included, at 0.
    /// </summary>
    protected Color32 skinColor = new Color32();
    /// <summary>
    /// Color.white is a Color and is converted implicitly to Color32, giving 255 in every channel.
    /// </summary>
    protected Color32 dressColor = Color.white;
    #endregion

    #region アクセサ
    /// <summary>
    /// These accessors pass values straight through, so null, an empty string or any other id is
    /// stored as given.
    /// </summary>
    public string HeadId
    {
        get { return this.headId; }
        set { this.headId = value; }
    }

    public string BodyId
    {
        get { return this.bodyId; }
        set { this.bodyId = value; }
    }
    public string BodyId2
    {
        get { return this.bodyId2; }
        set { this.bodyId2 = value; }
    }

    public string BodyIdReverse
    {
        get { return this.bodyIdReverse; }
        set { this.bodyIdReverse = value; }
    }

    public string RightArmId
    {
        get { return this.rightArmId; }
        set { this.rightArmId = value; }
    }
    public string RightArmId2
    {
        get { return this.rightArmId2; }
        set { this.rightArmId2 = value; }
    }
    public string LeftArmId
    {
        get { return this.leftArmId; }
        set { this.leftArmId = value; }
    }
    public string LeftArmId2
    {
        get { return this.leftArmId2; }
        set { this.leftArmId2 = value; }
    }

    public string RightLegId
    {
        get { return this.rightLegId; }
        set { this.rightLegId = value; }
    }
    public string RightLegId2
    {
        get { return this.rightLegId2; }
        set { this.rightLegId2 = value; }
    }
    public string LeftLegId
    {
        get { return this.leftLegId; }
        set { this.leftLegId = value; }
    }
    public string LeftLegId2
    {
        get { return this.leftLegId2; }
        set { this.leftLegId2 = value; }
    }

    public string WeaponL
    {
        get { return this.weaponL; }
        set { this.weaponL = value; }
    }

    public string WeaponR
    {
        get { return this.weaponR; }
        set { this.weaponR = value; }
    }

    public string DecoB
    {
        get { return this.decoB; }
        set { this.decoB = value; }
    }

    public string DecoH
    {
        get { return this.decoH; }
        set { this.decoH = value; }
    }

    public string WeaponLReverse
    {
        get { return this.weaponLReverse; }
        set { this.weaponLReverse = value; }
    }

    public string WeaponRReverse
    {
        get { return this.weaponRReverse; }
        set { this.weaponRReverse = value; }
    }

    public string DecoBReverse
    {
        get { return this.decoBReverse; }
        set { this.decoBReverse = value; }
    }

    public string DecoHReverse
    {
        get { return this.decoHReverse; }
        set { this.decoHReverse = value; }
    }

    /// <summary>
    /// Writing one of these does not reset the matching slot id above, and changing a slot id does
    /// not reset it; each pair is set on its own.
    /// </summary>
    public int PreWeaponLSpriteId
    {
        get { return this.preWeaponLSpriteId; }
        set { this.preWeaponLSpriteId = value; }
    }

    public int PreWeaponRSpriteId
    {
        get { return this.preWeaponRSpriteId; }
        set { this.preWeaponRSpriteId = value; }
    }

    public int PreDecoBSpriteId
    {
        get { return this.preDecoBSpriteId; }
        set { this.preDecoBSpriteId = value; }
    }

    public int PreDecoHSpriteId
    {
        get { return this.preDecoHSpriteId; }
        set { this.preDecoHSpriteId = value; }
    }
    public Color32 SkinColor
    {
        get { return this.skinColor; }
        set { this.skinColor = value; }
    }
    /// <summary>
    /// The setter accepts any int, not only 0 or 1.
    /// </summary>
    public int IsBody2SkinColor
    {
        get { return this.isBody2SkinColor; }
        set { this.isBody2SkinColor = value; }
    }
    /// <summary>
    /// Returns the stored Color32 by value, so changing the returned colour does not alter this
    /// field.
    /// </summary>
    public Color32 DressColor
    {
        get { return this.dressColor; }
        set { this.dressColor = value; }
    }
    #endregion
}
