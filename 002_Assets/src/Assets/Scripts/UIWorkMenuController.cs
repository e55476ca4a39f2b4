/*
 * Builds the scrolling list of workplaces offered to the avatar whose id UIController holds. Init
 * runs SettingAvatar to fill the name, job and four industry stat labels. It then adds a pooled
 * UIWorkMenu item for the avatar's current workplace, if the avatar has a job. Next it adds one
 * item for each other commercial floor that IsBelong accepts and that has fewer than 3
 * participants, in the order FloorSortClass gives. Close empties the scroll list and the gathered
 * floors; End just calls Close.
 */
using UnityEngine;
using System.Collections;

public class UIWorkMenuController : UISubController {
        public SpriteText nameLabel;
        public SpriteText jobLabel;
        public SpriteText noneLabel;
        public tk2dSprite favorite;

	public UICustomScrollList uiScrollList;

	private Camera	viewCamera;
	private AvatarData	avd;
	private Transform myTransform;
	/// <summary>
	/// Slots are fixed by position: 0 Food, 1 Entertainment, 2 Service, 3 Retail. SettingAvatar and
	/// the favorite marker both rely on this order.
	/// </summary>
	private SpriteText[] statuses = new SpriteText[4];
	private string	avatarId = string.Empty;

	private ArrayList mDataList = new ArrayList();
	private FloorSortClass comparer = new FloorSortClass();
	
        protected override void Awake() {
                base.Awake();

		myTransform = transform;
                Transform t = myTransform.Find("Base/Avatar/Status");
                if(t != null) {
                        // A slot that is already filled keeps its label; only empty slots are
                        // looked up under Base/Avatar/Status.
                        if(statuses[0] == null) {
                                statuses[0] = t.Find("FoodValue").GetComponent<SpriteText>();
                        }
                        if(statuses[1] == null) {
                                statuses[1] = t.Find("EntertainmentValue").GetComponent<SpriteText>();
                        }
                        if(statuses[2] == null) {
                                statuses[2] = t.Find("ServiceValue").GetComponent<SpriteText>();
                        }
                        if(statuses[3] == null) {
                                statuses[3] = t.Find("RetailValue").GetComponent<SpriteText>();
                        }
                }
        }

        /// <summary>
        /// The t_selectstore step starts only after t_BuildRestaurantB is finished and while
        /// t_selectstore itself is not. A running t_Proper help is ended first. The step highlights
        /// whatever markObject holds at the time of the call.
        /// </summary>
        protected override void CheckTutorial() {
                //	app start tutorial
                if (!TutorialManager.IsFinish("t_selectstore") && TutorialManager.IsFinish("t_BuildRestaurantB")) {
                        if (TutorialManager.Instance.IsCurrentHelp("t_Proper")) {
                                TutorialManager.Instance.EndTutorial();
                        }
                        TutorialManager.Instance.StartTutorial("t_selectstore", markObject);
                }
        }

