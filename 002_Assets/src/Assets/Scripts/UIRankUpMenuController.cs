/*
 * Shows the result screen after a floor is built: a title with the floor number, a row of stars
 * for the floor rank, the jewel bonus, and a one-time review reward. Init first finishes the
 * shortcut-help tutorial and removes the mission battle. It then caches the app data, fills the
 * labels through InitSetting and plays the sound effect.
 */
using UnityEngine;

public class UIRankUpMenuController : UISubController
{
	public SpriteText rankupLabel;
	public SpriteText stars;
	public SpriteText jewelLabel;
	
	public tk2dSprite reviewJewelIcon;
	public SpriteText reviewLabel;
	
	public UISpriteGroupButton review;
	public UISpriteGroupButton next;
	
	public AudioClip se;
	
	private ApplicationData myAppData;
	
	public override void Init()
	{
		TutorialManager.Finish("t_ShortcutHelp");
		
		UIController.Instance.DeleteMissionBattle();
		
		if(myAppData == null)
		{
			myAppData = ApplicationDataManager.AppData;
		}
		
		InitSetting();
		
		BriterenSoundManager.playSe(se, 1.0f, 1.0f, false, 1);
	}
	
	private void InitSetting()
	{
		string text = string.Empty;
		int rank = 0;
		int floor = FloorManager.FloorCount;
		
		GenerateFloorData genFloor = GenerateFloorLibrary.GetData(floor);
		if(genFloor != null)
		{
			rank = genFloor.rank; 
			
			// 宝石修行中に限り、★10を上書き
			int DimensionRank = 10;
			// Any dimension above zero forces ten stars, whatever the floor's own rank is.
			if(MoveTowerDimension.Instance.MaxDimension > 0)
			{
				rank = DimensionRank;
			}
		}
		
		if(rankupLabel != null)
		{
			text = LanguageLibrary.GetText("RankUpLabel");
			rankupLabel.Text = string.Format(text, floor);
		}
		
		if(stars != null)
		{
			text = string.Empty;
			// Builds one star per rank point, so rank 3 gives "★★★"; rank 0 or missing floor data
			// leaves the text empty.
			for(int i = 0; i < rank; i++)
			{
				text = text + "★";
			}	
			stars.Text = text;
		}
		
		if(jewelLabel != null && genFloor != null)
		{
			// Floor 10 uses the rank-up bonus text and every other floor uses the build bonus
			// text; both are formatted with the floor's jewel count.
			if(floor == 10)
			{	// RankUp!!
				jewelLabel.Text = string.Format(LanguageLibrary.GetText("RankUpBonusText"), genFloor.jewel);
			}
			else
			{	// Normal!! Build.
				jewelLabel.Text = string.Format(LanguageLibrary.GetText("BuildFloorBonusText"), genFloor.jewel);
			}
		}
		
		if(review != null)
		{
			review.button.scriptWithMethodToInvoke = this;
			review.button.methodToInvoke = "ReviewButton";
			review.button.Text = LanguageLibrary.GetText("ReviewLabel");
		}
		if(reviewLabel != null)
		{
			text = string.Empty;
			if(myAppData.IsReview)
			{	// もうレビュー報酬を貰っています(*´∀｀*)…
				text = LanguageLibrary.GetText("LaterReviewLabel");
			}
			else
			{
				text = LanguageLibrary.GetText("BeforeReviewLabel");
				text = string.Format(text, GameParameter.Instance.ReviewJewel);
			}
			reviewLabel.Text = text;
		}
		if(next != null)
		{
			next.button.scriptWithMethodToInvoke = this;
			next.button.methodToInvoke = "NextButton";
		}
	}
	
	// Nextボタン
	private void NextButton()
	{
		UIController.Instance.EndMenu(-1, true);
	}
	
	// Reviewボタン
	private void ReviewButton()
	{
		// The IsReview flag makes the jewel reward pay out only once; later presses just refresh
		// the label and open the review page again.
		if(!myAppData.IsReview)
		{
			myAppData.IsReview = true;
			CrazyTowerDatabaseHelper.Instance.ChangeReviewStatus(myAppData.IsReview);
			myAppData.AddJewel(GameParameter.Instance.ReviewJewel, 0, true, true);

			if(reviewLabel != null)
			{
				reviewLabel.Text = LanguageLibrary.GetText("LaterReviewLabel");
			}
		}
		if(reviewLabel != null)
		{
			reviewLabel.Text = LanguageLibrary.GetText("LaterReviewLabel");
		}
		CrazyTower.OpenURL_Review();
	}
}
