/*
 * Shows one episode entry and lets the player switch its difficulty, then enter the episode or ask
 * to unlock it. SetData stores the episode's JSON row, reads unlocked and proceeding state from
 * EpisodeManager once, and calls UpdateUI. UpdateUI redraws everything from that row, from the
 * difficulty table row chosen by the selected difficulty, and from the unlock conditions. The
 * difficulty buttons change the selection and redraw, so SetData must have run before either is
 * clicked. The cost button enters an unlocked episode and otherwise opens a confirmation popup.
 */
using System;
using ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;

public class EpisodeListItem : CustomLayoutItem
{
	public Image							EpisodeImage;
	public Image							ProceedingLineImage;
	public ExtendButton						NormalDifficultyButton;
	public ExtendButton						EliteDifficultyButton;
	public Image							LockImage;
	public CustomText						EpisodeNameText;
	public PrefabAttacher					GodIconAttacher;
	public CustomText						SpecializedHeroText;
	public EpisodeSpecializedHero			EpisodeSpecializedHero;
	public GameObject						RewardContainer;
	public PrefabAttacher[]					PropertyIcons;
	public PrefabAttacher 					EpisodeRewardsStatusAttacher;
	public CustomText						EpisodeDescText;
	public GameObject						EpisodeUnlockConditionContainer;
	public CustomLayoutManager				EpisodeUnlockConditionListCustomLayout;
	public PrefabAttacher					UnlockOrEnterCostButtonAttacher;

	private JSONNode						_jEpisodeInfo;
	private string							_episodeIndex;
	/// <summary>
	/// Holds the enum's default value until a difficulty button is clicked, and keeps its value
	/// across SetData calls.
	/// </summary>
	private MyEnum.EpisodeDifficultyType	_selectedEpisodeDifficultyType;
	private bool							_isProceeding;
	private bool							_isUnlocked;
	/// <summary>
	/// Recomputed only while the episode is locked.
	/// </summary>
	private bool							_isUnlockable;

