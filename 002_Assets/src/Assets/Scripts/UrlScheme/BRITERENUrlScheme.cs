/*
 * Grants URL scheme promotion rewards, at most one per host. StartURLSchemeActivity runs on Start
 * and from CheckStatus. It compares each library host's PlayerPrefs state with the hosts stored in
 * the database. A host in state 1 that is not yet stored goes to ApplyAction, which grants jewels
 * and avatar parts, stores the host, shows a popup and sets the state to 2. A host in state 1 that
 * is already stored gets the duplicate popup and is also set to 2.
 */
using UnityEngine;
using System.Collections.Generic;

public class BRITERENUrlScheme : MonoBehaviour {
	UIPopUpMenu uiPopUpMenu;
	
	void Start () {
		StartURLSchemeActivity();
	}
	
	public void ApplyAction(URLSchemeData schemeData)
	{
		if(schemeData==null) return;
		
		// A Jewel value of zero or below grants nothing.
		if(schemeData.Jewel>0)
		{
			ApplicationDataManager.AppData.AddJewel(schemeData.Jewel, 0, true);
		}
		
		if( !string.IsNullOrEmpty(schemeData.AvatarPart))
		{
			// Codes are comma separated and each one is bought in turn, so "a,b" makes two
			// BuyParts calls.
			string[] avatarPartCodeList = schemeData.AvatarPart.Split(',');

			foreach(string avatarPartCode in avatarPartCodeList)
			{	
				AvatarPartsManager.Instance.BuyParts(avatarPartCode);
			}
		}
		
		if(!string.IsNullOrEmpty(schemeData.HostName))
		{
			CrazyTowerDatabaseHelper.Instance.InsertURLSchemeHost(schemeData.HostName);
		}

		string title =schemeData.GetTitle();
		string message = schemeData.GetMessage();

		uiPopUpMenu = UIController.Instance.CallPopUp(title, message, string.Empty, this);
		
		// State 2 stops a repeat, because only state 1 triggers any action.
		PlayerPrefs.SetInt(schemeData.HostName, 2);
	}
	
	public void CheckStatus()
	{
		StartURLSchemeActivity();
	}
	
	void DuplicatedPromo(string key)
	{
		PopUpData data = PopUpLibrary.GetData("DuplicatePromo");

		if(data!=null)
		{
			string title = LanguageLibrary.GetText(data.Title);
			string text = LanguageLibrary.GetText(data.Text);
			uiPopUpMenu = UIController.Instance.CallPopUp(title, text, data.Icon, this);
		}

		PlayerPrefs.SetInt(key, 2);
	}
	
	public void StartURLSchemeActivity()
	{
		Dictionary<string, int> dataChecker = null;
		List<string> fetchedList = CrazyTowerDatabaseHelper.Instance.SelectURLSchemeHosts();
		
		// Without a database host list, nothing is checked or granted.
		if(fetchedList == null) return;

		if(URLSchemeLibrary.Count > 0)
		{
			dataChecker = new Dictionary<string, int>();

			// Host names in the library must be unique, because Add throws on a repeated key.
			foreach(int key in URLSchemeLibrary.dataList.Keys)
				dataChecker.Add(URLSchemeLibrary.dataList[key].HostName, PlayerPrefs.GetInt(URLSchemeLibrary.dataList[key].HostName, 0));
			
			
			foreach(string key in dataChecker.Keys)
			{
				if(dataChecker[key] == 1 && ! (fetchedList.Contains(key)))
				{	
					ApplyAction(URLSchemeLibrary.GetDataWithHost(key));
					// The break limits each run to one reward, but duplicate popups for hosts
					// visited before it have already been shown.
					break;
				}
				else if(dataChecker[key] == 1 && (fetchedList.Contains(key)))
				{
					DuplicatedPromo(key);
				}
			}
		}
	}

	public void TapPopUpBackButton(){
		// The Back, Next and Close buttons all act on the most recently opened popup.
		uiPopUpMenu.Call();
	}
	
	public void TapPopUpNextButton(){
		uiPopUpMenu.Call();
	}
	
	public void TapPopUpCloseButton(){
		TapPopUpBackButton();
	}
}
