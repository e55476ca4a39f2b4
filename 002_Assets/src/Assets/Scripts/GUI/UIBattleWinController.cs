/*
 * Shows the battle-win result screen. Init stops the BGM, plays the first clip in se, loads the
 * mission for UIController's current ID, wires the next button to BattleEnd, fills the reward
 * widgets through WinSetting and starts CheckSound. CheckSound switches to se[1] as BGM once that
 * opening effect has finished. WinSetting starts Production, which zooms the result sprite down,
 * and fills coin, jewel, floor and dropped-item widgets from the stored battle score,
 * BattleController and the mission data. missionData is set in Init and read by WinSetting, so
 * Init must run first; Close, also reached through End, opens the FloorUpgradeListPanel menu.
 */
using UnityEngine;
using System.Collections;

public class UIBattleWinController : UISubController {
    // ==============================================
    // variables
    // ==============================================
    public UISpriteGroupButton next;
    public tk2dSprite resultSprite;

    public UIMissionItem uiMissionItem;

    public SpriteText rewardLabel;
    public tk2dSprite coinIcon;
    public SpriteText coinValue;

    public tk2dSprite jewelIcon;
    public SpriteText jewelValue;

    public tk2dSprite cmFrame;
    public tk2dSprite itemIcon;
    public SpriteText itemLabel;
    public SpriteText itemName;
    public SpriteText storeLabel;
    public SpriteText storeName;
    public SpriteText fixedLabel;

    public SpriteText floorLabel;

    public tk2dSprite quararixLogo;

    public AudioClip[] se;
    public AudioClip seButton;
    
    /// <summary>
    /// Set from MissionLibrary in Init and read without a null check throughout WinSetting.
    /// </summary>
    private MissionData missionData;
    
    /// <summary>
    /// Handle returned by playSe for the opening effect; CheckSound polls it to learn when that
    /// effect has stopped.
    /// </summary>
    private int soundId;
    /// <summary>
    /// Production starts the result sprite at maxScale and subtracts speed each frame while the
    /// scale is above 1. With 5.0 and 0.5 it draws 5.0, 4.5, … 1.5 (eight frames) and then snaps to
    /// 1.
    /// </summary>
    public float maxScale = 5.0f;
    public float speed = 0.5f;
    
    /// <summary>
    /// チュートリアルチェック
    /// </summary>
    protected override void CheckTutorial()
    {
        // A non-empty item ID means something dropped in this battle, and only then is the
        // t_BattleC tutorial started, once, until it is finished.
        string itemId = BattleController.Instance.GetItemId;
        
        // アイテムゲット時に更新
        if(!string.IsNullOrEmpty(itemId)){
            if(!TutorialManager.IsFinish("t_BattleC")){
                TutorialManager.Instance.StartTutorial("t_BattleC",null,false);
            }
        }
    }
    
    // =============================================
    // 初期化
    // =============================================
    public override void Init()
    {
        soundId = 0;
        BriterenSoundManager.stopAllBgm(0);
        // Kept so CheckSound can tell when this clip ends and hand over to se[1].
        soundId = BriterenSoundManager.playSe(se[0], 1.0f, 1.0f, false);
        
        int id = UIController.Instance.CurrentID;
        
        missionData = MissionLibrary.GetData(id);
        
        if(uiMissionItem != null){
            // Fills the mission panel with this mission; the 0 and null arguments are passed as
            // they stand.
            uiMissionItem.InitSetting(0, missionData, null);
        }
        
        if(next != null){
            // The button calls the method by its name string on this object, so that string must
            // keep matching the private BattleEnd below.
            next.button.scriptWithMethodToInvoke = this;
            next.button.methodToInvoke = "BattleEnd";
            next.Hide(false);
        }
        
        // WinSetting uses missionData, so it runs after the lookup above; isInit is set only after
        // all setup is done.
        WinSetting();
        StartCoroutine(CheckSound());
            
        isInit = true;
    }
    
    public override void Close()
    {
        isInit = false;
        // Moves on to the floor upgrade list, whose Close in turn calls
        // BattleController.BattleEnd.
        UIController.Instance.CallMenu("FloorUpgradeListPanel", 0, true, true, true);
    }
    
    /// <summary>
    /// Ends this instance.
    /// </summary>
    public override void End()
    {
        Close();
    }
    