	protected override void Awake()
	{
		base.Awake();

		NormalDifficultyButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			_selectedEpisodeDifficultyType = MyEnum.EpisodeDifficultyType.Normal;
			UpdateUI();
		});

		EliteDifficultyButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			_selectedEpisodeDifficultyType = MyEnum.EpisodeDifficultyType.Elite;
			UpdateUI();
		});

		UnlockOrEnterCostButtonAttacher.Get<CostButton>().OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			if (_isUnlocked)
			{
				GoEpisodePanel(_episodeIndex);
			}
			else
			{
				// The popup receives the episode index and this callback, which opens the episode
				// panel.
				Action action = () =>
				{
					GoEpisodePanel(_episodeIndex);
				};

				MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup(
					"EpisodeUnlockConfirmPopup",
					"{Episode_EpisodeUnlockConfirmPopupTitle}",
					new object[]
					{
						_episodeIndex,
						action
					},
					null,
					true);
			}
		});
	}
	public void SetData(JSONNode jEpisodeInfo)
	{
		_jEpisodeInfo		= jEpisodeInfo;
		_episodeIndex		= _jEpisodeInfo["Index"].Value;

		_isUnlocked		= EpisodeManager.IsEpisodeUnlocked(_episodeIndex);
		_isProceeding	= EpisodeManager.IsProceedingEpisode(_episodeIndex);

		UpdateUI();
	}
	private void UpdateUI()
	{
		// The button of the current difficulty is disabled, which marks it as selected.
		NormalDifficultyButton.interactable	= _selectedEpisodeDifficultyType != MyEnum.EpisodeDifficultyType.Normal;
		EliteDifficultyButton.interactable	= _selectedEpisodeDifficultyType != MyEnum.EpisodeDifficultyType.Elite;

		////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		// 기본 정보.
		var imagePath = _jEpisodeInfo["Image"].Value;

		MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(ResourceManager.GetEpisodeImagePath(imagePath), EpisodeImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);
		EpisodeNameText.text = _jEpisodeInfo["Name"].Value;

		// The enum's integer value indexes EpisodeIndices, so the table's array must list the
		// per-difficulty indices in the enum's order.
		var episodeIndex = (string)_jEpisodeInfo["EpisodeIndices"].AsArray[(int)_selectedEpisodeDifficultyType];
		var jEpisodeDifficultyInfo = TableUtils.Tables.EpisodeDifficultyInfo.Get(episodeIndex);

		GodIconAttacher.Get<GodIcon>().Init(jEpisodeDifficultyInfo["GodHeroIndex"].Value, isDownImage: true);
		// Converts a fraction to a whole percent, e.g. 0.15 becomes 15.
		var specializedHeroRate = (int)Mathf.Round(jEpisodeDifficultyInfo["FitHeroCostRate"].AsFloat * 100.0F);
		SpecializedHeroText.SetText("{Episode_SpecializedHero}", specializedHeroRate);

		EpisodeSpecializedHero.SetData(jEpisodeDifficultyInfo["FitHeroIndices"].AsArray);

		// 보상.
		var jMainRewardIconArray = TableUtils.JsonUtil.ParseJson(jEpisodeDifficultyInfo["MainRewardIcons"].Value).AsArray;
		// Icon i takes reward entry i, so the number of icons decides how many entries are read.
		for (int i = 0; i < PropertyIcons.Length; ++i)
		{
			var propertyIcon = PropertyIcons[i].Get<PropertyIcon>();
			propertyIcon.InitByRewardJSON(jMainRewardIconArray[i]);
		}

		// Label.
		ProceedingLineImage.SetActive(_isProceeding);
		// Locked episodes show the lock, the rewards and the unlock conditions. Unlocked ones show
		// reward progress instead.
		LockImage.SetActive(!_isUnlocked);
		RewardContainer.SetActive(!_isUnlocked);
		EpisodeRewardsStatusAttacher.SetActive(_isUnlocked);
		EpisodeUnlockConditionContainer.SetActive(!_isUnlocked);

		// 보상 별
		if (_isUnlocked)
			EpisodeRewardsStatusAttacher.Get<EpisodeRewardsStatus>().SetData(_episodeIndex, _selectedEpisodeDifficultyType);

		// Unlock 조건 리스트.
		EpisodeUnlockConditionListCustomLayout.ReleaseAll();

		var costButton = UnlockOrEnterCostButtonAttacher.Get<CostButton>();

		// 다이아 코스트.
		var episodeGuideTag = _jEpisodeInfo["GuideTagForUnlockButton"].Value;

		costButton.SetGuideTag(episodeGuideTag);

		var magicGemCostIndex = _jEpisodeInfo["MagicGemCostIndex"].Value;

		// A row without a cost index, or an episode already unlocked, shows a zero cost of type
		// None. Otherwise the gem cost comes from MagicGemCostInfo.
		if (string.IsNullOrEmpty(magicGemCostIndex) || _isUnlocked)
		{
			costButton.SetCost(0, MyEnum.CostType.None);
		}
		else
		{
			var cost = TableUtils.Tables.MagicGemCostInfo.GetCost(magicGemCostIndex);

			costButton.SetCost(cost, MyEnum.CostType.MagicGem);
		}

		if (_isUnlocked)
		{
			costButton.LabelText.SetText("{Episode_EpisodeEntrance}");
			EpisodeDescText.text = _jEpisodeInfo["Description"].Value;
		}
		else
		{
			costButton.LabelText.SetText("{Episode_EpisodeOpening}");
			EpisodeDescText.text = string.Empty;

			// 캠페인을 깨면 unlock 가능.
			var jRequireCampaignClear = _jEpisodeInfo["RequireCampaignClear"];
			var hasCampaignClear = !jRequireCampaignClear.IsEmpty();
			// Both unlock checks feed _isUnlockable, which needs both to pass. They run whether or
			// not the row lists the matching condition, and what they return then is up to
			// EpisodeManager.
			var isUnlockableByCampaign = EpisodeManager.IsUnlockableEpisodeByCampaign(_episodeIndex);

			// Each condition present adds one row to the condition list, which was emptied above,
			// so repeated redraws do not pile up rows.
			if (hasCampaignClear)
			{
				var campaign		= jRequireCampaignClear["Difficulty"].Value;
				var act				= jRequireCampaignClear["Act"].AsInt;
				var step			= jRequireCampaignClear["Step"].AsInt;

				////////////////////////////////////////////////////////////////////////////////////////////////////////////////
				var episodeUnlockConditionListItem = EpisodeUnlockConditionListCustomLayout.Get<EpisodeUnlockConditionListItem>();

				episodeUnlockConditionListItem.ClearImage.SetActive(isUnlockableByCampaign);
				episodeUnlockConditionListItem.ConditionText.SetText
				(
					"{Episode_UnlockConditionByCampaign}",
					Util.FormatTranslationString($"Campaign_{campaign}"),
					act,
					step
				);
				// A met condition shows the clear mark and green text, and an unmet one shows gray
				// text.
				episodeUnlockConditionListItem.ConditionText.color = isUnlockableByCampaign ? Color.green : Color.gray;
			}

			// 에피소드를 깨면 unlock 가능.
			var jRequireEpisodeClear = _jEpisodeInfo["RequireEpisodeClear"];
			var hasEpisodeClearCondition = !jRequireEpisodeClear.IsEmpty();
			var isUnlockableByEpisode = EpisodeManager.IsUnlockableEpisodeByEpisode(_episodeIndex);

			if (hasEpisodeClearCondition)
			{
				// The required episode's name comes from its own EpisodeInfo row.
				var requiredEpisodeIndex = jRequireEpisodeClear["Index"].Value;
				var difficulty = jRequireEpisodeClear["Difficulty"].Value;
				var step = jRequireEpisodeClear["Step"].AsInt;

				////////////////////////////////////////////////////////////////////////////////////////////////////////////////
				var jEpisodeInfo = TableUtils.Tables.EpisodeInfo.Get(requiredEpisodeIndex);
				var episodeUnlockConditionListItem = EpisodeUnlockConditionListCustomLayout.Get<EpisodeUnlockConditionListItem>();

				episodeUnlockConditionListItem.ClearImage.SetActive(isUnlockableByEpisode);
				episodeUnlockConditionListItem.ConditionText.SetText
				(
					"{Episode_UnlockConditionByEpisode}",
					jEpisodeInfo["Name"].Value,
					Util.FormatTranslationString($"Episode_Difficulty{difficulty}"),
					step
				);
				episodeUnlockConditionListItem.ConditionText.color = isUnlockableByEpisode ? Color.green : Color.gray;
			}

			////////////////////////////////////////////////////////////////////////////////////////////////////////////////
			_isUnlockable = isUnlockableByCampaign && (isUnlockableByEpisode == true);
		}

		// The button is enabled to enter an unlocked episode, or to open a locked one whose two
		// unlock checks both passed. While the episode is unlocked, _isUnlockable keeps its old
		// value, but _isUnlocked alone enables the button then.
		costButton.interactable	= _isUnlocked || _isUnlockable;
	}
	/// <summary>
	/// Shows the episode panel, and in the callback given to ShowPanel, initializes it with the
	/// index and hides the episode selection panel.
	/// </summary>
	public static void GoEpisodePanel(string episodeIndex)
	{
		MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.Episode, () =>
		{
			MonoBehaviourSingleton<EpisodePanel>.Instance.Init(episodeIndex);
			MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(MonoBehaviourSingleton<EpisodeSelectPanel>.Instance.gameObject);
		});
	}
}
