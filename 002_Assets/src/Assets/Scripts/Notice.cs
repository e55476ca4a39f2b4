/*
 * Downloads a JSON notice over HTTP, walks it token by token with a LitJson JsonReader, and fills
 * shared state: banner URLs on CrazyTowerDatabaseHelper, the static dynamicItem, and the jewel
 * change, bargain and buy-gift tables read through the getters. StartNoticeActivity drives the
 * reader and hands the same reader to the Parse methods, which each consume one array and leave
 * the reader just past it. The message then opens a popup once per info_id while today's date and
 * the app version fit the notice, and the popup button handlers save the read ids. Other code
 * reaches results through Instance, set in Start.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// notice, info download from server
public class Notice : MonoBehaviour {
	
	/// <summary>
	/// One jewel_list entry, stored in changeJewelDic under defaultJewel; enable is true only when
	/// the server sent 1.
	/// </summary>
	public class ChangeJewel{
		public int defaultJewel = 0;
		public int extJewel = 0;
		public bool enable = false;
	}
	
	/// <summary>
	/// One bargain_jewel entry; price holds jpPrice for Japanese and usPrice for every other
	/// language, and ParseBargainJewel never fills krPrice.
	/// </summary>
	public class BargainJewel{
		public int identifier = 0;
		public int jewel = 0;
		public string price;
		public string jpPrice;
		public string usPrice;
		public string krPrice;
		public string expire;
		public bool enable = false;
	}
	
	public class JewelBuyGift{
		public int targetJewel = 0;
		public string giftItem;
		public string expire;
		public Vector3 offsetPos = Vector3.zero;
		
		public  JewelBuyGift(){}
		/// <summary>
		/// Copies all four fields; offsetPos is a Vector3 struct, so the copy gets its own position
		/// value.
		/// </summary>
		public  JewelBuyGift(JewelBuyGift jewelBuyGift){
			this.targetJewel = jewelBuyGift.targetJewel;
			this.giftItem = jewelBuyGift.giftItem;
			this.expire = jewelBuyGift.expire;
			this.offsetPos = jewelBuyGift.offsetPos;
		}
	}
	
  /// <summary>
  /// Default notice source; Start replaces it with the test file when the configured server URL
  /// differs from the one it compares against.
  /// </summary>
  private string noticeURL = "https://notice.example/info.txt";

  private UIPopUpMenu popup;

  /// <summary>
  /// Set from the first link value inside the device section; while it is empty, TapPopUpBackButton
  /// opens nothing and does not save read ids.
  /// </summary>
  private string targetUrl = string.Empty;

  /// <summary>
  /// True while StartNoticeActivity runs, and reset to false even when the request fails;
  /// IsDownLoad becomes true only after a successful parse.
  /// </summary>
  public bool IsLoading = false;

  private readonly string readNoticeKey = "read_notice";

  /// <summary>
  /// info_id values already handled; filled from PlayerPrefs on each download and written back only
  /// by the popup button handlers.
  /// </summary>
  private List<int> readNoticeId = new List<int>();
  
  public bool IsDownLoad { get; set; }

  #region dynamic item

  /// <summary>
  /// Static, so it outlives this component and is shared with the jewel menu; StartNoticeActivity
  /// fills only empty fields and resets the whole struct when JewelValue ends below 1.
  /// </summary>
  public static DynamicItem dynamicItem = new DynamicItem();
  public struct DynamicItem
  {
    public int JewelValue;
    public string ExpireDateString;
    public string ItemJPPrice;
    public string ItemUSPrice;
    public string ItemKRPrice;
    public char Symbol;

  };
  /// <summary>
  /// Resetting lets the next download fill every field again, since the parser skips fields that
  /// already hold a value.
  /// </summary>
  public void ClearDynamicItem() { dynamicItem = new DynamicItem(); }

  #endregion

  #region avatarEdit

  /// <summary>
  /// When set, the back button opens this in-game menu instead of sending targetUrl to the browser.
  /// </summary>
  private string linkActivity = string.Empty;

  #endregion

#region changeJewel

	private string jewelSale = string.Empty;
	/// <summary>
	/// Rebuilt on each download: StartNoticeActivity clears all of these, then each Parse method
	/// clears and refills its own table.
	/// </summary>
	private Dictionary<int,ChangeJewel> changeJewelDic = new Dictionary<int,ChangeJewel>();
	private List<BargainJewel> bargainJewelList = new List<BargainJewel>();
	private Dictionary<int,JewelBuyGift> jewelBuyGiftDic = new Dictionary<int, JewelBuyGift>();

	#endregion

  #region banner

  private readonly string bannerImgPathAndroid = "banner_01_android_img";

  private readonly string bannerImgLinkAndroid = "banner_01_android_url";

  #endregion

  static public Notice Instance = null;

  // Use this for initialization
  void Start()
  {
    Instance = this;

    // When the configured server URL differs from this one, the notice comes from info_test.txt on
    // that server instead.
    if (Constants.URLs.ServerURL != "http://release-server.example/")
      noticeURL = Constants.URLs.ServerURL + "notice/info_test.txt";

    // Nothing here runs, the notice download included, until the business tutorial is finished;
    // StartChecking applies the same gate for later checks.
    if (TutorialManager.IsFinishBusinessTutorial())
    {
			int huntingId = 1;
			if( CoworkManager.Instance != null) CoworkManager.Instance.StartCoworkActivity(huntingId);
			if( QuararixManager.Instance != null) QuararixManager.Instance.StartActivity();

      StartCoroutine(StartNoticeActivity());

    }
  }

  private IEnumerator StartNoticeActivity()
  {
    string noticeId = string.Empty;
    string message = string.Empty;
    string deviceType = "ios";
    string languageType = string.Empty;
    string[] noticeTargetVersion = null;
    // Used only when the device section has no version key: the notice then shows for app versions
    // whose joined digits are at most 100.
    int noticeTargetInt = 100;

    IsDownLoad = false;
    IsLoading = true;

    int startTimeInt = 0;
    int endTimeInt = 0;

    // Picks which message key to read; every language other than Japanese and Korean reads the
    // English message.
    if (LibraryManager.IsJapaneseLanguage())
      languageType = "message_jp";
    else if (LibraryManager.IsKoreanLanguage())
      languageType = "message_kr";
    else
      languageType = "message_en";

    // Clears the previous download's jewel data so a notice without those keys leaves them empty.
    jewelSale = string.Empty;
    changeJewelDic.Clear();
    bargainJewelList.Clear();
    jewelBuyGiftDic.Clear();

    // The device section read is always the android one, whatever value was set above.
    deviceType = "android";

    // A random query number makes each request URL differ, so a cached copy is not reused.
    string sendURL = noticeURL + "?" + UnityEngine.Random.Range(0, 99999999);

    WWW request = new WWW(sendURL);
    yield return request;

    // On a request error nothing is parsed and IsDownLoad stays false.
    if (request.error == null)
    {
      JsonReader reader = new JsonReader(request.text);

      // Keys are matched against every token's value, so a string value equal to a key name is
      // also taken as that key; each match reads the next token as its value.
      while (reader.Read())
      {
        string jsonValue = reader.Value != null ? reader.Value.ToString() : string.Empty;

        if (jsonValue.Equals("info_id"))
        {
          reader.Read();
          noticeId = reader.Value.ToString();
        }

        if (jsonValue.Equals("start_time"))
        {
          reader.Read();
          string[] startTime = reader.Value.ToString().Split('/');
          // The three slash-separated parts are joined as digits into one integer, which orders
          // like todayInt only when month and day carry two digits, as todayInt's do.
          startTimeInt = int.Parse(startTime[0] + startTime[1] + startTime[2]);
        }

        if (jsonValue.Equals("end_time"))
        {
          reader.Read();
          string[] endTime = reader.Value.ToString().Split('/');
          endTimeInt = int.Parse(endTime[0] + endTime[1] + endTime[2]);
        }

        if (jsonValue.Equals(bannerImgPathAndroid))
        {
          reader.Read();
          CrazyTowerDatabaseHelper.Instance.BannerPathURL = reader.Value.ToString();
        }

        if (jsonValue.Equals(bannerImgLinkAndroid))
        {
          reader.Read();
          CrazyTowerDatabaseHelper.Instance.BannerLinkURL = reader.Value.ToString();
        }

        // Walks the device object, counting ObjectStart and ObjectEnd so nested objects are passed
        // through; the loop stops when the count returns to 0 at the object's closing token.
        if (jsonValue.Equals(deviceType))
        {
          int objectCount = 0;
          while (reader.Read())
          {
            string token = reader.Token.ToString();
            jsonValue = reader.Value != null ? reader.Value.ToString() : string.Empty;

            if (token.CompareTo("ObjectStart") == 0) objectCount++;
            else if (token.CompareTo("ObjectEnd") == 0)
            {
              objectCount--;
              if (objectCount == 0) break;
            }
            else
            {
              // Only the first version is kept; its parts go to CompareVersion and are also
              // joined, so 1.2.3 gives 123.
              if (jsonValue.Equals("version") && noticeTargetVersion == null)
              {
                reader.Read();
                noticeTargetVersion = reader.Value.ToString().Split('.');
                noticeTargetInt = int.Parse(noticeTargetVersion[0] + noticeTargetVersion[1] + noticeTargetVersion[2]);
              }

              // The first message in the chosen language wins; later ones in nested objects are
              // ignored.
              if (jsonValue.Equals(languageType))
              {
                if (string.IsNullOrEmpty(message))
                {
                  reader.Read();
                  message = reader.Value.ToString();
                }
              }

              if (jsonValue.Equals("link"))
              {
                if (string.IsNullOrEmpty(targetUrl))
                {
                  reader.Read();
                  targetUrl = reader.Value.ToString();
                }
              }

              // The value token is always consumed so the reader stays aligned, but it is stored
              // only while JewelValue is 0; the price and expiry keys below follow the same rule.
              if (jsonValue.Equals("ext_jewel"))
              {
                reader.Read();
                if (dynamicItem.JewelValue == 0)
                {
                  dynamicItem.JewelValue = int.Parse(reader.Value.ToString());
                }
              }

              if (jsonValue.Equals("ext_jp_price"))
              {
                reader.Read();
                if (string.IsNullOrEmpty(dynamicItem.ItemJPPrice))
                {
                  dynamicItem.ItemJPPrice = reader.Value.ToString();
                }
              }

              if (jsonValue.Equals("ext_us_price"))
              {
                reader.Read();
                if (string.IsNullOrEmpty(dynamicItem.ItemUSPrice))
                {
                  dynamicItem.ItemUSPrice = reader.Value.ToString();
                }
              }

              if (jsonValue.Equals("ext_kr_price"))
              {
                reader.Read();
                if (string.IsNullOrEmpty(dynamicItem.ItemKRPrice))
                {
                  dynamicItem.ItemKRPrice = reader.Value.ToString();
                }
              }

              if (jsonValue.Equals("ext_expire"))
              {
                reader.Read();
                if (string.IsNullOrEmpty(dynamicItem.ExpireDateString))
                {
                  dynamicItem.ExpireDateString = reader.Value.ToString();
                }
              }

              if (jsonValue.Equals("link_act"))
              {
                reader.Read();
                if (string.IsNullOrEmpty(linkActivity))
                {
                  linkActivity = reader.Value.ToString();
                }
              }

              // The Parse methods take over the reader and return after the array's end, so this
              // loop resumes at the next key; a repeated key makes them clear and rebuild their
              // table.
              if (jsonValue.Equals("jewel_list"))
              {
                ParseChangeJewel(reader);
              }

              if (jsonValue.Equals("jewel_sale"))
              {
                reader.Read();
                jewelSale = reader.Value != null ? reader.Value.ToString() : string.Empty;
              }

              if (jsonValue.Equals("bargain_jewel"))
              {
                ParseBargainJewel(reader);
              }

              if (jsonValue.Equals("jewel_buy_gift"))
              {
                ParseJewelBuyGift(reader);
              }

            }
          }
        }
      }

      // A jewel value below 1 discards the whole dynamic item, prices included; otherwise the
      // jewel menu, if present, is told to show it.
      if (dynamicItem.JewelValue < 1)
      {
        dynamicItem = new DynamicItem();
      }
      else
      {
        if (UIJewelMenuController.Instance != null)
          UIJewelMenuController.Instance.ShowDynamicItem();
      }

      int[] tempId = PlayerPrefsX.GetIntArray(readNoticeKey);

      if (tempId != null)
      {
        for (int i = 0; i < tempId.Length; i++)
        {
          readNoticeId.Add(tempId[i]);
        }
      }

      // A notice id already in readNoticeId is not shown again; the id is added whether or not the
      // popup opens, but is saved only when a popup button handler runs.
      if (!readNoticeId.Contains(int.Parse(noticeId)))
      {
        string todayYearStr = System.DateTime.Today.Year.ToString();
        string todayMonthStr = System.DateTime.Today.Month.ToString("00");
        string todayDayStr = System.DateTime.Today.Day.ToString("00");
        // Year plus zero-padded month and day, matching the integers built from start_time and
        // end_time.
        int todayInt = int.Parse(todayYearStr + todayMonthStr + todayDayStr);

        string[] curAppVer = CrazyTowerDatabaseHelper.ApplicationVersion.Split('.');
        int curAppVerInt = int.Parse(curAppVer[0] + curAppVer[1] + curAppVer[2]);

        // Shows only inside the inclusive start–end range and when the app version is not above
        // the target; app 1.2.10 against target 1.3.0 joins to 1210 and 130, but CompareVersion
        // returns -1 at the second part, so the notice shows.
        if (todayInt >= startTimeInt && todayInt <= endTimeInt && (noticeTargetVersion == null ? curAppVerInt <= noticeTargetInt : CompareVersion(curAppVer, noticeTargetVersion) <= 0))
        {
          if (!string.IsNullOrEmpty(message))
          {
            string title = LanguageLibrary.GetText("NoticeTitle");

            popup = UIController.Instance.CallPopUp(title, message, "alert_kathynormal", this, false, 0, true, false);
          }
        }

        readNoticeId.Add(int.Parse(noticeId));
      }

      IsDownLoad = true;
    }

    IsLoading = false;
  }
	
	/// <summary>
	/// Expects the reader on a jewel_list key: reads one token and returns unless it is ArrayStart.
	/// Each object becomes a ChangeJewel stored by defaultJewel, so a later entry with the same
	/// value replaces an earlier one and an entry lacking that key lands under 0. Numeric fields
	/// are cast with (int), so they must arrive as JSON integers.
	/// </summary>
	public void ParseChangeJewel(JsonReader reader)
	{
		changeJewelDic.Clear();
		
		reader.Read();
		
		string token = reader.Token.ToString();
		if( token.CompareTo("ArrayStart") != 0) return;
		
		while(reader.Read())
		{
			token = reader.Token.ToString();
			
			if( token.CompareTo("ArrayEnd") == 0) break;
			if( token.CompareTo("ObjectStart") != 0) continue;
			
			ChangeJewel changeJewel = new ChangeJewel();
			
			while( reader.Read())
			{
				token = reader.Token.ToString();
				if( token.CompareTo("ObjectStart") == 0) continue;
				if( token.CompareTo("ObjectEnd") == 0) break;
				
				string key = reader.Value != null ? reader.Value.ToString() : string.Empty;
				
				if( key.Equals("default_jewel"))
				{
					reader.Read();
					changeJewel.defaultJewel = reader.Value != null ? (int)reader.Value : 0;
				}
				
				if( key.Equals("ext_jewel"))
				{
					reader.Read();
					changeJewel.extJewel  = reader.Value != null ? (int)reader.Value : 0;
				}
				
				if( key.Equals("enable"))
				{
					reader.Read();
					int enable  = reader.Value != null ? (int)reader.Value : 0;
					changeJewel.enable = enable == 1 ? true : false;
				}
			}
			changeJewelDic[changeJewel.defaultJewel] = changeJewel;
		}
	}
	
	/// <summary>
	/// Same array walk as ParseChangeJewel, but entries go into a list, so duplicate identifiers
	/// are all kept.
	/// </summary>
	public void ParseBargainJewel(JsonReader reader)
	{
		bargainJewelList.Clear();
		
		reader.Read();
		
		string token = reader.Token.ToString();
		if( token.CompareTo("ArrayStart") != 0) return;
		
		while(reader.Read())
		{
			token = reader.Token.ToString();
			
			if( token.CompareTo("ArrayEnd") == 0) break;
			if( token.CompareTo("ObjectStart") != 0) continue;
			
			BargainJewel bargainJewel = new BargainJewel();
			
			while(reader.Read())
			{
				token = reader.Token.ToString();
				if( token.CompareTo("ObjectStart") == 0) continue;
				if( token.CompareTo("ObjectEnd") == 0) break;
				
				string key = reader.Value != null ? reader.Value.ToString() : string.Empty;
				
				if( key.Equals("identifier"))
				{
					reader.Read();
					bargainJewel.identifier = reader.Value != null ? (int)reader.Value : 0;
				}
				
				if( key.Equals("jewel"))
				{
					reader.Read();
					bargainJewel.jewel  = reader.Value != null ? (int)reader.Value : 0;
				}
				
				// Which of jp_price and us_price sets price depends only on language, so the order
				// of the keys within the object does not matter.
				if( key.Equals("jp_price"))
				{
					reader.Read();
					bargainJewel.jpPrice  = reader.Value != null ? reader.Value.ToString() : string.Empty;
					
					if( LibraryManager.IsJapaneseLanguage())
					{
						bargainJewel.price = bargainJewel.jpPrice;
					}
				}
				
				if( key.Equals("us_price"))
				{
					reader.Read();
					bargainJewel.usPrice = reader.Value != null ? reader.Value.ToString() : string.Empty;
					
					if( !LibraryManager.IsJapaneseLanguage())
					{
						bargainJewel.price = bargainJewel.usPrice;
					}
				}
				
				if( key.Equals("expire"))
				{
					reader.Read();
					bargainJewel.expire  = reader.Value != null ? reader.Value.ToString() : string.Empty;
				}
				
				if( key.Equals("enable"))
				{
					reader.Read();
					int enable  = reader.Value != null ? (int)reader.Value : 0;
					bargainJewel.enable = enable == 1 ? true : false;
				}
			}
			bargainJewelList.Add(bargainJewel);
			
		}
		
		// Sorts by identifier, largest first: identifiers 1, 3, 2 end up as 3, 2, 1.
		bargainJewelList.Sort((BargainJewel x, BargainJewel y) => { 
			return y.identifier - x.identifier; 
		});
		
	}

	/*
   jewel_buy_gift
   [
     {"target_jewel":100,"gift_item":"Chili","expire":"2030.12.31","offset_pos":"0.0,0.0,0.0"},
     {"target_jewel":600,"gift_item":"Persimmon","expire":"2030.12.31","offset_pos":"0.0,0.0,0.0"},
     {"target_jewel":2300,"gift_item":"Tomato","expire":"2030.12.31","offset_pos":"0.0,0.0,0.0"}
   ]
 
	*/
	public void ParseJewelBuyGift(JsonReader reader)
	{
		// Stored by targetJewel, so GetJewelBuyGift finds a gift only for an exact jewel amount,
		// and a later entry with the same amount replaces an earlier one.
		jewelBuyGiftDic.Clear();
		
		reader.Read();
		
		string token = reader.Token.ToString();
		if( token.CompareTo("ArrayStart") != 0) return;
		
		while(reader.Read())
		{
			token = reader.Token.ToString();
			
			if( token.CompareTo("ArrayEnd") == 0) break;
			if( token.CompareTo("ObjectStart") != 0) continue;
			
			JewelBuyGift jewelBuyGift = new JewelBuyGift();
      jewelBuyGift.offsetPos = Vector3.zero;
			
			while(reader.Read())
			{
				token = reader.Token.ToString();
				if( token.CompareTo("ObjectStart") == 0) continue;
				if( token.CompareTo("ObjectEnd") == 0) break;
				
				string key = reader.Value != null ? reader.Value.ToString() : string.Empty;
				
				if( key.Equals("target_jewel"))
				{
					reader.Read();
					jewelBuyGift.targetJewel = reader.Value != null ? (int)reader.Value : 0;
				}
				
				if( key.Equals("gift_item"))
				{
					reader.Read();
					jewelBuyGift.giftItem  = reader.Value != null ? reader.Value.ToString() : string.Empty;
				}
				
				if( key.Equals("expire"))
				{
					reader.Read();
					jewelBuyGift.expire = reader.Value != null ? reader.Value.ToString() : string.Empty;
				}
        
        if( key.Equals("offset_pos"))
				{
          reader.Read();
          string pos = reader.Value != null ? reader.Value.ToString() : string.Empty;

          // offset_pos must hold three comma-separated numbers; "0.5, 1, 0" gives (0.5, 1, 0)
          // after trimming, while any other count of parts leaves the offset at zero.
          string[] positions = pos.Split(',');

          if( positions.Length==3 )
          {
            jewelBuyGift.offsetPos.x = float.Parse(positions[0].Trim());
            jewelBuyGift.offsetPos.y = float.Parse(positions[1].Trim());
            jewelBuyGift.offsetPos.z = float.Parse(positions[2].Trim());
          }else{
            jewelBuyGift.offsetPos = Vector3.zero;
          }
				}
        
			}
			jewelBuyGiftDic[jewelBuyGift.targetJewel] = jewelBuyGift;
		}
	}
	
	/// <summary>
	/// Returns the live dictionary, not a copy, so a caller's changes stay visible here until the
	/// next download clears it.
	/// </summary>
	public Dictionary<int,ChangeJewel> GetChangeJewelDictionary()
	{
		if( changeJewelDic == null ) return null;
		
		return changeJewelDic;  
	}
	
	/// <summary>
	/// Returns null when no entry has this defaultJewel.
	/// </summary>
	public ChangeJewel GetChangeJewel(int defaultJewel)
	{
		if( !changeJewelDic.ContainsKey(defaultJewel)) return null;
		return changeJewelDic[defaultJewel];
	}
	
	/// <summary>
	/// Raw jewel_sale string; empty when the notice had none.
	/// </summary>
	public string GetChangeSale()
	{
		return jewelSale;  
	}
	
	/// <summary>
	/// Live list, ordered by identifier from largest to smallest by ParseBargainJewel.
	/// </summary>
	public List<BargainJewel> GetBargainJewelList()
	{
		if( bargainJewelList == null ) return null;
		
		return bargainJewelList;  
	}
	
	public Dictionary<int,JewelBuyGift> GetJewelBuyGiftDictionary()
	{
		if( jewelBuyGiftDic == null ) return null;
		
		return jewelBuyGiftDic;  
	}
	
	public JewelBuyGift GetJewelBuyGift(int jewelAmount)
	{
		if( !jewelBuyGiftDic.ContainsKey(jewelAmount)) return null;
		return jewelBuyGiftDic[jewelAmount];
	}
	
  /// <summary>
  /// All three popup handlers use popup, so they assume StartNoticeActivity opened one; Next and
  /// Close save readNoticeId so the shown notice stays marked read after a restart.
  /// </summary>
  public void TapPopUpNextButton()
  {
    popup.Call();
    PlayerPrefsX.SetIntArray(readNoticeKey, readNoticeId.ToArray());
    PlayerPrefs.Save();
  }

  /// <summary>
  /// Only with a link are the ids saved and the link followed, and a set linkActivity opens that
  /// menu in place of the browser URL; without a link the ids are not saved here.
  /// </summary>
  public void TapPopUpBackButton()
  {
    if (!string.IsNullOrEmpty(targetUrl))
    {
      PlayerPrefsX.SetIntArray(readNoticeKey, readNoticeId.ToArray());
      PlayerPrefs.Save();

      if (string.IsNullOrEmpty(linkActivity))
      {
        UnityEngine.Application.OpenURL(targetUrl);
      }
      else
      {
				UIController.Instance.CallMenu( linkActivity, 0, true, false, true, null);
      }
    }

    popup.Call();
  }

  public void TapPopUpCloseButton()
  {
    popup.Call();
    PlayerPrefsX.SetIntArray(readNoticeKey, readNoticeId.ToArray());
    PlayerPrefs.Save();
  }

  /// <summary>
  /// Compares the first three numeric parts in order and returns the sign of the first difference;
  /// 1.2.10 against 1.3.0 gives -1 at the second part. Both arrays need at least three numeric
  /// parts.
  /// </summary>
  private static int CompareVersion(string[] a, string[] b)
  {
    for (int i = 0; i < 3; i++)
    {
      int diff = int.Parse(a[i]).CompareTo(int.Parse(b[i]));
      if (diff != 0) return diff;
    }
    return 0;
  }

  /// <summary>
  /// Lets other code request a fresh download once the business tutorial is done; before that it
  /// does nothing.
  /// </summary>
  public void StartChecking()
  {
    if (!TutorialManager.IsFinishBusinessTutorial()) return;

    StartCoroutine(StartNoticeActivity());
  }
}
