/*
 * Shows one monster's picture-book entry. Init reads the current ID from UIController, looks up
 * its MonsterData, wires the evolution-list and support-skill buttons, spawns the model and then
 * starts the InitProcess coroutine. InitProcess waits for the model to load and attaches it under
 * monsterPoint. It then copies unlock state from the database into mData.flags and either fills
 * the name, comment, rank, three skill slots and support skill, or masks them with the unknown
 * symbol, a black silhouette and a question mark. Close destroys the model and stops the
 * coroutine, and End and Disable both call it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPictureBookMonster : UISubController
{
	private const int MAX_SKILL_COUNT = 4;

	public SpriteText monsterNameLabel;

	public SpriteText monsterCommentLabel;

	public UISpriteGroupButton supportSkillButton;

	public SpriteText panelTitle;

	public Transform monsterPoint;

	public SpriteText questionMark;

	private Transform myTransform;

	private MonsterController mMonsterCtrl;

	private MonsterData mData;

	private UIPopUpMenu mPopup;

	/// <summary>
	/// Stays -1 until Init copies UIController.Instance.CurrentID.
	/// </summary>
	private int mMonsterId = -1;

	/// <summary>
	/// InitProcess only uses indices 0 to 2. Frames are created on demand by
	/// RaidManager.CreateSkillIcon, then reparented under the matching skillIcons entry and kept
	/// between Init calls.
	/// </summary>
	public UISkillIcon[] skillFrames = new UISkillIcon[MAX_SKILL_COUNT];

	/// <summary>
	/// Filled in Awake from children Icon1 to Icon6, and an entry stays null when its child is
	/// missing.
	/// </summary>
	private tk2dSprite[] mRankIcons = new tk2dSprite[6];

	private SpriteText mRankLabel;

	public UISpriteGroupButton evolListButton;

	public SpriteText[] skillNames;

	public SpriteText[] skillComments;

	public tk2dSprite[] skillIcons;

	public SpriteText supportSkillName;

	public SpriteText supportSkillComment;

	public tk2dSprite supportSkillIcon;

	protected override void Awake()
	{
		base.Awake();
		myTransform = base.transform;
		for (int i = 0; i < 6; i++)
		{
			// Adds 1 to the index because the child names are 1-based, from Icon1 to Icon6.
			Transform transform = myTransform.Find("Base/Monster/Rank/Icon" + (i + 1));
			if (transform != null)
			{
				mRankIcons[i] = transform.GetComponent<tk2dSprite>();
			}
		}
	}

	public override void Init()
	{
		mMonsterId = UIController.Instance.CurrentID;
		mData = MonsterLibrary.GetData(mMonsterId);
		// Unknown IDs return before any button wiring or model creation, so InitProcess never runs
		// and the labels keep whatever they showed before.
		if (mData == null)
		{
			return;
		}
		if (evolListButton != null)
		{
			evolListButton.button.scriptWithMethodToInvoke = this;
			evolListButton.button.methodToInvoke = "TransitionButton";
			evolListButton.button.Text = LanguageLibrary.GetText("EvolutionListBtnLabel");
		}
		supportSkillButton.button.scriptWithMethodToInvoke = this;
		supportSkillButton.button.methodToInvoke = "SupportSkillButton";
		// If creation fails, the method returns before InitProcess starts, because that coroutine
		// dereferences mMonsterCtrl.
		mMonsterCtrl = MonsterManager.CreateMonster(mMonsterId, null);
		if (mMonsterCtrl == null)
		{
			return;
		}
		if (panelTitle != null)
		{
			panelTitle.Text = LanguageLibrary.GetText("PetPictureBookTitle");
		}
		// Started by name so that Close can stop it with StopCoroutine("InitProcess").
		StartCoroutine("InitProcess");
	}

	public IEnumerator InitProcess()
	{
		// Polls once per frame, because DisplaySwitch needs the loaded model.
		while (!mMonsterCtrl.IsModelLoad)
		{
			yield return new WaitForEndOfFrame();
		}
		mMonsterCtrl.DisplaySwitch(monsterPoint, LayerMask.NameToLayer("UIComponent"));
		var openMonsters = CrazyTowerDatabaseHelper.Instance.SelectOpenMonsters();
		// The map goes from monster ID to per-skill unlock flags, and having a key marks the
		// monster evolved. Flags are copied by index, so the list must not be longer than
		// mData.flags.skill. A missing ID clears only evolved and leaves the skill flags as they
		// were.
		if (openMonsters.ContainsKey(mMonsterId))
		{
			mData.flags.evolved = true;
			List<bool> skillList = openMonsters[mMonsterId];
			int i = 0;
			while (i < skillList.Count)
			{
				mData.flags.skill[i] = skillList[i];
				i++;
			}
		}
		else
		{
			mData.flags.evolved = false;
		}
		if (mData.IsEvolvedFlag())
		{
			monsterNameLabel.Text = mData.PictureBookName;
			monsterCommentLabel.Text = mData.Comment;
			DisplayRank(mData.rank);
			int i = 0;
			// Runs for i = 0, 1, 2, because MAX_SKILL_COUNT - 1 is 3.
			while (i < MAX_SKILL_COUNT - 1)
			{
				SpriteText nameLabel = skillNames[i];
				SpriteText commentLabel = skillComments[i];
				tk2dSprite baseIcon = skillIcons[i];
				if (mData.IsSkillFlag(i))
				{
					if (nameLabel != null)
					{
						nameLabel.Text = mData.SkillName(i);
					}
					if (commentLabel != null)
					{
						commentLabel.Text = mData.SkillComment(i);
					}
					if (baseIcon != null)
					{
						baseIcon.Hide(false);
						if (skillFrames[i] != null)
						{
							// A frame whose Name already matches the icon is reused, and one that
							// doesn't match is destroyed and rebuilt.
							if (skillFrames[i].Name != mData.SkillIcon(i))
							{
								Object.Destroy(skillFrames[i].gameObject);
								skillFrames[i] = RaidManager.CreateSkillIcon(mData.SkillIcon(i));
							}
						}
						else
						{
							skillFrames[i] = RaidManager.CreateSkillIcon(mData.SkillIcon(i));
						}
						skillFrames[i].Hide(false);
						// Centred on the base icon at 0.96 scale so that it sits inside it.
						skillFrames[i].transform.parent = baseIcon.transform;
						skillFrames[i].transform.localPosition = Vector3.zero;
						skillFrames[i].transform.localScale = new Vector3(0.96f, 0.96f, 0.96f);
					}
				}
				else
				{
					if (nameLabel != null)
					{
						nameLabel.Text = LanguageLibrary.GetText("UnknownSymbol");
					}
					if (commentLabel != null)
					{
						commentLabel.Text = string.Empty;
					}
					if (baseIcon != null)
					{
						baseIcon.Hide(true);
					}
					if (skillFrames[i] != null)
					{
						skillFrames[i].Hide(true);
					}
				}
				i++;
			}
			if (supportSkillName != null)
			{
				supportSkillName.Text = mData.SupportSkillName();
			}
			if (supportSkillComment != null)
			{
				supportSkillComment.Text = mData.SupportSkillComment();
			}
			if (supportSkillIcon != null)
			{
				supportSkillIcon.spriteId = supportSkillIcon.GetSpriteIdByName(mData.SupportSkillIcon());
				supportSkillIcon.Hide(false);
			}
			if (questionMark != null)
			{
				questionMark.Hide(true);
			}
		}
		else
		{
			monsterNameLabel.Text = LanguageLibrary.GetText("UnknownSymbol");
			monsterCommentLabel.Text = string.Empty;
			DisplayRank(0);
			int i = 0;
			// Masks the same three slots that the evolved branch fills.
			while (i < 3)
			{
				SpriteText nameLabel = skillNames[i];
				SpriteText commentLabel = skillComments[i];
				tk2dSprite icon = skillIcons[i];
				if (nameLabel != null)
				{
					nameLabel.Text = LanguageLibrary.GetText("UnknownSymbol");
				}
				if (commentLabel != null)
				{
					commentLabel.Text = string.Empty;
				}
				if (icon != null)
				{
					icon.Hide(true);
				}
				if (skillFrames[i] != null)
				{
					skillFrames[i].Hide(true);
				}
				i++;
			}
			if (supportSkillName != null)
			{
				supportSkillName.Text = LanguageLibrary.GetText("UnknownSymbol");
			}
			if (supportSkillComment != null)
			{
				supportSkillComment.Text = string.Empty;
			}
			if (supportSkillIcon != null)
			{
				supportSkillIcon.Hide(true);
			}
			// The black tint turns the model into a silhouette, and the question mark is moved to
			// the position the controller supplies.
			mMonsterCtrl.DisplayColor(Color.black);
			if (questionMark != null)
			{
				questionMark.transform.position = mMonsterCtrl.QuestionPosition();
				questionMark.Hide(false);
			}
		}
	}

	public override void Close()
	{
		if (mMonsterCtrl != null)
		{
			// The panel owns the spawned model, so closing destroys it. Stopping the coroutine
			// keeps a pending InitProcess from resuming.
			Object.Destroy(mMonsterCtrl.gameObject);
			mMonsterCtrl = null;
		}
		StopCoroutine("InitProcess");
	}

	public override void End()
	{
		Close();
	}

	public override void Disable()
	{
		Close();
	}

	/// <summary>
	/// A rank of 0 or less hides the label and all six icons. Otherwise the first rank icons are
	/// shown and the rest hidden. For example, rank 3 shows Icon1 to Icon3 and hides Icon4 to
	/// Icon6, and any rank of 6 or more shows all six.
	/// </summary>
	private void DisplayRank(int rank)
	{
		int num = 6;
		if (rank <= 0)
		{
			if (mRankLabel != null)
			{
				mRankLabel.Hide(true);
			}
			for (int i = 0; i < num; i++)
			{
				if (mRankIcons[i] != null)
				{
					mRankIcons[i].Hide(true);
				}
			}
		}
		else
		{
			if (mRankLabel != null)
			{
				mRankLabel.Hide(false);
			}
			for (int j = 0; j < num; j++)
			{
				if (mRankIcons[j] != null)
				{
					if (j < rank)
					{
						mRankIcons[j].Hide(false);
					}
					else
					{
						mRankIcons[j].Hide(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Unevolved monsters get the "NotAbleReferNextMon" popup instead of the list. If that popup
	/// data is missing, nothing happens.
	/// </summary>
	private void TransitionButton()
	{
		if (mData.IsEvolvedFlag())
		{
			UIController.Instance.CallMenu("PictureBookEvolvedListPanel", mMonsterId);
			return;
		}
		PopUpData data = PopUpLibrary.GetData("NotAbleReferNextMon");
		if (data != null)
		{
			string title = LanguageLibrary.GetText(data.Title);
			string text = LanguageLibrary.GetText(data.Text);
			mPopup = UIController.Instance.CallPopUp(title, text, data.Icon, this);
		}
	}

	/// <summary>
	/// Hides and forgets the tracked popup, and the close button shares this behaviour.
	/// </summary>
	protected override void TapPopUpBackButton()
	{
		if (mPopup != null)
		{
			mPopup.Hide(true);
			mPopup = null;
		}
	}

	protected override void TapPopUpCloseButton()
	{
		TapPopUpBackButton();
	}

	protected override void TapPopUpNextButton()
	{
	}

	/// <summary>
	/// Keeps the popup in mPopup so that the back and close handlers can hide it.
	/// </summary>
	private void SupportSkillButton()
	{
		mPopup = UIController.Instance.CallPopUp("RaidHelpSupport", this);
	}
}
