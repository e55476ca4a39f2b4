/*
 * Holds one mission table row through plain accessors and derives three values from it: the name
 * for the current language, the stamina cost, and the coin reward for a win count. A type of 3
 * changes two of these, giving a fixed cost and no streak bonus.
 */
using UnityEngine;

// 命名規則とインスタンスやプロパティが紐づいていない場合でも、コードだけ見て wiki などに開示されたら怖いので
// エンドユーザが見て不安になるような値はデータテーブルに格納せず、コード側で定義する

// ミッションデータクラス
public class MissionData
{
    /// <summary>
    /// The code below compares type against the literal 3, which is the value of JEWEL here.
    /// </summary>
    public enum TYPE { EMERGENCY = 2, JEWEL = 3 }
    private int		  id; //ID 15070602
    private string	   nameJp; //内部的なミッション名(日本語) 一日100人お出迎え
    private string	   nameEn; //内部的なミッション名(英語) 100 Arrivals a day
    private int       type; //ミッション種別 3：TIME_LIMIT_MISSION
    private int       no; //ミッション番号
    private int       cost; //挑戦するために必要なスタミナ  50％の場合は50で記載する。総数値の50％がコストになる。
    /// <summary>
    /// GetCoin reads this by win count clamped to 0..3, so the array needs four entries; the setter
    /// accepts any array.
    /// </summary>
    private int[]	   coin = new int[4]; //獲得できるコイン（難易度、連勝回数に影響）1位、2位、3位、4位
    private int       jewel; //成功時にもらえるジュエル
    private string    textId; //戦闘画面で表示するテキスト
    private int[]	   enemyId = new int[4]; //出現する施設防衛部隊：敵データテーブル上の敵ID ないなら0
    private int[]	   itemType = new int[4]; //ミッション達成時にドロップする施設アイテムの種別。1：フード 、2：エンタ 3：サービス　、4：小売り
    private string[]  itemId = new string[4]; //ミッション達成時にドロップする施設アイテムのid=文字列　"1"
    private int openType; //開放条件 levelMinで指定した拠点レベルを達成している、TIME_LIMIT_MISSIONの場合、開催期間中をさす
    private int openParam; //条件パラメータ 例：拠点レベル25で解放
    private float powerUpRate; //１連勝ごとの獲得コインパワーアップ分
    private string emFoodId;//ミッション用モンスターの好物CSVから参照

    // #ID 15070602.
    public int Id
    {
        get { return id; }
        set { id = value; }
    }
    // #内部的なミッション名(日本語) 一日100人お出迎え.
    public string NameJp
    {
        get { return nameJp; }
        set { nameJp = value; }
    }
    // #内部的なミッション名(英語) 100 Arrivals a day.
    public string NameEn
    {
        get { return nameEn; }
        set { nameEn = value; }
    }
    // #ミッション種別 3：TIME_LIMIT_MISSION.
    public int Type
    {
        get { return type; }
        set { type = value; }
    }
    // #ミッション番号.
    public int No
    {
        get { return no; }
        set { no = value; }
    }
    // #挑戦するために必要なスタミナ  50％の場合は50で記載する。総数値の50％がコストになる。.
    public int Cost
    {
        get { return cost; }
        set { cost = value; }
    }
    // #獲得できるコイン（難易度、連勝回数に影響）1位、2位、3位、4位.
    public int[] Coin
    {
        get { return coin; }
        set { coin = value; }
    }
    // #成功時にもらえるジュエル.
    public int Jewel
    {
        get { return jewel; }
        set { jewel = value; }
    }
    // #出現する施設防衛部隊：敵データテーブル上の敵ID ないなら0.
    public int[] EnemyId
    {
        get { return enemyId; }
        set { enemyId = value; }
    }
    // #戦闘画面で表示するテキスト.
    public string TextId
    {
        get { return textId; }
        set { textId = value; }
    }
    // #ミッション達成時にドロップする施設アイテムの種別。1：フード 、2：エンタ 3：サービス　、4：小売り.
    public int[] ItemType
    {
        get { return itemType; }
        set { itemType = value; }
    }
    // #ミッション達成時にドロップする施設アイテムのid=文字列　"1".
    public string[] ItemId
    {
        get { return itemId; }
        set { itemId = value; }
    }
    // #開放条件 levelMinで指定した拠点レベルを達成している、TIME_LIMIT_MISSIONの場合、開催期間中をさす.
    public int OpenType
    {
        get { return openType; }
        set { openType = value; }
    }
    // #条件パラメータ 例：拠点レベル25で解放.
    public int OpenParam
    {
        get { return openParam; }
        set { openParam = value; }
    }
    // #１連勝ごとの獲得コインパワーアップ分.
    public float PowerUpRate
    {
        get { return powerUpRate; }
        set { powerUpRate = value; }
    }

    /// <summary>ミッション用モンスターの好物ID</summary>
    public string EnemyFoodId
    {
        get { return emFoodId; }
        set { emFoodId = value; }
    }

    // 言語依存の情報は、このように取得する関数を定義している

    public string GetName()
    {
        // Every language other than Japanese, including Korean, gets the English name.
        if (LibraryManager.IsJapaneseLanguage()) return nameJp;

        return nameEn;
    }

    public int GetCost(int getCoin) {
        // Type 3 returns the stored cost unchanged.
        if (type == 3){
           return cost; //タイムリミットミッションコストはコインではなく直接指定
        }

        // Otherwise cost is a percentage of getCoin. Cost 50 with 1000 gives 500, and cost 33 with
        // 10 gives 3.3, truncated to 3.
        return (int)(getCoin * (cost/100.0f));
    }
    
    public int GetCoin(int win){

        // The multiplier starts at 1.0 and, outside type 3, grows by powerUpRate for each win
        // beyond three. For example, rate 0.1 and win 5 give 1.2.
        float rate = 1.0f;
    
        //イベントミッション以外はパワーアップにしておく
        if( type != 3 ){
            if( 4 <= win )
                rate += ( powerUpRate * ( win-3 ) );
        }
        
        // Negative wins use coin[0], and wins of 3 or more use coin[3]. Continuing the example,
        // coin[3] of 100 yields 120.
        int num = win;
        if( num < 0 )
            num = 0;
        else if( 3 < num )
            num = 3;
        
        return (int)( coin[num] * rate );
    }
}
