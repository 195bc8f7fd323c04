/*
 * Shows or hides a world-map banner for the special quest, recomputing it each time the panel
 * focus handler reports focus on the world map panel. OnEnable subscribes to focus and wires two
 * buttons until disable, and OnDisable unsubscribes, so focus events are handled only while
 * enabled. Closing the banner saves the close time in account storage, and the banner stays hidden
 * until that time falls before today's daily reset time. The banner shows either a chapter-clear
 * message or the first unrewarded quest of the current chapter, with an alarm flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;

public class SpecialQuestInfoInWorldMap : MonoBehaviour
{
	public GameObject Container;
	public CustomText QuestProgressName;
	public CustomText QuestName;
	public ExtendButton ShowSpecialQuestPopupButton;
	public GameObject Alarm;
	public ExtendButton CloseButton;

	void Awake()
	{
		// Starts hidden; only OnFocus turns it on.
		Container.gameObject.SetActive(false);
	}

	void OnEnable()
	{
		PanelLayerManager.FocusHandler += OnFocus;

		ShowSpecialQuestPopupButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
		{
			MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("SpecialQuestPopup");
		});

		CloseButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
		{
			Container.gameObject.SetActive(false);
			// Saved as a local-time string, which OnFocus parses back as a Local CMDateTime.
			MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString("SpecialQuestInfoInWorldMap_ClosedAt", CMDateTime.ServerNow.ToLocalTime().ToString());
			MonoBehaviourSingleton<GuideManager>.Instance.CheckAndStartMainGuide("SpecialQuestInfoInWorldMapClosed");
		});
	}

	void OnDisable()
	{
		PanelLayerManager.FocusHandler -= OnFocus;
	}

	private void OnFocus(GameObject go, bool hidingAllPanels)
	{
		// Ignores focus on any panel other than an existing world map panel.
		if (!MonoBehaviourSingleton<WorldMapPanel>.IsCreated() || go != MonoBehaviourSingleton<WorldMapPanel>.Instance.gameObject)
		{
			return;
		}

		if (!MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition("SpecialQuest"))
		{
			Container.SetActive(false);
			return;
		}

		var questInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestInfo.Value[MyEnum.QuestType.Special.ToString()];

		if (questInfo.Count != 0)
		{
			var closedAtString = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString("SpecialQuestInfoInWorldMap_ClosedAt");

			CMDateTime closedAt;
			if (string.IsNullOrEmpty(closedAtString))
			{
				// With no saved close time, one day before server now is used, so the reset
				// comparison normally lets the banner show.
				closedAt = CMDateTime.ServerNow.AddDays(-1);
			}
			else
			{
				closedAt = new CMDateTime(System.DateTime.Parse(closedAtString), CMDateTime.Type.Local);
			}

			var todayResetTime = CMDateTime.TodayDailyResetTime;
			if (closedAt < todayResetTime)
			{
				var questProgressInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestProgressInfo.Value[MyEnum.QuestType.Special.ToString()];
				var currentChapter = questProgressInfo["CurrentChapter"].AsInt;

				var tempSequence = 0;
				// tempSequence is filled through ref and later compared with the quest's Count to
				// set the alarm.
				var currentSequence = Util.GetLastSpecialQuestSequence(ref tempSequence);

				if (currentSequence - 1 == 7)
				{
					QuestProgressName.SetText("{QuestPanel_SpecialQuestChapterClear}");
					QuestName.SetText("{SpecialQuestProgressName}", currentChapter);
					Alarm.SetActive(true);
				}
				else
				{
					// Builds indexes "chapter_1" to "chapter_7" (chapter 3 gives "3_1" to "3_7")
					// and stops at the first one found in questInfo that is not yet rewarded; if
					// none match, the texts and alarm keep their earlier values.
					for (int sequence = 0; sequence < 7; ++sequence)
					{
						var specialQuestIndex = string.Format("{0}_{1}", currentChapter, sequence + 1);
						var questData = TableUtils.Tables.SpecialQuestInfo.Get(specialQuestIndex);
						var currentInfo = questInfo.Childs.Where(info => info["Index"].Value == specialQuestIndex && !info["Rewarded"].AsBool).FirstOrDefault();

						if (currentInfo != null)
						{
							QuestProgressName.SetText("{QuestPanel_SpecialQuestName}", currentChapter, currentSequence);
							QuestName.SetText(questData["QuestDescription"].Value);
							Alarm.SetActive(tempSequence >= questData["Count"].AsFloat);
							break;
						}
					}
				}

				// Shown whether or not the loop found a match.
				Container.SetActive(true);
			}
			else
			{
				Container.SetActive(false);
			}
		}
		else
		{
			Container.SetActive(false);
		}
	}
}
