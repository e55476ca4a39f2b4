/*
 * Holds one promotion received through a URL scheme: id, scheme and host names, a title and
 * message in three languages, a jewel amount and an avatar part. GetTitle and GetMessage choose
 * the text by reading LibraryManager.Instance.LanguageType directly. The PROM constants name three
 * status codes, 0 to 2, from not received to applied.
 */
using UnityEngine;

// URLスキーム受け取りの本体
// テーブル名：URLSchemeDataTable
public class URLSchemeData {

    // プロモーションへのステータスフラグ
    public const int PROM_NOT_RECEIVED = 0; // プロモーションは未受け取り
    public const int PROM_RECEIVED     = 1; // プロモーションは受け取った
    public const int PROM_APPLIED      = 2; // プロモーションはゲーム内に反映された（反映＝どのように処理されるかは受け取ったデータによって異なる）

	private int 	id;
	private string	titleJp;
	private string	msgJp;	
	private string	titleEn;
	private string	msgEn;
	private string	titleKr;
	private string	msgKr;
	private string	uRLScheme;
	private string	hostName;
	private int 	jewel;
	private string  avatarPart;

	public int Id
	{
	    get { return id; }
	    set { id = value; }
	}

	public string TitleJp
	{
	    get { return titleJp; }
	    set { titleJp = value; }
	}

	public string MsgJp
	{
	    get { return msgJp; }
	    set { msgJp = value; }
	}

	public string TitleEn
	{
	    get { return titleEn; }
	    set { titleEn = value; }
	}

	public string MsgEn
	{
	    get { return msgEn; }
	    set { msgEn = value; }
	}
	
	public string TitleKr
	{
	    get { return titleKr; }
	    set { titleKr = value; }
	}

	public string MsgKr
	{
	    get { return msgKr; }
	    set { msgKr = value; }
	}
	
	public string URLScheme
	{
		get { return uRLScheme; }
		set { uRLScheme = value; }
	}
	
	public string HostName
	{
		get { return hostName; }
		set { hostName = value; }
	}
	
	public int Jewel
	{
	    get { return jewel; }
	    set { jewel = value; }
	}

	public string AvatarPart
	{
	    get { return avatarPart; }
	    set { avatarPart = value; }
	}

    // =========== メソッド ============
	// 言語対応タイトル
	public string GetTitle() {
	
	    string rtn = string.Empty;
	    // Japanese is checked before Korean, and every other language type returns the English
	    // title; the empty start value of rtn is always overwritten.
	    if( LibraryManager.LANGUAGE_TYPE.LT_JP == LibraryManager.Instance.LanguageType ) {
	        rtn = titleJp;
	    }
        else if( LibraryManager.LANGUAGE_TYPE.LT_KR == LibraryManager.Instance.LanguageType ) {
            rtn = titleKr;
        }
	    else {
	        rtn = titleEn;
	    }
        return rtn;
	}
	// 言語対応メッセージ
	public string GetMessage() {

	    string rtn = string.Empty;
	    // Same language order as GetTitle, applied to the message text.
	    if( LibraryManager.LANGUAGE_TYPE.LT_JP == LibraryManager.Instance.LanguageType ) {
	        rtn = msgJp;
	    }
        else if( LibraryManager.LANGUAGE_TYPE.LT_KR == LibraryManager.Instance.LanguageType ) {
            rtn = msgKr;
        }
	    else {
	        rtn = msgEn;
	    }
        return rtn;
	}
}
