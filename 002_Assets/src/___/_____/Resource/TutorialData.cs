/*
 * Holds one tutorial step: keys for the table row and its popup, coin and jewel rewards, flags,
 * position offset, angle, next-step key, board message and an end callback. Once and Open are
 * stored as ints, and IsOnce and IsGetOpen turn them into booleans.
 */
using UnityEngine;

// チュートリアル時のレコード定義
public class TutorialData{

    private int 	id;
    private string  datakey;
    private string  popupKey;
    private int 	coin;
    private int 	jewel;
    private int 	once;
    private int		open;  // 条件か
    /// <summary>
    /// Defaults to (0, 0) until set.
    /// </summary>
    private Vector2 offset;  // 位置微調整 
    private int		degree; // はみ出し角度
    private string	next; //次チュートリアル開始までのキー
    
    private string boardMessage;  // 掲示板に表示するメッセージ
    
    /// <summary>終了時デリゲート（ここでチュートリアル外の処理を行う）</summary>
    private System.Action whenEnd;

    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    /// <summary>テーブルデータキー</summary>
    public string DataKey
    {
        get { return datakey; }
        set { datakey = value; }
    }

    /// <summary>チュートリアルポップアップキー</summary>
    public string PopUpKey
    {
        get { return popupKey; }
        set { popupKey = value; }
    }

    public int Coin
    {
        get { return coin; }
        set { coin = value; }
    }

    public int Jewel
    {
        get { return jewel; }
        set { jewel = value; }
    }
    
    public int Once
    {
        get { return once; }
        set { once = value; }
    }
	/// <summary>ジュエル付与処理が１回だけか判別する</summary>
	public bool IsOnce(){
		// Only exactly 1 is true; 0, 2 or -1 are all false.
		return ( once == 1 )?true:false;
	}

	public int Open
    {
        get { return open; }
        set { open = value; }
    }
	/// <summary>開放条件が1か確認する</summary>
	public bool IsGetOpen(){
		// Same rule as IsOnce: only a value of 1 counts.
		return ( open == 1 )?true:false;
	}
	
    public Vector2 Offset
	{
        get { return offset; }
		set { offset = value; }
	}


	public int Degree
	{
		get { return degree; }
		set { degree = value; }
	}
	
    public string Next
	{
        get { return next; }
		set { next = value; }
	}

    public string BoardMessage {
        get { return boardMessage; }
        set { boardMessage = value; }
    }
    
    /// <summary>終了時メソッド</summary>
    public System.Action WhenEnd{
        // Null until assigned; this class only stores the callback and never invokes it.
        get { return whenEnd; }
        set { whenEnd = value; }
    }
}
