/*
 * Fills the summary popup shown after a batch of repeated background battles. ApplyData unpacks
 * the positional `_data` array into fields. OnEnable wires the reward button to close the popup
 * and then calls UpdateUI, which draws nothing until data has been applied. UpdateUI reads the
 * game result JSON, the pre-battle hero snapshot and the lookup tables to fill several areas: user
 * level and exp gauge, episode points, currency rewards, time-event rate icons, guild and raid
 * tokens, per-hero exp gains, the play count and time line, and overflowed hero exp returned as
 * exp books.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class BackgroundPlayCompletePopup : PopupBase
{
	public GameObject PrefabContainer;

	public GameObject LevelContainer;
	public CustomText LevelText;
	public GameObject ExpContainer;
	public Image ExpGage;
	public CustomText ExpPercentText;
	public CustomText ExpText;
	public GameObject EpisodePointContainer;
	public CustomText EpisodePointText;
	public Image EpisodePointImage;
	public CurrencyRewardInBattleResult CurrencyRewardInBattleResultPrefab;
	public GameObject TimeEventRateUpIconContainer;
	public GameObject TimeEventForPveGameBonusReward;
	public Image GuildTokenImage;
	public Image GuildPointImage;
	public Image RaidTokenImage;
	public CustomText GuildTokenText;
	public CustomText GuildPointText;
	public CustomText RaidTokenText;
	public RectTransform HeroesContainer;
	public HeroIconInBackgroundPlayResult PrefabHeroIcon;
	public CustomText PlayCountAndTime;
	public CustomText WithDrawalExp;
	public GameObject ArrowImage;
	public PrefabAttacher PropertyIconAttacher;
	public ExtendButton ShowRewardButton;

	private SimpleJSON.JSONNode _jGameResult;
	private bool _isShowMaterialObtainAlarm;
	private SimpleJSON.JSONNode _jPrevHeroes;
	private int _SecondPerPlay;
	private bool _isWithClearTicket;
	private string _EpisodeIndex = string.Empty;
	private string _EpisodeDifficulty = string.Empty;
	private MyEnum.GAME_MODE _gameMode;

	protected override void ApplyData()
	{
		base.ApplyData();

		// Layout of `_data`: 0 is the game result, 1 is the material alarm flag, 2 is the
		// pre-battle heroes keyed by hero id, 3 is the seconds per play, and 4 is the clear-ticket
		// flag. Episode index and difficulty are read only with at least 7 entries, and the game
		// mode only with at least 8. Otherwise they keep their defaults: empty strings and the
		// default enum value.
		_jGameResult = (SimpleJSON.JSONNode)_data[0];
		_isShowMaterialObtainAlarm = (bool)_data[1];
		_jPrevHeroes = (SimpleJSON.JSONNode)_data[2];
		_SecondPerPlay = (int)_data[3];
		_isWithClearTicket = (bool)_data[4];
		if (7 <= _data.Length)
		{
			_EpisodeIndex = (string)_data[5];
			_EpisodeDifficulty = (string)_data[6];
		}
		if (8 <= _data.Length)
		{
			_gameMode = (MyEnum.GAME_MODE)_data[7];
		}
	}

	private void Awake()
	{
		base.Awake();
		// The currency template stays hidden because `_displayCurrencyReward` clones it into its
		// own parent and shows only the clones.
		PrefabContainer.SetActive(false);
		CurrencyRewardInBattleResultPrefab.SetActive(false);
	}

	private void OnEnable()
	{
		// TakeUntilDisable ends this subscription when the popup is disabled, so each OnEnable
		// adds one fresh handler instead of stacking them.
		ShowRewardButton.OnClickAsObservable()
			.TakeUntilDisable(this)
			.Subscribe(_ => base.ClosePopup());

		UpdateUI();
	}

	private void UpdateUI()
	{
		// Returns without drawing if the popup is enabled before ApplyData has completed.
		if (false == _isApplyDataComplete) return;

		int expReward = Util.GetCurrencyTypeReward(_jGameResult[Constants.Key.Rewards], Constants.Key.Exp);    // 매 타임 소모되는 exp는 리워드에 있기 때문에 이것을 합산한 exp만큼만 보여줘야 레벨업 임계렙보다 크지 않게 표기
		// Looks up the level table row using the level after the battles, taken from ChangedData.
		SimpleJSON.JSONNode jUserLevel = JSONManager.GetSJObject(Constants.Table.UserLevelInfo, true)[_jGameResult[Constants.Key.ChangedData][Constants.Key.Level].Value];
		float expRequired = jUserLevel[Constants.Key.ExpRequired].AsFloat;

		LevelText.text = _jGameResult[Constants.Key.ChangedData][Constants.Key.Level].Value;
		// Shows the exp gained as a share of the level requirement. For example, 150 exp reward
		// against 1000 required gives "+15.00%".
		ExpText.text = string.Format("+{0:F2}%", ((float)expReward * 100 / (float)expRequired));

		if (expRequired > 0)
		{
			// The gauge uses the current exp over the current level's requirement. For example,
			// 250 of 1000 gives a fill of 0.25, shown as "25.00%". A requirement of 0 shows a full
			// gauge.
			ExpGage.fillAmount = _jGameResult[Constants.Key.ChangedData][Constants.Key.Exp].AsFloat / expRequired;   // 주의!! 레벨 업이 발생할수 있으므로 레벨업시 이전 exp/new exp 가 다르기 때문에 new exp 로 계산
		}
		else
		{
			ExpGage.fillAmount = 1;
		}
		ExpPercentText.text = string.Format("{0:F2}%", ExpGage.fillAmount * 100);
		// The level and exp rows are hidden entirely when the batch gave no exp.
		LevelContainer.SetActive(expReward > 0);
		ExpContainer.SetActive(expReward > 0);
		ExpText.text = string.Format("+{0:F2}%", (float)expReward * 100 / (float)expRequired);

		// The episode point row appears only when the key exists and is positive. The image path
		// depends on the episode index and difficulty, which stay empty if `_data` had fewer than
		// 7 entries.
		if (_jGameResult.ContainsKey(Constants.Key.AcquiredEpisodePoint) && 0 < _jGameResult[Constants.Key.AcquiredEpisodePoint].AsInt)
		{
			string path = TableUtils.Tables.EpisodeDifficultyInfo.GetPointImagePath(_EpisodeIndex, _EpisodeDifficulty);
			MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(path, EpisodePointImage);
			EpisodePointText.SetText(_jGameResult[Constants.Key.AcquiredEpisodePoint].Value);
			EpisodePointContainer.SetActive(true);
		}
		else
		{
			EpisodePointContainer.SetActive(false);
		}

		_displayCurrencyReward(_jGameResult[Constants.Key.Rewards].Childs.ToList());
		_setTimeEvent();

		// All three token texts start hidden, so a token type absent from the rewards stays
		// hidden. The loop below turns on and fills the text and icon for each matching entry.
		// Raid tokens also require the menu unlock condition.
		GuildTokenText.SetActive(false);
		GuildPointText.SetActive(false);
		RaidTokenText.SetActive(false);
		foreach (SimpleJSON.JSONNode _jReward in _jGameResult[Constants.Key.Rewards].AsArray)
		{
			if (_jReward[Constants.Key.Type].Value == Constants.Key.GuildToken)
			{
				GuildTokenText.gameObject.SetActive(true);
				GuildTokenText.SetText("{NumberOfGuildToken}", _jReward[Constants.Key.Count].Value);
				GuildTokenImage.sprite = MonoBehaviourSingleton<DynamicItem>.Instance.GetCostSprite(_jReward[Constants.Key.Type].Value);
			}
			else if (_jReward[Constants.Key.Type].Value == Constants.Key.GuildPoint)
			{
				GuildPointText.gameObject.SetActive(true);
				GuildPointText.SetText("{NumberOfGuildPoint}", _jReward[Constants.Key.Count].Value);
				GuildPointImage.sprite = MonoBehaviourSingleton<DynamicItem>.Instance.GetCostSprite(_jReward[Constants.Key.Type].Value);
			}
			else if (_jReward[Constants.Key.Type].Value == Constants.Key.RaidToken && MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition(Constants.Param.DisplayRaidTokenInBattleResult))
			{
				RaidTokenText.gameObject.SetActive(true);
				RaidTokenText.SetText("{NumberOfRaidToken}", _jReward[Constants.Key.Count].Value);
				RaidTokenImage.sprite = MonoBehaviourSingleton<DynamicItem>.Instance.GetCostSprite(_jReward[Constants.Key.Type].Value);
			}
		}

		// 그 판 영웅들.
		HeroesContainer.DestroyAllChildren();
		// One icon is created per hero in the pre-battle snapshot, and heroes missing from the
		// account are skipped. A missing Level or Exp reads as -1 and leaves the gained exp at 0.
		// Otherwise DiffExp measures the gain from that earlier level and exp.
		foreach (string key in _jPrevHeroes.Keys)
		{
			HeroData data = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetHeroData(key);
			if (null == data) continue;

			HeroIconInBackgroundPlayResult heroIcon = GameObject.Instantiate(PrefabHeroIcon, HeroesContainer);
			int level = _jPrevHeroes[key].ContainsKey("Level") ? _jPrevHeroes[key]["Level"].AsInt : -1;
			int exp = _jPrevHeroes[key].ContainsKey("Exp") ? _jPrevHeroes[key]["Exp"].AsInt : -1;
			int getExp = 0;
			if (level >= 0 && exp >= 0) getExp = data.DiffExp(level, exp);
			heroIcon.SetActive(true);
			heroIcon.Init(data, level, getExp);
		}

		// 플레이 정보. 자동 전투 횟수(시간)
		if (_isWithClearTicket)
		{
			// With a clear ticket only the run count is shown. Otherwise the total time is seconds
			// per play times runs, e.g. 120 × 5 = 600 seconds.
			PlayCountAndTime.SetText("{BackgroundPlayCompletePopup_PlayCountAndTime_WithClearTicket}", _jGameResult[Constants.Key.CompleteCount].Value);
		}
		else
		{
			string timeStr = CMDateTime.GetLeftTimeString(TimeSpan.FromSeconds(_SecondPerPlay * _jGameResult[Constants.Key.CompleteCount].AsInt));
			PlayCountAndTime.SetText("{BackgroundPlayCompletePopup_PlayCountAndTime}", _jGameResult[Constants.Key.CompleteCount].Value, timeStr);
		}

		// 획득한 경험치
		if (_jGameResult[Constants.Key.WithdrawalExpBookCount].AsInt > 0)
		{
			// When overflowed hero exp was returned as exp books, the book shown is the table
			// entry with the smallest ExpAmount. Its count comes from WithdrawalExpBookCount.
			SimpleJSON.JSONNode jExpBook = JSONManager.GetSJObject(Constants.Table.ExpBookInfo, true).Childs.OrderBy(j => j[Constants.Key.ExpAmount].AsInt).First();
			WithDrawalExp.SetText(_jGameResult[Constants.Key.OverflowedHeroExp].Value);
			ArrowImage.SetActive(false);
			PropertyIconAttacher.SetActive(true);
			PropertyIconAttacher.Get<PropertyIcon>().Init(Constants.PropertyIcon.Type.ExpBook, jExpBook[Constants.Key.Index].Value, _jGameResult[Constants.Key.WithdrawalExpBookCount].AsInt);
		}
		else
		{
			// 환급된 경험치가 없을 시 EXP 아이콘이랑 화살표 보이지 않게
			WithDrawalExp.SetText("0");
			// The arrow is hidden in both branches.
			ArrowImage.SetActive(false);
			PropertyIconAttacher.SetActive(false);
		}
	}

	/// <summary>
	/// Walks a fixed list of currency types in order and asks Util for each type's total in the
	/// reward list. A clone of the template is shown only for positive totals. An empty reward list
	/// creates nothing. Clones are appended under the template's parent and not removed here.
	/// </summary>
	private void _displayCurrencyReward(List<SimpleJSON.JSONNode> listReward)
	{
		var list = new[]{
			Constants.Type.Gold,
			Constants.Type.MagicGem,
			Constants.Key.MagicTowerToken,
			Constants.Key.ArenaToken,
			Constants.Key.SiegeToken,
			Constants.Key.CastleToken,
			Constants.Key.SkirmishToken
		};
		if (0 < listReward.Count)
		{
			foreach (string currencyType in list)
			{
				int reward = Util.GetCurrencyTypeReward(listReward, currencyType);
				if (0 < reward)
				{
					CurrencyRewardInBattleResult currencyReward = GameObject.Instantiate(CurrencyRewardInBattleResultPrefab, CurrencyRewardInBattleResultPrefab.transform.parent);
					currencyReward.Init(currencyType, reward, 0f);
					currencyReward.gameObject.SetActive(true);
				}
			}
		}
	}

	private void _setTimeEvent()
	{
		// A missing or empty event id hides the rate-up container, as does an id the account has
		// no event data for.
		var activeTimeEventId = _jGameResult.ContainsKey(Constants.Key.ActiveTimeEventIdForCampaignReward) ? _jGameResult[Constants.Key.ActiveTimeEventIdForCampaignReward].Value : string.Empty;
		if (String.IsNullOrEmpty(activeTimeEventId))
		{
			TimeEventRateUpIconContainer.SetActive(false);
		}
		else
		{
			SimpleJSON.JSONNode jActiveTimeEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(activeTimeEventId);
			if (null == jActiveTimeEventData)
			{
				TimeEventRateUpIconContainer.SetActive(false);
			}
			else
			{
				// 아이템 리셋
				for (int i = 0; i < TimeEventRateUpIconContainer.transform.childCount; ++i)
				{
					var current = TimeEventRateUpIconContainer.transform.GetChild(i);
					current.SetActive(false);
				}

				// 초기화
				int timeEventRateUpIconCount = 0;
				bool bActiveContainer = false;
				// Each call takes the next child in order: child 0 for gold, child 1 for hero exp.
				// The container therefore needs at least two children. An icon shows only when its
				// rate differs from 1, so 1.5 shows and 1.0 hides. The container is shown only if
				// at least one icon is visible.
				Action<MyEnum.TimeEventRateUpType, float> DisplayHotTime = (hotTimeEventRateType, rate) => {
					var transformChild = TimeEventRateUpIconContainer.transform.GetChild(timeEventRateUpIconCount++);
					transformChild.SetActive(1f != rate);
					if (transformChild.gameObject.activeSelf) bActiveContainer = true;
					transformChild.GetComponent<PrefabAttacher>().Get<TimeEventRateUpIcon>().SetRate(hotTimeEventRateType, rate);
				};

				float getGoldRewardRate = jActiveTimeEventData[Constants.Key.CustomParams][Constants.Key.GoldRate].AsFloat;
				float getHeroExpRewardRate = jActiveTimeEventData[Constants.Key.CustomParams][Constants.Key.HeroExpRate].AsFloat;

				DisplayHotTime(MyEnum.TimeEventRateUpType.Gold, getGoldRewardRate);
				DisplayHotTime(MyEnum.TimeEventRateUpType.HeroExp, getHeroExpRewardRate);

				TimeEventRateUpIconContainer.SetActive(bActiveContainer);
			}
		}

		// 원정소탕 이벤트 배율 처리
		TimeEventForPveGameBonusReward.SetActive(false);
	}
}
