/*
 * Lists every avatar as a clerk candidate for the floor in UIController's CurrentID, ordered by
 * one industry stat. Init takes the floor's industry (1 if the floor has no data), sets up the
 * scroll-view camera, gathers AvatarManager's avatars into mDataList, sorts them with
 * AvatarSortClass and starts MakeList, which adds one list item every 0.1 seconds. The four sort
 * buttons re-sort by another industry, clear the list and rebuild it, with the active industry's
 * button disabled. Close stops the build, clears the list and data, and turns the camera off.
 */
using System.Collections;
using UnityEngine;

public class UIClerkMenuController : UISubController
{
	public UICustomScrollList	uiScrollList;
	public UISpriteGroupButton[]groups;

	public SpriteText			noneLabel;
	public SpriteText			numberLabel;
	public AudioClip			seButton = null;

	Camera						viewCamera;
	
	/// <summary>
	/// AvatarData on show: filled in Init, reordered by the sort methods and emptied in Close.
	/// </summary>
	ArrayList					mDataList = new ArrayList();
	int							mFloor = 0;
	/// <summary>
	/// True while the scroll list is empty and may be filled. MakeList sets it to false when done
	/// and ClearList sets it back, so MakeList adds nothing to a list that was not cleared.
	/// </summary>
	bool						isClearList = true;

	/// <summary>
	/// Shared comparer whose industryType decides which stat the sort uses.
	/// </summary>
	AvatarSortClass				comparer = new AvatarSortClass ();
	
	
	protected override void CheckTutorial()
	{
		if (TutorialManager.Instance != null &&
		    TutorialManager.Instance.IsCurrentHelp ("t_Store"))
		{
		    TutorialManager.Instance.EndTutorial ();
			
			
			// t_Clerk follows t_Store and marks the first list item once MakeList has created it.
			if (TutorialManager.IsFinish ("t_Clerk") == false)
			{
				TutorialManager.Instance.StartTutorial ("t_Clerk", markObject);
			}
		}
	}


	void SetupButton (int industryType)
	{
		for (int i = 0; i < groups.Length; i++)
		{
			UISpriteGroupButton b = groups[i];
			if (b != null)
			{
				b.button.scriptWithMethodToInvoke = this;
				// Callbacks resolve to SortFood, SortEntertainment, SortService or SortRetail only
				// when the group objects carry those suffix names. Group index i stands for
				// industry i + 1, and that button is disabled as the current choice.
				b.button.methodToInvoke = "Sort" + b.name;

				if (i + 1 == industryType)
				{
					b.button.controlIsEnabled = false;
				}
				else
				{
					b.button.controlIsEnabled = true;
				}
			}
		}
	}


	public override void Init()
	{
		if (uiScrollList == null)
		{
			return;
		}

		markObject = null;
	
		mFloor = UIController.Instance.CurrentID;
		int industryType = 1;

		FloorData fData = FloorManager.GetFloorData(mFloor);
		if (fData != null)
		{
			industryType = fData.IndustryType;
		}

		SetupButton (industryType);
		viewCamera = UIController.Instance.UIScrollViewCamera;
		if (viewCamera != null)
		{
			// The scroll camera's viewport covers the band from 17% to 79% of screen height.
			viewCamera.orthographicSize = 0.62f;
			viewCamera.rect = new Rect (0f, 0.17f, 1f, 0.62f);
			uiScrollList.renderCamera = viewCamera;
		}

		// In dimensions above 0 the title gets the dimension number appended, shown 1-based:
		// CurrentDimension 2 appears as 3.
		if (labels != null && MoveTowerDimension.Instance.CurrentDimension > 0)
		{
			string message = labels[0].Text;
			message += string.Format (LanguageLibrary.GetText ("DimNumDispTitle"), (MoveTowerDimension.Instance.CurrentDimension + 1).ToString ());
			labels[0].Text = message;
		}

		foreach (AvatarData data in AvatarManager.AvatarDataList.Values)
		{
			if (data != null)
			{
				mDataList.Add (data);
			}
		}

		comparer.industryType = industryType;
		mDataList.Sort (comparer);

		// Started by name so that ClearList can stop it with StopCoroutine(string).
		StartCoroutine ("MakeList");
		if (noneLabel != null)
		{
			if (mDataList.Count == 0)
			{
				noneLabel.Text = LanguageLibrary.GetText("NoneClerkLabel");
				noneLabel.Hide(false);
			}
			else
			{
				noneLabel.Hide(true);
			}
		}
		
		viewCamera.enabled = true;
		isInit = true;
	}


	public override void Close()
	{
		popup.Hide(true);
		
		if (viewCamera != null)
		{
			viewCamera.enabled = false;
		}
		
		ClearList();
		mDataList.Clear();
		isInit = false;
	}


	public override void End()
	{
		Close();
	}