        public override void Init() {
		// With no scroll list, Init stops here and isInit stays unset.
		if (uiScrollList == null) {
			return;
		}

		markObject = null;
		SettingAvatar();

		//	create Scroll List
		viewCamera = UIController.Instance.UIScrollViewCamera;
                if(viewCamera != null) {
                        // The viewport spans from 17% to 79% of the screen height, so the list is
                        // clipped to that band.
                        viewCamera.orthographicSize = 0.62f;
                        viewCamera.rect = new Rect(0, 0.17f, 1, 0.62f);
			uiScrollList.renderCamera = viewCamera;
                }

                GameObject menu = null;
                int index = 0;
                // The current workplace comes first and is given null floor data. The floor filter
                // below leaves it out, so it is not listed twice.
                if (avd != null && !avd.IsJobless()) {
	                menu = ObjectPoolManager.CreatePooled(poolPrefab);
	                if(menu != null) {
				uiScrollList.AddItem(menu);
	                        UIWorkMenu mScript = menu.GetComponent<UIWorkMenu>();
	                        if(mScript != null) {
	                                mScript.InitSetting(avatarId, avd, null);
	                        }
	                        index ++;
	                }
		}

		foreach (FloorData fd in FloorManager.FloorDataList.Values) {
			// If avd is null, nothing is added. A floor already at 3 participants is not offered.
			if (avd != null && fd != null && fd.IsBelong() && fd.IsCommercial() && fd.Floor != avd.WorkFloor && fd.ParticipantNumber < 3) {
				mDataList.Add(fd);
			}
		}

		//	menu sorter
		if (avd != null) {
			// When avd is null, mDataList is empty, so an unset order in the comparer has nothing
			// to sort.
			comparer.SetIndustryOrder(avd);
		}
		// Init appends to mDataList without clearing it, so Close must run between two Init calls
		// or the floors pile up.
		mDataList.Sort(comparer);

		for (int j = 0, max = mDataList.Count ; j < max ; ++j) {
			FloorData _fd = (FloorData)mDataList[j];
			if (_fd != null) {
				menu = ObjectPoolManager.CreatePooled(poolPrefab);
				if (menu != null) {
	                                uiScrollList.AddItem(menu);
        	                        UIWorkMenu mScript = menu.GetComponent<UIWorkMenu>();
                	                if(mScript != null) {
                        	                mScript.InitSetting(avatarId, avd, _fd);
                                	}
					// markObject becomes the first sorted other floor, never the current-workplace
					// item, and that item is the tutorial target.
					if (markObject == null) {
						markObject = menu;
					}
                        	}
			}
                }

		if (noneLabel != null) {
			// The count includes the current-workplace item, so the none label shows only for a
			// jobless avatar with no eligible floor.
			if (uiScrollList.Count == 0) {
				noneLabel.Text = LanguageLibrary.GetText("NoneWorkLabel");
				noneLabel.Hide(false);
			} else {
				noneLabel.Hide(true);
			}
		}

		viewCamera.enabled = true;
		isInit = true;
        }

        public override void Close() {
		if (uiScrollList != null) {
			uiScrollList.CustomClearList();
		}

                mDataList.Clear();
        }

        public override void End() {
                Close();
        }

        /// <summary>
        /// Fills the avatar header. For an unknown id it returns early, leaving the labels as they
        /// were and avd null, which makes Init add no items.
        /// </summary>
        void SettingAvatar() {
                avatarId = UIController.Instance.AvatarId;
                avd = AvatarManager.GetAvatarData(avatarId);
                if(avd == null) {
                        return;
                }
                string tmpStr = string.Empty;
                Color tmpColor = Color.white;

                nameLabel.Text = avd.AvatarName;
                tmpStr = avd.AvatarJobName(ref tmpColor);
                jobLabel.color = tmpColor;
                jobLabel.Text = tmpStr;

                int i = 0;
                // i advances even for a null slot, so each label stays matched to its industry.
                foreach(SpriteText status in statuses) {
                        if(status != null) {
				tmpStr = string.Empty;
                                tmpColor = Color.white;
                                switch(i) {
                                	case 0:
                                        	tmpColor = Constants.IndustryColor.Food;
	                                        tmpStr = avd.Food.ToString();
		                                break;
                                	case 1:
                                        	tmpColor = Constants.IndustryColor.Entertainment;
                                        	tmpStr = avd.Entertainment.ToString();
                                        	break;
                                	case 2:
                                        	tmpColor = Constants.IndustryColor.Service;
                                        	tmpStr = avd.Service.ToString();
                                        	break;
                                	case 3:
                                        	tmpColor = Constants.IndustryColor.Retail;
                                        	tmpStr = avd.Retail.ToString();
                                        	break;
                                }
				if (tmpStr != string.Empty) {
                                	status.color = tmpColor;
	                                status.Text = tmpStr;
				}
                        }
                        ++ i;
                }

                if(favorite != null) {
                        Transform tmpTr = null;
                        // FavoriteIndustry 1–4 picks the stat label at index minus one, and the
                        // star is parented under it with a small offset. Any other value leaves
                        // tmpTr null, so the star is unparented.
                        switch(avd.FavoriteIndustry) {
                        	case 1:
                                	tmpTr = statuses[0].transform;
                                	break;
                        	case 2:
                                	tmpTr = statuses[1].transform;
                                	break;
                        	case 3:
                                	tmpTr = statuses[2].transform;
                                	break;
                        	case 4:
                                	tmpTr = statuses[3].transform;
                                	break;
                        }
                        favorite.transform.parent = tmpTr;
                        favorite.transform.localPosition = new Vector3(0f, -0.05f, 0.05f);
                        favorite.Hide(false);
                }
        }

