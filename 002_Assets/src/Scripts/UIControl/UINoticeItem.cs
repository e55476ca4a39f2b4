/*
 * One row in a notice list: InitSetting binds its button, shows "!" while unread, fills the tag
 * and an age label and keeps the controller, and a tap passes the row index back to that
 * controller.
 */
using UnityEngine;

public class UINoticeItem : MonoBehaviour {
	
	private UINoticeBoxController noticeCtrl;
	private UIListButton noticeBtn;
	public SpriteText tagLabel;
	public SpriteText dateLabel;
	private int noticeIdx;
	public tk2dAnimatedSprite exclamAnim;//読んでない時につける「！」
	
	private void Awake()
	{
		if(noticeBtn == null)
		{
			noticeBtn = this.GetComponent<UIListButton>();
		}
	}
	
	public void InitSetting(int index, UINoticeBoxController.PublicNoticeData pnData, UINoticeBoxController ctrl)
	{
		noticeIdx = index;
		
		if(noticeBtn != null)
		{
			noticeBtn.scriptWithMethodToInvoke = this;
			noticeBtn.methodToInvoke = "TapButton";
		}
		
		if(pnData.isRead)
		{
			exclamAnim.Hide(true);
		}
		else
		{
			exclamAnim.Hide(false);
		}
		
		if(tagLabel != null)
		{
			tagLabel.Text = pnData.NoticeLabel;
		}
		
		if(dateLabel != null)
		{
			// Under one day shows hours, under 365 days shows days, and otherwise whole years: 30
			// hours shows 1 day, and 800 days shows 2 years.
			int dayDiff = (int)(System.DateTime.Now - pnData.issueDate).TotalDays;
			if(dayDiff < 1)
			{
				int hourDiff = (int)(System.DateTime.Now - pnData.issueDate).TotalHours;
				dateLabel.Text = string.Format(LanguageLibrary.GetText("NoticeBoxHours"), hourDiff);
			}
			else if(dayDiff < 365)
			{
				dateLabel.Text = string.Format(LanguageLibrary.GetText("NoticeBoxDays"), dayDiff);
			}
			else
			{
				dateLabel.Text = string.Format(LanguageLibrary.GetText("NoticeBoxYears"), (dayDiff / 365));
			}
		}

		noticeCtrl = ctrl;
	}
	
	/**つうちのボタンを押したときのコール*/
	private void TapButton()
	{
		if(noticeCtrl != null)
		{
			// Nothing happens until InitSetting has set the controller.
			noticeCtrl.TapButton(noticeIdx);
		}
	}
	
	/**「！」表示の切り替え*/
	public void SetExclamAnim(bool isActive)
	{
		if(isActive)
		{
			exclamAnim.Hide(false);
		}else{
			exclamAnim.Hide(true);
		}
	}
	
	
}