	IEnumerator MakeList ()
	{
		if (isClearList)
		{
			int max = mDataList.Count;
			if (numberLabel != null)
			{
				numberLabel.Text = max.ToString();
			}
			
			int i = 0;
			while (i < max)
			{
				// Each step adds one item and then waits 0.1 seconds, so 20 avatars take about 2
				// seconds. The position i, the avatar's key and the floor are passed to
				// UIAvatarItemMenu.Setting.
				AvatarData data = (AvatarData) mDataList[i];
				if (data != null)
				{
					GameObject obj = Instantiate(poolPrefab) as GameObject;
					if (obj != null)
					{
						uiScrollList.AddItem (obj);
						
						UIAvatarItemMenu menu = obj.GetComponent<UIAvatarItemMenu>();
						if (menu != null)
						{
							menu.Setting(i, this, data.DataKey, mFloor);
						}

						// The first item becomes the object the tutorial marks.
						if (i == 0)
						{
							markObject = obj;
						}
					}
				}
				i++;
				yield return new WaitForSeconds(0.1f);
			}
			isClearList = false;
		}
		yield return null;
	}


	void ClearList()
	{
		// Stops a partly built list first, so that no further items are added after the clear.
		StopCoroutine ("MakeList");
		isClearList = true;
		uiScrollList.ClearList(true);
	}


	public void EnableListCamera()
	{
		uiScrollList.renderCamera.enabled = true;
	}


	public void DisableListCamera()
	{
		uiScrollList.renderCamera.enabled = false;
	}


	void SortEntertainment()
	{
		// Each Sort method sets the industry (1 Food, 2 Entertainment, 3 Service, 4 Retail),
		// re-sorts, rebuilds the list, and updates the buttons with a sound.
		comparer.industryType = 2;
		mDataList.Sort (comparer);
		ClearList();
		StartCoroutine ("MakeList");
		ResetButtonState(2);
	}


	void SortFood()
	{
		comparer.industryType = 1;
		mDataList.Sort (comparer);
		ClearList();
		StartCoroutine ("MakeList");
		ResetButtonState(1);
	}


	void SortService()
	{
		comparer.industryType = 3;
		mDataList.Sort (comparer);
		ClearList();
		StartCoroutine ("MakeList");
		ResetButtonState(3);
	}


	void SortRetail()
	{
		comparer.industryType = 4;
		mDataList.Sort (comparer);
		ClearList();
		StartCoroutine ("MakeList");
		ResetButtonState(4);
	}


	void ResetButtonState (int industryType)
	{
		// Same button setup as SetupButton, followed by the button sound.
		for (int i = 0; i < groups.Length; i++)
		{
			UISpriteGroupButton b = groups[i];
			if (b != null)
			{
				b.button.scriptWithMethodToInvoke = this;
				b.button.methodToInvoke = "Sort" + b.name;

				if (i + 1 == industryType)
				{
					b.button.controlIsEnabled = false;
				}
				else
				{
					b.button.controlIsEnabled = true;
				}
			}
		}

		BriterenSoundManager.playSe (seButton);
	}


	
	class AvatarSortClass : IComparer
	{
		public int industryType;

		#region IComparer メンバ
		
		/// <summary>
		/// Orders avatars by descending stat in the chosen industry; an unknown industryType falls
		/// back to Food.
		/// </summary>
		public int Compare(object x, object y)
		{
			AvatarData data1 = (AvatarData) x;
			AvatarData data2 = (AvatarData) y;
			
			int value1 = 0;
			int value2 = 0;
			
			switch (industryType)
			{
			case 1:
				value1 = data1.Food;
				value2 = data2.Food;
				break;
			case 2:
				value1 = data1.Entertainment;
				value2 = data2.Entertainment;
				break;
			case 3:
				value1 = data1.Service;
				value2 = data2.Service;
				break;
			case 4:		
				value1 = data1.Retail;
				value2 = data2.Retail;
				break;
				
			default:
				value1 = data1.Food;
				value2 = data2.Food;
				break;
			}
			
			// Ties gain 1 for the avatar whose favorite is this industry; if both share it, they
			// stay tied.
			if (value1 == value2)
			{
				if (data1.FavoriteIndustry == industryType)
				{
					value1++;
				}
				if (data2.FavoriteIndustry == industryType)
				{
					value2++;
				}
			}
			
			// When at least one avatar has a job, a jobless one gets a value one above the other,
			// so jobless avatars sort first. Example: x jobless with value 5 and y at 8 gives x 9,
			// so Compare returns -1.
			if (data1.IsJobless() == false || data2.IsJobless() == false)
			{
				if (data1.IsJobless() == true)
				{
					value1 = value2+1;
				}

				if (data2.IsJobless() == true)
				{
					value2 = value1+1;
				}
			}

			// Returns -1 when x has the higher value, so higher values come first.
			int num = 1;
			if (value1 > value2)
			{
				num =-1;
			}
			else if (value1 == value2)
			{
				num = 0;
			}
			
			return num;
		}
		
		#endregion
	}
}
