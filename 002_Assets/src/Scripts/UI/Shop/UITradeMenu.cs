/*
 * Offers one jewel exchange per button. Setup stores the rate and binds the button to CheckTrade,
 * which opens either a confirmation popup or an insufficient-jewel popup and keeps it in popup
 * until a popup button handler clears it. Confirming runs DecideTrade, which takes the jewels and
 * adds either coins or, when Setup got a nonzero type, auto-play slots.
 */
using UnityEngine;

[System.Serializable]
public class TradeRate
{
	public int jewel;
	public int coin;
}

public class UITradeMenu : MonoBehaviour
{
	public int no;
	public UIButton button;
	public SpriteText jewelLabel;
	public SpriteText coinLabel;

	/// <summary>
	/// ボタンSE
	/// </summary>
	public AudioClip seButton = null;

	private TradeRate rate;
	private UIPopUpMenu popup;
	private int mType;

	private void Awake()
	{
		// no is a 1-based slot that the controller turns into a rate index; zero or negative is
		// logged and forced to 1.
		if(no <= 0)
		{
			Debug.LogError("UITradeMenu: " + no.ToString());
			no = 1;
		}
	}

	public void Setup(TradeRate _rate, int type=0)
	{
		this.rate = _rate;

		if(this.jewelLabel != null)
		{
			this.jewelLabel.Text = rate.jewel.ToString();
		}

		if(this.coinLabel != null)
		{
			// Groups thousands, e.g. 12345 shows as 12,345.
			this.coinLabel.Text = string.Format("{0:#,0}", rate.coin);
		}

		if(this.button != null)
		{
			this.button.scriptWithMethodToInvoke = this;
			this.button.methodToInvoke = "CheckTrade";
		}
			
		mType = type;
	}

	public void CheckTrade()
	{
		// While a popup is kept, further taps are ignored, sound included.
		if(this.popup == null)
		{
			PopUpData data = null;
			const string path = "TradeCheckText";
			ApplicationData app = ApplicationDataManager.AppData;
			if(app.IsSubJewel(rate.jewel))
			{
				data = PopUpLibrary.GetData(path);

				if(data != null)
				{
					string title = LanguageLibrary.GetText(data.Title);
					string text = LanguageLibrary.GetText(data.Text);
					text = string.Format(text, rate.jewel, rate.coin);
					this.popup = UIController.Instance.CallPopUp(title, text, data.Icon, this, true);
				}
			}
			else
			{
				this.popup = UIController.InsufficientJewel(1, this);
			}

			// ボタン音
			BriterenSoundManager.playSe(this.seButton);
		}
	}

	public void TapPopUpNextButton()
	{
		if(this.popup != null)
		{
			this.popup.Hide();

			// Popup No 0 confirms the trade and No 1 opens the jewel menu; any other value just
			// closes the popup.
			if(this.popup.No == 0)
			{
				this.DecideTrade();
			}
			else if (this.popup.No == 1)
			{
				UIController.Instance.CallMenu("JewelMenuPanel", 0);
			}

			this.popup = null;
		}
	}

	public void TapPopUpBackButton()
	{
		if(this.popup != null)
		{
			this.popup.Hide();
			this.popup = null;
		}
	}

	public void TapPopUpCloseButton()
	{
		this.TapPopUpBackButton();
	}

	public void DecideTrade()
	{
		ApplicationData app = ApplicationDataManager.AppData;

		// ジュエルを減らす
		int channel = 0;
		switch(this.rate.jewel)
		{
			// Jewel amounts not listed here leave channel at 0.
			case   1: channel = 30; break;
			case   5: channel = 31; break;
			case  20: channel = 32; break;
			case  50: channel = 33; break;
		}
		app.AddJewel(-this.rate.jewel, channel);

		if(mType==0)
		{
			// コインを増やす
			app.AddCoin(this.rate.coin);
		}
		else
		{
			// オートプレイチケットを増やす
			app.AutoPlaySlotCount += this.rate.coin;
			EntranceController.Instance.isAutoPlay = true;
		}
	}
}
