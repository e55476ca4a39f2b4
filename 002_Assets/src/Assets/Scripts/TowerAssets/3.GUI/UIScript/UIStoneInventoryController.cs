/*
 * Init fills the evolution-stone panel: the title, info and description texts come from
 * LanguageLibrary, and the three sweet names are set. The per-stone counts from
 * CrazyTowerDatabaseHelper are then written into the count labels in order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIStoneInventoryController : UISubController
{
    public SpriteText[] count;
    public SpriteText panelTitle;
    public SpriteText paneInfo;
    public SpriteText paneDesc;
    public SpriteText sweet0;
    public SpriteText sweet1;
    public SpriteText sweet2;

    public override void Init()
    {
        if(panelTitle != null){
            panelTitle.Text = LanguageLibrary.GetText("MonsterStoneButtonLabel");
        }

        if(paneInfo != null){
            paneInfo.Text = LanguageLibrary.GetText("CurrentSweetInfoMsg");
        }

        if (paneDesc != null) {
            paneDesc.Text = LanguageLibrary.GetText("CurrentSweetInfoDesc");
        }

        string _sweet0 = LanguageLibrary.GetText("Sweets1");
        // The first character of the localized Sweets1 text is dropped unless the text is exactly
        // "Candy".
        if(_sweet0 != "Candy") {
            _sweet0 = _sweet0.Substring(1);
        }
        if(sweet0 != null) {
            sweet0.Text = _sweet0;
        }

        if(sweet1 != null) {
            sweet1.Text = LanguageLibrary.GetText("Sweets2");
        }

        if(sweet2 != null) {
            sweet2.Text = LanguageLibrary.GetText("Sweets3");
        }

        if(count != null){
            List<int> amari = CrazyTowerDatabaseHelper.Instance.SelectEvolutionStone();
            // Counts are written only when there is one label per database value. Otherwise every
            // label keeps its old text. Each count entry must be non-null.
            if(count.Length == amari.Count)
            {
                for (int i = 0; i < count.Length; ++i)
                {
                    count[i].Text = amari[i].ToString();
                }
            }
        }

    }
}