    private void WinSetting()
    {
        StartCoroutine(Production("success"));
        
        if(coinIcon != null){
            coinIcon.Hide(false);
        }
        
        if(rewardLabel != null){
            rewardLabel.Text = LanguageLibrary.GetText("RewardLabel");
        }

        int coin = 0;
        int jewel = 0;
        // Coin and jewel rewards are read only when a stored battle record exists. Without one
        // both stay 0, so the coin label shows 0 and the jewel row is hidden.
        BattleScoreData data = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo(missionData.Id);
        if (data != null)
        {
            // Passes Win - 1, so a record whose Win count is 1 asks GetCoin for entry 0.
            coin = missionData.GetCoin(data.Win - 1);
            jewel = missionData.Jewel;
        }
        if(coinValue != null){
            coinValue.Text = coin.ToString();
        }
        
        // Zero or negative jewels hide both the icon and the value instead of showing 0.
        if(jewel <= 0)
        {
            if(jewelIcon != null)
            {
                jewelIcon.Hide(true);
            }
            if(jewelValue != null)
            {
                jewelValue.Hide(true);
            }
        }
        else
        {
            if(jewelIcon != null)
            {
                jewelIcon.Hide(false);
            }
            if(jewelValue != null)
            {
                jewelValue.Text = jewel.ToString();
                jewelValue.Hide(false);
            }
        }
        
        if(floorLabel != null){
            // Shows the shop on the floor where the kill happened, in its industry colour. When
            // there is no FloorData for it, white NoneMVPFloor text is shown instead.
            FloorData data_ = FloorManager.GetFloorData(BattleController.Instance.KillFloor);
            if(data_ != null){
                ShopData shopData = ShopLibrary.GetData(data_.FloorId);
                floorLabel.color = shopData.IndustryColor;
                floorLabel.Text = shopData.GetName(MoveTowerDimension.Instance.CurrentDimension);
            }else{
                floorLabel.color = Color.white;
                floorLabel.Text = LanguageLibrary.GetText("NoneMVPFloor");
            }
        }
        
        if(cmFrame != null){
            cmFrame.Hide(false);
        }
        
        // The logo is visible only when this mission matches one of the two hunting IDs held by
        // QuararixManager.
        if(missionData.Id == QuararixManager.Instance.huntingId1 || missionData.Id == QuararixManager.Instance.huntingId2){
            if(quararixLogo != null){
                quararixLogo.Hide(false);
            }
        }else{
            if(quararixLogo != null){
                quararixLogo.Hide(true);
            }
        }
        
        string itemId = string.Empty;
        // A negative index means nothing dropped. All item and store widgets are hidden,
        // NoGetCrazyMenu is shown, and the method returns early; fixedLabel is used without a null
        // check.
        int index = BattleController.Instance.GetItemIndex;
        
        if(index >= 0){
            // The same index selects both the item ID and, below, its entry in ItemType.
            itemId = missionData.ItemId[index];
        }else{
            if(itemIcon != null){
                itemIcon.Hide(true);
            }
            if(itemLabel != null){
                itemLabel.Hide(true);
            }
            if(itemName != null){
                itemName.Hide(true);
            }
            if(storeLabel != null){
                storeLabel.Hide(true);
            }
            if(storeName != null){
                storeName.Hide(true);
            }
            fixedLabel.Text = LanguageLibrary.GetText("NoGetCrazyMenu");
            return;
        }
        
        // There are three cases. ItemType 0 outside boss battles is a menu item sold in a shop,
        // and ItemType 1 is an event avatar part. A boss battle whose entry is not type 1 shows no
        // item. Any other combination leaves the item widgets as they were.
        if(missionData.ItemType[index] == 0 && missionData.Type != BattleController.BattleMode.BossBattle)
        {
            if(!string.IsNullOrEmpty(itemId)){
                ShopData shopData = ShopLibrary.GetDataForCrazyMenuName(itemId);
                if(itemIcon != null){
                    // The goods image and name are looked up for character ID4.
                    itemIcon.spriteId = itemIcon.GetSpriteIdByName(shopData.GetGoodsImageName(Constants.CharacterID.ID4));
                    itemIcon.Hide(false);
                }
                if(itemLabel != null){
                    itemLabel.Text = LanguageLibrary.GetText("GoodsNameLabel");
                    itemLabel.Hide(false);
                }
                if(itemName != null){
                    itemName.Text = shopData.GetItemName(Constants.CharacterID.ID4);
                    // Left-anchored at x -0.15 next to itemLabel. The type 1 branch re-centres
                    // itemName, so each branch sets both anchor and position itself.
                    itemName.SetAnchor(SpriteText.Anchor_Pos.Middle_Left);
                    itemName.transform.localPosition = new Vector3(-0.15f, 0.0f, 0.0f);
                    itemName.Hide(false);
                }
                if(storeLabel != null){
                    storeLabel.Text = LanguageLibrary.GetText("SalesStoreLabel");
                    storeLabel.Hide(false);
                }
                if(storeName != null){
                    storeName.color = shopData.IndustryColor;
                    storeName.Text = shopData.GetName(MoveTowerDimension.Instance.CurrentDimension);
                    storeName.Hide(false);
                }
                fixedLabel.Text = LanguageLibrary.GetText("GetCrazyMenu");
            }
            else
            {
                if(itemIcon != null){
                    itemIcon.Hide(true);
                }
                if(itemLabel != null){
                    itemLabel.Hide(true);
                }
                if(itemName != null){
                    itemName.Hide(true);
                }
                if(storeLabel != null){
                    storeLabel.Hide(true);
                }
                if(storeName != null){
                    storeName.Hide(true);
                }
                fixedLabel.Text = LanguageLibrary.GetText("NoGetCrazyMenu");
            }
        }
        else if(missionData.ItemType[index] == 1)
        {
            if(storeLabel != null){
                storeLabel.Hide(true);
            }
            if(storeName != null){
                storeName.Hide(true);
            }
            // Event items have no shop, so the store row and the item label are hidden whatever
            // the ID.
            if(itemLabel != null){
                itemLabel.Hide(true);
            }
            // The literal ID "none" stands for no event item in this slot.
            if(itemId == "none"){
                if(itemIcon != null){
                    itemIcon.Hide(true);
                }
                if(itemLabel != null){
                    itemLabel.Hide(true);
                }
                if(itemName != null){
                    itemName.Hide(true);
                }
                fixedLabel.Text = LanguageLibrary.GetText("NoGetMissionEventItem");
            }else{
                if(itemIcon != null){
                    itemIcon.spriteId = itemIcon.GetSpriteIdByName(itemId);
                    itemIcon.Hide(false);
                }
                if(itemName != null){
                    // The name is shown only when AvatarPartsManager knows the part; otherwise
                    // itemName keeps its previous state.
                    AvatarPartsData partsData = AvatarPartsManager.Instance.GetAvatarPartsData(itemId);
                    if(partsData != null){
                        itemName.Text = partsData.GetName();
                        itemName.SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
                        itemName.transform.localPosition = Vector3.zero;
                        itemName.Hide(false);
                    }
                }
                fixedLabel.Text = LanguageLibrary.GetText("GetMissionEventItem");
            }
        }
        else if(missionData.Type == BattleController.BattleMode.BossBattle)
        {
            if(itemIcon != null){
                itemIcon.Hide(true);
            }
            if(itemLabel != null){
                itemLabel.Hide(true);
            }
            if(itemName != null){
                itemName.Hide(true);
            }
            if(storeLabel != null){
                storeLabel.Hide(true);
            }
            if(storeName != null){
                storeName.Hide(true);
            }
            fixedLabel.Text = LanguageLibrary.GetText("NoGetCrazyMenu");
        }
    }
    