	/// <summary>
	/// Orders floors by how strongly the avatar leans toward each floor's industry.
	/// SetIndustryOrder must be called first to fill industryTypes.
	/// </summary>
	private class FloorSortClass : IComparer {

		//	skill order type list
		private int[] industryTypes = new int[4];

		//	type+skill valule
		private struct IndustryData { public int type, value ; public IndustryData(int t, int v) { type = t; value = v; }}
		//	list of IndustryData
		private ArrayList orderList = new ArrayList();

		//	class of industry sort
		private class IndustrySortClass : IComparer {
			/// <summary>
			/// -1 matches no industry type, so no value gets the favorite bonus.
			/// </summary>
			public int favoriteIndustry = -1;
			public int Compare(object x, object y) {
				IndustryData s1 = (IndustryData)x;
				IndustryData s2 = (IndustryData)y;

				int	v1 = s1.value;
				int	v2 = s2.value;
				// The favorite adds one only to break an exact tie. For example, with Food 5 and
				// Service 5 and favorite 3, Service counts as 6 and ranks ahead. Larger values
				// return -1, so the sort runs from high to low.
				if (v1 == v2) {
					if (s1.type == favoriteIndustry) {
						++ v1;
					}

					if (s2.type == favoriteIndustry) {
						++ v2;
					}
				}

				if (v1 == v2) {
					return 0;
				} else if (v1 > v2) {
					return -1;
				} else {
					return 1;
				}
			}
		}
		private IndustrySortClass comparer = new IndustrySortClass();

		/// <summary>
		/// Pairs each stat with its type (1 Food, 2 Entertainment, 3 Service, 4 Retail) and sorts
		/// the pairs. It then keeps the types in rank order. For example, Food 2, Entertainment 7,
		/// Service 4, Retail 4 with favorite 4 gives industryTypes {2,4,3,1}.
		/// </summary>
		public void SetIndustryOrder(AvatarData avd) {
			IndustryData s0 = new IndustryData(1, avd.Food);
			IndustryData s1 = new IndustryData(2, avd.Entertainment);
			IndustryData s2 = new IndustryData(3, avd.Service);
			IndustryData s3 = new IndustryData(4, avd.Retail);

			orderList.Add(s0);
			orderList.Add(s1);
			orderList.Add(s2);
			orderList.Add(s3);

			comparer.favoriteIndustry = avd.FavoriteIndustry;
			orderList.Sort(comparer);

			for (int i = 0, max = orderList.Count ; i < max ; ++i) {
				IndustryData tmp = (IndustryData)orderList[i];
				industryTypes[i] = tmp.type;
			}

			// Clearing orderList lets the next call start from exactly four entries.
			orderList.Clear();
		}

		/// <summary>
		/// Floors of the same industry go fewest participants first. Otherwise the industry that
		/// appears earlier in industryTypes wins. With {2,4,3,1}, a Service floor (rank 2) comes
		/// before a Food floor (rank 3).
		/// </summary>
		public int Compare ( object x, object y ) {

			FloorData s1 = (FloorData)x;
			FloorData s2 = (FloorData)y;

			int	result = 0;
			if (s1.IndustryType == s2.IndustryType) {
				if (s1.ParticipantNumber < s2.ParticipantNumber) {
					result = -1;
				} else if (s1.ParticipantNumber > s2.ParticipantNumber) {
					result = 1;
				}
			} else {
				int order1 = -1;
				int	order2 = -1;
				// A type not found in industryTypes keeps rank -1, so its floor sorts ahead of
				// ranked ones.
				for (int i = 0 ; i < 4 ; ++i) {
					if (industryTypes[i] == s1.IndustryType) {
						order1 = i;
					}
					if (industryTypes[i] == s2.IndustryType) {
						order2 = i;
					}
				}
				// Whenever order1 is not greater than order2, x is placed first.
				if (order1 > order2) {
					result = 1;
				} else {
					result = -1;
				}
			}

			return result;
		}
	}
}
