/*
 * Lists three backup save slots with their timestamps and restores one after confirmation. Init
 * reads the slot times from SaveFileManager, shows each one as a date or as the EmptyDate text,
 * and wires the three buttons by method name to RecoverData0 through RecoverData2. RecoverData
 * remembers the chosen slot and shows a confirmation with its month, day and time.
 * TapPopUpNextButton then stops the music, closes the menu and asks SaveFileManager to restore
 * that slot. DateTime.MinValue marks an empty slot throughout.
 */
using UnityEngine;
using System;
using System.Globalization;

public class UIRecoveryDataPanel : UISubController
{
	/// <summary>
	/// 見出し
	/// </summary>
	public SpriteText panelTitleText;
	
	/// <summary>
	/// セーブデータの中身
	/// </summary>
	public SpriteText SaveData0;
	public SpriteText SaveData1;
	public SpriteText SaveData2;
	
	/// <summary>
	/// パネルタップ時のボタン
	/// </summary>
	public UIButton SaveDataBtn0;
	public UIButton SaveDataBtn1;
	public UIButton SaveDataBtn2;

	/// <summary>
	/// 下の説明文
	/// </summary>
	public SpriteText panelDesc;
	
	/// <summary>
	///  選択したZipFile
	/// </summary>
	private int targetZipFile;
	
    // 退避バックアップの時間を保存
	private DateTime[] saveDataDateTime;
	
	/// <summary>
	/// Chooses between fixed Japanese-style date text and the current culture's formats; it is set
	/// in Init only when slot times exist.
	/// </summary>
	private bool isJPN = true;
	
	public override void Init()
    {
		// セーブデータの時刻を取得
		saveDataDateTime = SaveFileManager.Instance.GetSavedFileInfo();
		
		// 見出し
		panelTitleText.Text = LanguageLibrary.GetText("RestoreDataLabel");
		
		// セーブデータの時刻
		if(saveDataDateTime == null)
		{
			// With no slot data, the buttons stay unwired and the slot labels keep their previous
			// text.
			return;
		}
		
		// 表記を日本語に、限定
		isJPN = LibraryManager.IsJapaneseLanguage();
		
		// 0
		if(saveDataDateTime[0] == DateTime.MinValue)
		{
			SaveData0.Text = LanguageLibrary.GetText("EmptyDate");
		}
		else if(isJPN)
		{
			// Japanese shows a fixed pattern of four-digit year, two-digit month and day, and
			// 24-hour time; other languages use the current culture's general pattern G.
			SaveData0.Text = string.Format("{0:yyyy/MM/dd HH:mm:ss}", saveDataDateTime[0]);
		}
		else
		{
			SaveData0.Text = string.Format("{0:G}", saveDataDateTime[0]);
		}

        // 1
		if(saveDataDateTime[1] == DateTime.MinValue)
		{
			SaveData1.Text = LanguageLibrary.GetText("EmptyDate");
		}
		else if(isJPN)
		{
			SaveData1.Text = string.Format("{0:yyyy/MM/dd HH:mm:ss}", saveDataDateTime[1]);
		}
		else
		{
			SaveData1.Text = string.Format("{0:G}", saveDataDateTime[1]);
		}
		
		// 2
		if(saveDataDateTime[2] == DateTime.MinValue)
		{
			SaveData2.Text = LanguageLibrary.GetText("EmptyDate");
		}
		else if(isJPN)
		{
			SaveData2.Text = string.Format("{0:yyyy/MM/dd HH:mm:ss}", saveDataDateTime[2]);
		}
		else
		{
			SaveData2.Text = string.Format("{0:G}", saveDataDateTime[2]);
		}
		
		// 空白にしておく
		panelDesc.Text = string.Empty;
		
		// タップした時に動くMethod
		SaveDataBtn0.scriptWithMethodToInvoke = this;
		SaveDataBtn0.methodToInvoke = "RecoverData0";
		
		SaveDataBtn1.scriptWithMethodToInvoke = this;
		SaveDataBtn1.methodToInvoke = "RecoverData1";
		
		SaveDataBtn2.scriptWithMethodToInvoke = this;
		SaveDataBtn2.methodToInvoke = "RecoverData2";
	}
	
	
	/****************************
	           Method
	****************************/
	private void RecoverData0()
	{
		RecoverData(0);
	}
	private void RecoverData1()
	{
		RecoverData(1);
	}
	private void RecoverData2()
	{
		RecoverData(2);
	}
	/// <summary>
	/// The slot index is stored before the empty check, so tapping an empty slot still changes
	/// targetZipFile but shows no popup.
	/// </summary>
	private void RecoverData(int index)
	{
		// 選択したファイルを保存
		targetZipFile = index;
		
		// 空の場合は何もしない
		if(saveDataDateTime[index] == DateTime.MinValue)
		{
            return;
        }
		
		// 月
		string month = saveDataDateTime[index].Month.ToString();
		// 国際化を試みる
		string displayMonth = month;
		if(isJPN == false)
		{
			// 数値をテキストに変換
			int intMonth = 1;
	        // The month is turned into text and parsed back. For non-Japanese output, month 3
	        // becomes the current culture's name for March, while values outside 1 to 12 keep the
	        // number.
	        if(int.TryParse(displayMonth, out intMonth) && intMonth > 0 && intMonth < 13)
			{
				displayMonth = DateTimeFormatInfo.CurrentInfo.GetMonthName(intMonth);
			}
		}
		
		// 日
		string day = saveDataDateTime[index].Day.ToString();
		
		
		// 時間
		string time = string.Empty;
		if(isJPN)
		{
			time = saveDataDateTime[index].Hour+":"+saveDataDateTime[index].Minute.ToString("00");
		}
		else
		{
			string space = "AM";
		    int displayHour = saveDataDateTime[index].Hour;
			// Converts to a 12-hour clock: hour 0 gives 12 AM, 12 gives 12 PM and 15 gives 3 PM.
			// Minutes are padded to two digits, so 15:05 shows as 3:05 PM.
			if(saveDataDateTime[index].Hour >= 12)
			{
				space = "PM";
				if(displayHour > 12) displayHour -= 12;
			}
			if(displayHour == 0) displayHour = 12;
			time = displayHour+":"+saveDataDateTime[index].Minute.ToString("00")+" "+space;
		}
		
		// ポップアップ
		string head = LanguageLibrary.GetText("RestoreDataLabel");
		// Month, day and time fill placeholders 0, 1 and 2 of the localized RestoreDataMsg text.
		string mes  = string.Format( LanguageLibrary.GetText("RestoreDataMsg"), displayMonth, day ,time );
		
		popup.Setup(head, mes, null, this, true, 0, false);
		popup.Hide(false);
	}
	
	
	/****************************
	            UI
	****************************/
	protected override void TapPopUpNextButton()
	{
		// 現在のBGMを停止
		BriterenSoundManager.stopAllBgm(0.0f);
		
		// ポップアップMENUの非表示
        popup.Hide(true);
		// Music is stopped and the menu closed before the slot remembered in targetZipFile is
		// restored.
		EndMenu(-1);
	
		// データの差し戻し
		SaveFileManager.Instance.RetryGameInstance(targetZipFile, false);
	}
	
	// ポップアップBackボタン
	protected override void TapPopUpBackButton()
	{
		// ポップアップMENUの非表示
		popup.Hide(true);
	}
	
	protected override void TapPopUpCloseButton()
	{
		// The Close tap calls popup.Call instead of hiding the popup as the Back tap does.
		popup.Call();
	}
}