    /// <summary>
    /// Target of the next button, set by name in Init.
    /// </summary>
    private void BattleEnd()
    {
        BriterenSoundManager.playSe(seButton, 1.0f, 1.0f, false);
        EndMenu(-1);
    }
    
    /// <summary>
    /// Hides the result sprite until the panel has stopped transitioning, then shows spriteName and
    /// shrinks it from maxScale to 1, one step per frame.
    /// </summary>
    private IEnumerator Production(string spriteName)
    {
        if(resultSprite != null){
            resultSprite.Hide(true);
            while(panel.IsTransitioning){
                yield return null;
            }
            resultSprite.spriteId = resultSprite.GetSpriteIdByName(spriteName);
            resultSprite.Hide(false);
            
            float scale = maxScale;
            while(scale > 1.0f){
                resultSprite.scale = Vector3.one * scale;
                scale -= speed;
                yield return null;
            }
            // The loop stops on the last value above 1, so the scale is set to exactly 1 here.
            resultSprite.scale = Vector3.one;
        }
        yield return null;
    }
    
    /// <summary>
    /// Each frame checks whether the opening effect has stopped and, if so, starts se[1] as looping
    /// BGM and ends. It also ends without starting BGM once the app is no longer in battle mode.
    /// </summary>
    private IEnumerator CheckSound()
    {
        bool isLoop = true;
        while(isLoop){
            if(!BriterenSoundManager.IsPlaySe(soundId)){
                BriterenSoundManager.playBgm(se[1], 1.0f);
                isLoop = false;
            }
            
            if(!ApplicationDataManager.AppData.IsBattleMode())
            {
                isLoop = false;
            }
            
            yield return null;
        }
        yield return null;
    }
}
