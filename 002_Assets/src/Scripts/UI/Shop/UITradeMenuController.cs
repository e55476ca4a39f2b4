/*
 * Gives each assigned trade menu the rate at index no minus 1, so menu 1 gets tradeRates[0]; Reset
 * reruns this setup.
 */
using UnityEngine;

public class UITradeMenuController : UISubController
{
	public UITradeMenu[] menus;

	public TradeRate[] tradeRates = new TradeRate[5];

	public override void Init()
	{
		foreach(UITradeMenu menu in this.menus)
		{
			if(menu != null)
			{
				int index = menu.no - 1;
				menu.Setup(this.tradeRates[index]);
			}
		}
	}

	public override void Close()
	{
	}
	public override void End()
	{
	}
	public override void Reset()
	{
		this.Init();
	}
}
