using UnityEngine;

// Saveデータ作成する際に参考にしてください
// ※このオブジェクトはメモリ内に配置しません
// Prefab化したオブジェクトを外部からLoadして扱うのは
// 見た目の設定がメンドーだと思われるので
// あと、外部から読み込んだオブジェクトを
// 直接使っても良い事が無いので
public class SaveFileData : MonoBehaviour {
    // Use this for initialization
    void Start () {
	
    }
	
    // Update is called once per frame
    void Update () {
	
    }
}
