/*
 * Shows the outcome of spending clear tickets. ApplyData unpacks the popup's data and calls Init,
 * which fills the title, counters and hot-time gold icon from the result JSON's "Rewards" array,
 * then spawns one icon per remaining positive reward. Awake starts a UI sound that OnDestroy
 * stops.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

[System.Obsolete("더 이상 사용하지 않습니다. BackgroundPlayRewardPopup 을 쓰고 있음", true)]
public class CampaignClearTicketResultPopup : PopupBase
{
	/// <summary>
	/// Result JSON whose "Rewards" array is scanned again for each field Init fills.
	/// </summary>
	JSONNode _jData = null;
	bool _isShowMaterialObtainAlarm = false;
	bool _haveStaminaEnough = false;

	public GameObject ProductIconPrefabInstance;

	public CustomText TitleText;
	public CustomText ExpText;
	public CustomText GoldText;

	public PrefabAttacher HotTimeEventRateIconAttacher;

	public Transform RewardList;
	private static readonly int _iconSpan = 10;

	public CustomText GuildTokenText;
	public CustomText GuildPointText;

	public CustomText ClearTicketsCountText;
	public GameObject NotEnoughStaminaDesc;


	protected override void Awake()
	{
		base.Awake();

		MonoBehaviourSingleton<SoundManager>.Instance.Play2D(SoundManager.GetUIAudioPath("UI_ClearTicket"));
	}

	protected override void ApplyData()
	{
		// The data must arrive as JSON, material-alarm flag, stamina flag, in this order; the
		// casts throw on any other layout.
		_jData = (JSONNode)_data[0];
		_isShowMaterialObtainAlarm = (bool)_data[1];
		_haveStaminaEnough = (bool)_data[2];

		Init();
	}

	void OnDestroy()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.StopSingleAudio(SoundManager.GetUIAudioPath("UI_ClearTicket"));
	}

	void Init()
	{
		GuildTokenText.SetActive(MonoBehaviourSingleton<MyAccountInfo>.Instance.IsJoinedGuild());
		GuildPointText.SetActive(MonoBehaviourSingleton<MyAccountInfo>.Instance.IsJoinedGuild());

		// The tickets spent appear as a reward with negative Count, so negating gives the number
		// used: Count -3 gives 3 and the plural title. Unlike the lookups below, this has no try,
		// so a missing entry makes First throw.
		int clearTicketCnt = _jData["Rewards"].AsArray.GetAsList().Where(info => info["Type"].Value == "ClearTicket" && info["Count"].AsInt < 0).First()["Count"].AsInt * -1;
		TitleText.SetText(clearTicketCnt == 1 ? "{CampaignClearTicketResultTitle}" : "{CampaignClearTicketsResultTitle}");
		
		// First throws when no entry of that type exists, and the catch then shows "0".
		try
		{ ExpText.SetText(_jData["Rewards"].AsArray.GetAsList().Where(info => info["Type"].Value == "Exp").First()["Count"].Value); }
		catch
		{ ExpText.SetText("0"); }

		try
		{ GoldText.SetText(_jData["Rewards"].AsArray.GetAsList().Where(info => info["Type"].Value == "Gold").First()["Count"].Value); }
		catch
		{ GoldText.SetText("0"); }

		try
		{ GuildTokenText.SetText("{NumberOfGuildToken}", _jData["Rewards"].AsArray.GetAsList().Where(info => info["Type"].Value == "GuildToken").First()["Count"].Value); }
		catch
		{ GuildTokenText.SetText("0"); }

		try
		{ GuildPointText.SetText("{NumberOfGuildPoint}", _jData["Rewards"].AsArray.GetAsList().Where(info => info["Type"].Value == "GuildPoint").First()["Count"].Value); }
		catch
		{ GuildPointText.SetText("0"); }

		ClearTicketsCountText.SetText("{CampaignClearTicketsCount}", clearTicketCnt);

		NotEnoughStaminaDesc.SetActive(!_haveStaminaEnough);


		float point = 0f;

		// Without an event id no lookup happens, point stays 0, and the rate icon is hidden.
		string timeEventId = _jData.ContainsKey("ActiveTimeEventId") ? _jData["ActiveTimeEventId"].Value : string.Empty;

		if (!string.IsNullOrEmpty(timeEventId))
		{
			JSONNode hotTimeEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(timeEventId);
			point = hotTimeEventData["CustomParams"]["GoldRate"].AsFloat;
		}

		if (point == 0f)
		{
			HotTimeEventRateIconAttacher.SetActive(false);
		}
		else
		{
			HotTimeEventRateIconAttacher.SetActive(true);
			HotTimeEventRateIconAttacher.Get<TimeEventRateUpIcon>().SetRate(MyEnum.TimeEventRateUpType.Gold, point);
		}

		_jData["Rewards"].AsArray.GetAsList().ForEach(reward =>
		{
			string rewardType = reward["Type"].Value;

			// These four types are already shown as text above, so they get no icon.
			if (rewardType == "Exp" || rewardType == "Gold" || rewardType == "GuildToken" || rewardType == "GuildPoint")
				return;

			// Spent tickets (negative) and zero counts are excluded from the icon list.
			if (reward["Count"].AsInt <= 0)
				return;

			Transform root = Instantiate(ProductIconPrefabInstance).transform;
			root.SetParent(RewardList);
			// SetParent keeps world scale by default, so local scale is reset to the prefab's
			// size.
			root.localScale = Vector3.one;

			root.GetComponent<PropertyIcon>().InitByRewardJSON(reward, MyEnum.RareEffectType.Default);

			// The green dot appears only on icons that contain a PromotionMaterialIcon, and only
			// when the alarm flag was passed in.
			if (_isShowMaterialObtainAlarm)
			{
				PromotionMaterialIcon promotionMaterialIcon = root.GetComponentInChildren<PromotionMaterialIcon>();
				if (null != promotionMaterialIcon)
				{
					Transform greenDot = root.Find("GreenDot");
					greenDot.gameObject.SetActive(true);
				}
			}

		});
	}
}
