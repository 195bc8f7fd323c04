/*
 * Drives the lobby skirmish screen: the player's rank and record, defence heroes and their combat
 * power, daily attempts left, weekly reward state, the latest battle and three recommended
 * opponents. Awake wires the button subscriptions once and loads the SkirmishRankInfo rows sorted
 * by EndRank, which GetRewards and GetRenewalRecordSkirmishToken scan. OnEnable hides the
 * data-driven widgets. OnEnableAfter_ByPanelLayerManager then asks for fresh account info and
 * subscribes to SkirmishInfo and SkirmishResults, redrawing only while the lobby scene is active.
 * Attack clicks check the daily limit and pass the chosen opponent to the game-ready panel, while
 * two coroutines keep the daily and weekly countdowns current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using Tapjoy;
using SimpleJSON;

//-------- SkirmishPanel.cs

public class SkirmishPanel : MonoBehaviourSingleton<SkirmishPanel>
{
	public UnityEngine.UI.CustomText MyRankText;
	public UnityEngine.UI.CustomText MyRankRateText;
	public UnityEngine.UI.CustomText MyRecordRank;
	public UnityEngine.UI.CustomText MyRankVariationText;
	public UnityEngine.UI.IgnoreRaycastRawImage MyRankUpImage;
	public UnityEngine.UI.IgnoreRaycastRawImage MyRankDownImage;
	public CombatPowerContainer MyCombatPowerContainer;
	public DailyTryRewardGauge DailyTryRewardGauge_;
	public GameObject MyRankPanel;
	public HeroIcon[] DefenceHeroIcon;
	public GameObject InfoContainer;
	public UnityEngine.UI.CustomText LeftCount;
	public UnityEngine.UI.CustomText LeftResetTime;
	public UnityEngine.UI.Button AddCountButton;

	/// <summary>
	/// Sizes OpponentInfo_. RefreshRecommendedOpponents fills slots by the server list's index, so
	/// that list must hold at most this many entries.
	/// </summary>
	const int MaxOpponentsCount = 3;
	/// <summary>
	/// Holds the last "RecommendSkirmishes" array. OnClickSkirmishAttack indexes it with the same
	/// slot number as OpponentInfo_.
	/// </summary>
	JSONNode _jOpponents;
	JSONNode _jSkirmishInfoData;
	/// <summary>
	/// Set once ClearUI has run, so later ClearUI calls return at once.
	/// </summary>
	bool _ClearedUI = false;

	public SkirmishOpponentInfo[] OpponentInfo_ = new SkirmishOpponentInfo[MaxOpponentsCount];
	/// <summary>
	/// When true, OnEnableAfter_ByPanelLayerManager skips clearing, the info refresh and the result
	/// popup, but still subscribes and starts the countdown.
	/// </summary>
	public bool IsReActive;

	/// <summary>
	/// Rank tier rows from SkirmishRankInfo, sorted ascending by EndRank in Awake; the tier lookups
	/// depend on that order.
	/// </summary>
	List<JSONNode> _SkirmishRankInfos = new List<JSONNode>();

	/// <summary>
	/// Inspector references for the ranking box: the weekly countdown and the buttons for the
	/// ranking list and the reward list.
	/// </summary>
	[Serializable]
	public struct RankInfo_
	{
		public GameObject Container;
		public UnityEngine.UI.CustomText RemainTimeText;
		public ExtendButton ShowRaningButton;
		public ExtendButton ShowWeeklyRankingRewardButton;
	}
	public RankInfo_ RankInfo;

	/// <summary>
	/// Inspector references for the weekly reward box, which UpdateUI switches between a
	/// server-busy notice and a claim prompt.
	/// </summary>
	[Serializable]
	public struct SkirmishWeeklyReward_
	{
		public GameObject Container;
		public UnityEngine.UI.CustomText TitleText;
		public UnityEngine.UI.CustomText SubTitleText;
		public UnityEngine.UI.CustomText DescText;
		public ExtendButton ShowWeeklyRankingRewardButton;
		public ExtendButton ReceiveWeeklyRankingRewardButton;
	}
	public SkirmishWeeklyReward_ SkirmishWeeklyReward;

	public GameObject NoLatestBattleRecord; // 전투기록이 없습니다
	public SkirmishHistoryListItem LatestSkirmishHistoryListItem; // 최신 전투
	public ExtendButton RevengeButton;
	public GameObject NewSkirmishHistoryAlarmImage;

	protected override void Awake()
	{
		base.Awake();

		// After a daily participation reward is claimed, the callback asks the account info for
		// fresh skirmish data.
		DailyTryRewardGauge_.Init("{Skirmish} {DailyTryReward}", "SkirmishDailyParticipationRewardInfo", "{SkirmishDailyTryRewardList}", "/skirmish/daily/participation-rewards/receive", MyEnum.TapjoyWhence.SkirmishDailyRewards, ()=>
		{
			MonoBehaviourSingleton<MyAccountInfo>.Instance.UpdateSkirmishInfo();
		}, null);

		// Kept hidden until UpdateUI has read LifecycleState and WeeklyReward.
		SkirmishWeeklyReward.Container.SetActive(false);
		SkirmishWeeklyReward.SubTitleText.SetText("{WeeklyRewardOf}", Util.FormatStringInfo("Skirmish"));

		// Copies every tier row out of the table and sorts them by EndRank, so a later scan meets
		// the tiers from best rank to worst. Example: EndRank 10, 50 and 100 become indexes 0, 1
		// and 2.
		_SkirmishRankInfos.Clear();
		var iter = JSONManager.GetSJObject("SkirmishRankInfo", "MyJSONs").Keys;
		foreach (var current in iter)
		{
			this._SkirmishRankInfos.Add(JSONManager.GetSJObject("SkirmishRankInfo", "MyJSONs")[current]);
		}
		_SkirmishRankInfos = _SkirmishRankInfos.OrderBy(j => { return j["EndRank"].AsInt; }).ToList();

		// Subscriptions made here end with TakeUntilDestroy, so each button gets one handler for
		// the panel's whole life, however often the panel is enabled.
		RankInfo.ShowRaningButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			var c = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
			c._showLightEffect = false;
			c._closeType = MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON;
			MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("SkirmishRankingListPopup",
																	  "{SkirmishRanking}", null, c);
		});

		RankInfo.ShowWeeklyRankingRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			ShowSkirmishRankingRewardListPopup();
		});

		SkirmishWeeklyReward.ReceiveWeeklyRankingRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			// POSTs the weekly reward claim. On success it shows the server response in a reward
			// popup, then asks for fresh skirmish info. Errors go to the shared request error
			// handler.
			MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/skirmish/weekly/rewards/receive",
										   HTTPMethods.Post, MyEnum.TapjoyWhence.SkirmishWeeklyRewards,
										   null,
										   true, false, true)
				.TakeUntilDestroy(this)
				.Subscribe(data =>
							{
								DialogManager.CreateCommonRewardPopup("{WeeklyRankingReward}", string.Empty, data);
								MonoBehaviourSingleton<MyAccountInfo>.Instance.UpdateSkirmishInfo();
							}, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
		});

		SkirmishWeeklyReward.ShowWeeklyRankingRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			ShowSkirmishRankingRewardListPopup();
		});

		// Slot -1 tells OnClickSkirmishAttack to target the opponent of the latest battle and not
		// a recommended slot.
		RevengeButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => OnClickSkirmishAttack(-1));
	}

	void ShowSkirmishRankingRewardListPopup()
	{
		DialogManager.CreateRankingRewardListPopup("SkirmishFixedRankRewardsInfo",
												   "SkirmishRatedRankRewardsInfo",
												   "{WeeklyRankingReward}");
	}

	/// <summary>
	/// Hides widgets that show server data, so nothing stale shows before the first SkirmishInfo
	/// update redraws them.
	/// </summary>
	private void ClearUI()
	{
		if(this._ClearedUI)
		{
			return;
		}

		this.AddCountButton.gameObject.SetActive(false);
		this.MyRankPanel.SetActive(false);
		this.MyCombatPowerContainer.gameObject.SetActive(false);
		this.InfoContainer.SetActive(false);
		for(int i = 0; i < this.OpponentInfo_.Length; i++)
		{
			this.OpponentInfo_[i].gameObject.SetActive(false);
		}
		this.MyRecordRank.text = string.Empty;
		this.NoLatestBattleRecord.gameObject.SetActive(false);
		this.LatestSkirmishHistoryListItem.gameObject.SetActive(false);
		this._ClearedUI = true;
	}

	/// <summary>
	/// Runs after the panel layer manager has enabled the panel, and so after OnEnable.
	/// </summary>
	public void OnEnableAfter_ByPanelLayerManager()
	{
		if (IsReActive == true)
		{
		}
		else
		{
			LoadScene.LastGameData lastGameData = new LoadScene.LastGameData();
			LoadScene.GetAndClearLastGameData(MyEnum.GAME_MODE.Skirmish, ref lastGameData);
			this.ClearUI();

			// Asks for fresh skirmish info. The subscription below, not this call, redraws the
			// panel.
			MonoBehaviourSingleton<MyAccountInfo>.Instance.UpdateSkirmishInfo();

			// Shows the win or loss popup for a battle the player just returned from.
			this.CheckResultPopup();
		}

		// Skip(1) drops the first value pushed on subscribing, so only later updates redraw.
		// TakeUntilDisable ends the subscription on disable, so each enable leaves just one live
		// subscription.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.SkirmishInfo.TakeUntilDisable(this).Skip(1).Subscribe(data =>
		{
			if (LoadScene.CurrentActiveSceneType.Value != MyEnum.ActiveSceneType.LobbyScene)
			{
				return;
			}
			this.UpdateUI(data);
			// Every info update also refetches the recommended opponents (force = true).
			this.RefreshRecommendedOpponents(true);
			this.UpdateSkirmishResult();
		});

		MonoBehaviourSingleton<MyAccountInfo>.Instance.SkirmishResults.TakeUntilDisable(this).Skip(1).Subscribe(data =>
		{
			if(LoadScene.CurrentActiveSceneType.Value != MyEnum.ActiveSceneType.LobbyScene)
			{
				return;
			}
			this.UpdateSkirmishResult();
		});

		// Started by name so OnDisable can stop it by the same string.
		StartCoroutine("StartNextSkirmishTime");
	}

	public void OnEnable()
	{
		ClearUI();
	}

	/// <summary>
	/// Returns the reward node of the tier holding toRank: index counts the sorted tiers whose
	/// EndRank is below toRank. With EndRank 10, 50, 100, toRank 30 passes only tier 0, so index 1
	/// (EndRank 50). toRank 500 passes all three and gives index 3, clamped to the last tier. With
	/// no tiers it returns null.
	/// </summary>
	public JSONNode GetRewards(int toRank)
	{
		if(this._SkirmishRankInfos.Count <= 0)
		{
			return null;
		}

		int index = 0;

		for(int i = 0; i < this._SkirmishRankInfos.Count; i++)
		{
			JSONNode current = this._SkirmishRankInfos[i];
			if (toRank > current["EndRank"].AsInt)
			{
				index = i + 1;
			}
		}

		if (index >= this._SkirmishRankInfos.Count)
		{
			index = this._SkirmishRankInfos.Count - 1;
		}

		return this._SkirmishRankInfos[index]["Rewards"];
	}

	/// <summary>
	/// Sums the token reward for climbing from fromRank to a better toRank, returning 0 unless
	/// toRank is lower. startIndex is the tier holding toRank, endIndex the first tier whose
	/// EndRank reaches fromRank. Each tier pays its per-rank rate times the ranks gained inside it.
	/// With tiers EndRank 10 (rate 5) and 50 (rate 2), fromRank 40 and toRank 5 give 5*(10-5) +
	/// 2*(40-10) = 85. If fromRank lies beyond every tier, endIndex stays 0 and is raised to
	/// startIndex.
	/// </summary>
	public int GetRenewalRecordSkirmishToken(int fromRank, int toRank)
	{
		if(toRank >= fromRank)
		{
			return 0;
		}

		int startIndex = 0;
		int endIndex = 0;

		for(int i = 0; i < this._SkirmishRankInfos.Count; i++)
		{
			JSONNode current = this._SkirmishRankInfos[i];
			if (toRank > current["EndRank"].AsInt)
			{
				startIndex = i + 1;
			}
			if (fromRank <= current["EndRank"].AsInt)
			{
				endIndex = i;
				break;
			}
		}

		if(startIndex >= this._SkirmishRankInfos.Count)
		{
			startIndex = this._SkirmishRankInfos.Count - 1;
		}

		if(endIndex < startIndex)
		{
			endIndex = startIndex;
		}

		int result = 0;
		int previousRank = toRank;

		for(int i = startIndex; i <= endIndex; i++)
		{
			JSONNode rankInfo = this._SkirmishRankInfos[i];
			if(i == endIndex)
			{
				result += rankInfo["RenewalRecordSkirmishTokenPerSingleRank"].AsInt * (fromRank - previousRank);
			}
			else
			{
				result += rankInfo["RenewalRecordSkirmishTokenPerSingleRank"].AsInt * (rankInfo["EndRank"].AsInt - previousRank);
			}

			previousRank = rankInfo["EndRank"].AsInt;
		}

		return result;
	}

	/// <summary>
	/// Stops only the daily countdown started in OnEnableAfter_ByPanelLayerManager.
	/// </summary>
	public void OnDisable()
	{
		StopCoroutine("StartNextSkirmishTime");
	}

	public void UpdateUI(JSONNode data)
	{
		// A null payload becomes an empty object, so every ContainsKey check below fails and the
		// related widgets are hidden or blanked.
		if (data == null)
		{
			data = new JSONClass();
		}

		// Stopped before a possible restart further down, so at most one weekly countdown runs.
		StopCoroutine("Coroutine_UpdateWeeklyRankingResetTime");

		// Unless LifecycleState is "Ready", a server-busy notice with the reward list button is
		// shown. The method then returns, leaving rank, heroes and counts as they were.
		bool active = (data.ContainsKey("LifecycleState") && data["LifecycleState"].Value == "Ready");
		this.SkirmishWeeklyReward.Container.gameObject.SetActive(!active);
		if(!active)
		{
			this.SkirmishWeeklyReward.SubTitleText.SetText("{ServerBusyTitleForWeeklyReward}");
			this.SkirmishWeeklyReward.DescText.SetText("{ServerBusyDescForWeeklyReward}", Util.FormatStringInfo("Skirmish"));
			this.SkirmishWeeklyReward.ShowWeeklyRankingRewardButton.gameObject.SetActive(true);
			this.SkirmishWeeklyReward.ReceiveWeeklyRankingRewardButton.gameObject.SetActive(false);
			this.SkirmishWeeklyReward.Container.SetActive(true);
			return;
		}
		else
		{
			// While WeeklyReward is "Enabled", only the claim prompt is updated. The early return
			// skips the rest of the redraw until the reward is claimed.
			string weeklyRewardState = data["WeeklyReward"].Value;
			if(weeklyRewardState == "Enabled")
			{
				this.SkirmishWeeklyReward.SubTitleText.SetText("{ReceiveWeeklyRewardTitle}");
				this.SkirmishWeeklyReward.DescText.SetText("{ReceiveWeeklyRewardDesc}", Util.FormatStringInfo("Skirmish"));
				this.SkirmishWeeklyReward.ShowWeeklyRankingRewardButton.gameObject.SetActive(false);
				this.SkirmishWeeklyReward.ReceiveWeeklyRankingRewardButton.gameObject.SetActive(true);
				this.SkirmishWeeklyReward.Container.SetActive(true);
				return;
			}
			else
			{
				this.SkirmishWeeklyReward.Container.SetActive(false);
			}
		}

		if (data.ContainsKey("Rank"))
		{
			int rank = data["Rank"].AsInt;
			int recordRank = data["RecordRank"].AsInt;
			this.MyRankText.SetText("{NumberOfRank}", data["Rank"].AsInt);
			if (rank <= recordRank)
			{
				this.MyRankText.color = new Color(1f, 1f, 1f, 1f);
			}
			else
			{
				this.MyRankText.color = new Color(1f, 1f, 1f, 1f);
			}
			this.MyRankRateText.SetText("{HighRankingPercentile}", data["Percentile"].Value);
			this.DailyTryRewardGauge_.UpdateUI(data);
			this.MyRankPanel.SetActive(true);
			// The weekly countdown runs only while a rank is known.
			StartCoroutine("Coroutine_UpdateWeeklyRankingResetTime");
		}
		else
		{
			this.MyRankPanel.SetActive(false);
		}

		if (data.ContainsKey("RecordRank"))
		{
			this.MyRecordRank.SetText("{NumberOfRank}", data["RecordRank"].AsInt);
		}
		else
		{
			this.MyRecordRank.text = string.Empty;
		}

		int i;
		int combatPower = 0;
		// Hides five icons up front, so DefenceHeroIcon needs at least five entries and no more
		// heroes than icons may arrive.
		for (i = 0; i < 5; i++)
		{
			this.DefenceHeroIcon[i].gameObject.SetActive(false);
		}

		if(data.ContainsKey("DefenceHeroes"))
		{
			JSONArray defenceHeroIndexes = new JSONArray();
			for (i = 0; i < data["DefenceHeroes"].Count; i++)
			{
				defenceHeroIndexes.Add(data["DefenceHeroes"][i]["Index"]);
			}

			for (i = 0; i < data["DefenceHeroes"].Count; i++)
			{
				// SkillLevels entries go through int.Parse, which throws on anything that is not
				// an integer.
				this.DefenceHeroIcon[i].Init(data["DefenceHeroes"][i]["Index"], data["DefenceHeroes"][i]["CostumeIndex"], data["DefenceHeroes"][i]["EvolveGrade"].AsInt, data["DefenceHeroes"][i]["TranscendenceGrade"].AsInt, data["DefenceHeroes"][i]["PromotionGrade"].AsInt, data["DefenceHeroes"][i]["Level"].AsInt, data["DefenceHeroes"][i]["Equipments"].AsArray.GetAsList().ToArray(), data["DefenceHeroes"][i]["SkillLevels"].AsArray.GetAsList().Select(jData => { return int.Parse(jData); }).ToArray(), data["DefenceHeroes"][i]["Runes"].AsArray, (HeroReferer)null, MyEnum.HEROICON_TYPE.ONLY_ILE);
				this.DefenceHeroIcon[i].gameObject.SetActive(true);
				HeroData heroData = new HeroData(data["DefenceHeroes"][i]);
				// Adds up each defence hero's combat power. The container is shown only when
				// DefenceHeroes is present.
				combatPower += heroData.GetCombatPower();
			}

			this.MyCombatPowerContainer.Init(MyEnum.GAME_MODE.Skirmish, combatPower);
			this.MyCombatPowerContainer.gameObject.SetActive(true);
		}

		// A missing DailyTryCount counts as zero tries used.
		int dailyTryCount = (data.ContainsKey("DailyTryCount")) ? data["DailyTryCount"].AsInt : 0;
		int limitCount = JSONManager.GetSJObject("UserConfigInfo", "MyJSONs")["SkirmishLimitCount"]["Value"].AsInt;

		// The add-count button appears only when tries used equal the limit exactly. With a limit
		// of 5 and 3 tries used, the text shows 2 of 5 left.
		if (limitCount == dailyTryCount)
		{
			LeftCount.SetText("{Skirmish_LeftCountNotEnough}", 0, limitCount);
			AddCountButton.gameObject.SetActive(true);
		}
		else
		{
			LeftCount.SetText("{Skirmish_LeftCountEnough}", limitCount - dailyTryCount, limitCount);
			AddCountButton.gameObject.SetActive(false);
		}

		this.InfoContainer.SetActive(true);
	}

	/// <summary>
	/// Shows the latest battle or the no-record notice. A negative RankVariation means the rank
	/// number fell, i.e. the player climbed: -3 shows the up image and the text "3". A zero leaves
	/// both arrows and the text hidden.
	/// </summary>
	void UpdateSkirmishResult()
	{
		JSONNode latestSkirmishResult = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetLatestSkirmishResult();
		bool bExistLatestResult = latestSkirmishResult != null;

		NoLatestBattleRecord.gameObject.SetActive(!bExistLatestResult);
		LatestSkirmishHistoryListItem.gameObject.SetActive(bExistLatestResult);

		MyRankUpImage.gameObject.SetActive(false);
		MyRankDownImage.gameObject.SetActive(false);
		MyRankVariationText.gameObject.SetActive(false);

		if(bExistLatestResult)
		{
			LatestSkirmishHistoryListItem.Init(latestSkirmishResult);
			LatestSkirmishHistoryListItem.gameObject.SetActive(latestSkirmishResult != null);

			int rankVariation = latestSkirmishResult["RankVariation"].AsInt;
			if (rankVariation < 0)
			{
				this.MyRankUpImage.gameObject.SetActive(true);
				this.MyRankDownImage.gameObject.SetActive(false);
				this.MyRankVariationText.gameObject.SetActive(true);
			}
			else if (rankVariation > 0)
			{
				this.MyRankUpImage.gameObject.SetActive(false);
				this.MyRankDownImage.gameObject.SetActive(true);
				this.MyRankVariationText.gameObject.SetActive(true);
			}
			this.MyRankVariationText.SetText(Math.Abs(rankVariation).ToString());

			// Revenge is offered only when the latest battle was lost.
			RevengeButton.gameObject.SetActive(!latestSkirmishResult["Win"].AsBool);
		}

		NewSkirmishHistoryAlarmImage.gameObject.SetActive(MonoBehaviourSingleton<MyAccountInfo>.Instance.NewInvadedSkirmishResult);
	}

	public void OnClickSkirmishAttack(int slot)
	{
		// The attempt limit check reads the current account info, not the values UpdateUI last
		// drew.
		int dailyTryCount = MonoBehaviourSingleton<MyAccountInfo>.Instance.SkirmishInfo.Value.ContainsKey("DailyTryCount") ? MonoBehaviourSingleton<MyAccountInfo>.Instance.SkirmishInfo.Value["DailyTryCount"].AsInt : 0;
		int limitCount = TableUtils.Tables.UserConfigInfo.GetInt("SkirmishLimitCount");
		
		if (limitCount <= dailyTryCount)
		{
			System.Action action = delegate
			{
				OnClickAddCount();
			};
			// At or above the limit, the player is offered the add-count flow and not the battle.
			MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("NotEnoughSkirmishAttackCount", action, null);
			return;
		}
		
		bool isRevenge = slot < 0;
		// Revenge uses the latest battle record, passing rank 0 in place of a recommended
		// opponent's rank.
		JSONNode opponent = isRevenge ? MonoBehaviourSingleton<MyAccountInfo>.Instance.GetLatestSkirmishResult() : this._jOpponents[slot];
		int opponentRank = isRevenge ? 0 : opponent["Rank"].AsInt;
		string nickname = string.Empty;
		int level = 1;
		string icon = string.Empty;
		if (isRevenge)
		{
			// A battle record holds both sides. The opponent is whichever side's nickname differs
			// from the player's own.
			if (opponent["UserA"]["Nickname"].Value == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value)
			{
				nickname = opponent["UserB"]["Nickname"].Value;
				level = opponent["UserB"]["Level"].AsInt;
				icon = opponent["UserB"]["Icon"].Value;
			}
			else
			{
				nickname = opponent["UserA"]["Nickname"].Value;
				level = opponent["UserA"]["Level"].AsInt;
				icon = opponent["UserA"]["Icon"].Value;
			}
		}
		else
		{
			nickname = opponent["Nickname"].Value;
			level = opponent["Level"].AsInt;
			icon = opponent["Icon"].Value;
		}
		
		// For revenge, combat power is parsed from the history item's displayed text, which must
		// then hold a plain integer.
		int opponentCombatPower = isRevenge ? int.Parse(this.LatestSkirmishHistoryListItem.CombatPowerText.text) : this.OpponentInfo_[slot].CombatPowerContainer_.CombatPowerValue;
		// The object array is positional: rank, combat power, nickname, level and icon, in that
		// order.
		MonoBehaviourSingleton<GameReadyPanel>.Instance.Init(MyEnum.GAME_MODE.Skirmish, default(LoadScene.LastSceneData), new object[]
		{
			opponentRank,
			opponentCombatPower,
			nickname,
			level,
			icon
		});
		MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.GameReady, null);
	}

	public void OnClickDisplayHistory()
	{
		var c = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
		c._closeType = MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON;

		MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("SkirmishHistoryListPopup",
																  "{Skirmish_History}", null, c);
	}

	/// <summary>
	/// The next reset number (resets so far + 1) is the key into DailyResetInfo; e.g. no resets yet
	/// gives key "1". An unclaimed daily try reward blocks the reset. A missing key means the reset
	/// cap is reached. Otherwise, confirming the priced popup calls the reset request and then
	/// refreshes skirmish info.
	/// </summary>
	public void OnClickAddCount()
	{
		int dailyResetCount = MonoBehaviourSingleton<MyAccountInfo>.Instance.SkirmishInfo.Value["DailyResetCount"].AsInt;
		string memberName = (dailyResetCount + 1).ToString();

		if (DailyTryRewardGauge_.IsRewardEnable)
		{
			MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("ReceiveDailyTryRewardFirst");
		}
		else if (!JSONManager.GetSJObject("DailyResetInfo", "MyJSONs").ContainsKey(memberName))
		{
			MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("TooManyResetSkirmishAttackCount", null, null, new object[] { dailyResetCount });
		}
		else
		{
			System.Action onClickOK = delegate
			{
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.SkirmishReset_AsObservable()
					.TakeUntilDisable(this)
					.Subscribe(data => MonoBehaviourSingleton<MyAccountInfo>.Instance.UpdateSkirmishInfo(),
							   MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
			};

			int costResetCount = dailyResetCount + 1;
			int neededCost = TableUtils.Tables.DailyResetInfo.GetCost(costResetCount, "MagicGemCostWhenSkirmishReset");
			
			string description = Util.FormatStringInfo("Skirmish_AddCountConfirm"
													   , neededCost);
			
			DialogManager.CreateCostConfirmPopup("{Skirmish_AddAttackChanceTitle}", description, neededCost, MyEnum.CostType.MagicGem, onClickOK, null);
		}
	}

	/// <summary>
	/// Walks the table keys in their stored order, parsed as integers, and returns the row before
	/// the first key at or above rank. With keys 10, 50 and 100, rank 30 returns row "10". It
	/// returns null when rank falls in the first key or beyond the last.
	/// </summary>
	JSONNode GetNextRankInfo(int rank)
	{
		string previousKey = string.Empty;

		foreach (string current in JSONManager.GetSJObject("SkirmishRankInfo", "MyJSONs").Keys)
		{
			if (rank <= int.Parse(current))
			{
				if (string.IsNullOrEmpty(previousKey))
				{
					return null;
				}
				return JSONManager.GetSJObject("SkirmishRankInfo", "MyJSONs")[previousKey];
			}
			else
			{
				previousKey = current;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the row of the first key, in stored order, that is at or above rank. Unlike Awake,
	/// it does not sort, so it relies on the keys being stored in ascending order.
	/// </summary>
	JSONNode GetRankInfo(int rank)
	{
		var iter = JSONManager.GetSJObject("SkirmishRankInfo", "MyJSONs").Keys;
		foreach (var current in iter)
		{
			if (rank <= int.Parse(current))
			{
				return JSONManager.GetSJObject("SkirmishRankInfo", "MyJSONs")[current];
			}
		}
		return null;
	}

	/// <summary>
	/// Rewrites the daily reset countdown once a second until OnDisable stops it.
	/// </summary>
	IEnumerator StartNextSkirmishTime()
	{
		while (true)
		{
			string remainingTime = MonoBehaviourSingleton<TimeManager>.Instance.GetDailyRefreshTimeInFormat(ConstVar.DAILY_RESET_TIME);
			LeftResetTime.SetText("{Skirmish_LeftResetTime}", remainingTime);
			yield return new WaitForSeconds(1);
		}
	}

	private IEnumerator Coroutine_UpdateWeeklyRankingResetTime()
	{
		while (true)
		{
			TimeSpan weeklyRefreshTime = TimeManager.GetWeeklyRefreshTime();
			string remainingTime = TimeManager.GetLeftTimeInShortFormat2(weeklyRefreshTime);
			RankInfo.RemainTimeText.SetText("{MagicTower_LeftResetTime}", remainingTime);

			// TotalMinutes is fractional, so any positive remaining time waits 60 seconds. The
			// one-second wait applies only once the time reaches zero or goes negative.
			float coroutineUpdateTime = weeklyRefreshTime.TotalMinutes > 0 ? 60 : 1;
			yield return new WaitForSeconds(coroutineUpdateTime);
		}
	}

	public void RefreshRecommendedOpponents(bool force = true)
	{
		// force = false fetches only when the first slot is still hidden, i.e. no opponents have
		// been shown yet.
		if (force == true || this.OpponentInfo_[0].gameObject.activeSelf == false)
		{
			MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/skirmish/recommends",
										   HTTPMethods.Get, MyEnum.TapjoyWhence.NoTrack,
										   null,
										   true, false, true)
				.Subscribe(data =>
							{
								int myRank = MonoBehaviourSingleton<MyAccountInfo>.Instance.SkirmishInfo.Value["Rank"].AsInt;
								this._jOpponents = data["RecommendSkirmishes"];
								for (int i = 0; i < this._jOpponents.Count; i++)
								{
									// Each slot gets its opponent entry, the player's rank and the
									// combat power currently held by MyCombatPowerContainer.
									this.OpponentInfo_[i].Init(this._jOpponents[i], myRank, this.MyCombatPowerContainer.CombatPowerValue);
									OpponentInfo_[i].gameObject.SetActive(true);
								}
							},
							e =>
							{
								MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError(e);
							});
		}
	}
	
	/// <summary>
	/// Acts only on a result that has both Win and ToRank. A win that improved the rank number
	/// opens the win popup, a win without improvement shows nothing, and a loss shows a message.
	/// </summary>
	public void CheckResultPopup()
	{
		JSONNode lastSkirmishGameResult = MonoBehaviourSingleton<MyAccountInfo>.Instance.LastSkirmishGameResult;
		if (null == lastSkirmishGameResult)
		{
			return;
		}
		if (!lastSkirmishGameResult.ContainsKey("Win") || !lastSkirmishGameResult.ContainsKey("ToRank"))
		{
			return;
		}
		if (lastSkirmishGameResult["Win"].AsBool)
		{
			int fromRank = lastSkirmishGameResult["FromRank"].AsInt;
			int toRank = lastSkirmishGameResult["ToRank"].AsInt;
			bool rankUp = fromRank > toRank;
			if (rankUp)
			{
				var c = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
				c._topLineText = "{Skirmish_WinPopUpTitle_OutOfPanel}";
				c._showTitle = false;
				c._showLightEffect = true;
				c._closeType = MyEnum.POPUPWINDOW_CLOSETYPE.WHOLE_SCREEN;

				MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("SkirmishWinPopup",
																		   string.Empty, new object[] { lastSkirmishGameResult }, c);
			}
		}
		else
		{
			MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("SkirmishAttackLose");
		}
		// Replacing the result with an empty object makes the key check fail next time, so the
		// same outcome is not shown twice. The early returns above leave the result untouched.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.LastSkirmishGameResult = new JSONClass();
	}
}
