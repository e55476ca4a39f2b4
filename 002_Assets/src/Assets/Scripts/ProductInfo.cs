using UnityEngine;

public class ProductInfo
{
	public int jewelAmount;	// 가진 보석개수
	public int defaultJewelAmount;
	public int jIndex;	// bargain에 사용되는 index
	public int bargainId;	// bargain index

	public string productId;	// 해당 보석의 id
	public bool jewelSaleFlag;	// 해당 보석 할인 플래그  true, false
	public bool jewelBargainFlag; // 해당 보석이 패키지 팔 리는 것 true false

	public ProductInfo(int amount,int defaultAmount, string id, int index, int _bargainId = -1)
	{
		jewelAmount = amount;
		defaultJewelAmount = defaultAmount;
		productId = id;  // 인앱에 사용되는 id
		jIndex = index;
		bargainId = _bargainId;
		jewelSaleFlag = false;
		jewelBargainFlag = false;
	}
}
