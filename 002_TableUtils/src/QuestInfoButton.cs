using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;
using BestHTTP;

public class QuestInfoButton : MonoBehaviour
{
    public CustomText NameText;
    public Image ProgressBar;
    public Text ProgressText;
    public PropertyIcon RewardIcon;
    public ExtendButton ReceiveButton;
    public ExtendButton ShortCutButton;
    public GameObject Rewarded;

    private MyEnum.QuestType _questType;
    private JSONNode _questCsvInfo;
    private JSONNode _questInfo;

    private void Awake()
    {
        ReceiveButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            string questIndex = _questInfo["Index"].Value;
            JSONNode jParams = new JSONClass();
            jParams["Type"] = _questType.ToString();
            jParams["Index"] = questIndex;
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/quest/rewards/receive", HTTPMethods.Post, jParams)
                .Subscribe(data => MonoBehaviourSingleton<Newbie2QuestPanel>.Instance.ShowResult(_questType, questIndex, data),
                           MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
        });

        ShortCutButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => ProcessQuickMenuInfo(_questCsvInfo["QuickMenuIndex"]));
    }

    public void SetData(MyEnum.QuestType questType, JSONNode questCsvInfos, JSONNode questInfo)
    {
        _questType = questType;
        _questInfo = questInfo;
        _questCsvInfo = questCsvInfos[questInfo["Index"].Value];

        int destCount = _questCsvInfo["Count"].AsInt;
        int currentCount = Math.Min(questInfo["CurrentCount"].AsInt, destCount);
        bool isRewarded = questInfo["Rewarded"].AsBool;

        NameText.SetText(_questCsvInfo["Name"].Value, destCount);
        ProgressText.text = string.Format("{0}/{1}", currentCount, destCount);
        ProgressBar.fillAmount = destCount > 0 ? (float)currentCount / destCount : 1f;
        RewardIcon.InitByRewardJSON(_questCsvInfo["Rewards"][0], MyEnum.RareEffectType.Default);

        Rewarded.SetActive(isRewarded);
        ReceiveButton.gameObject.SetActive(!isRewarded && currentCount >= destCount);
        ShortCutButton.gameObject.SetActive(!isRewarded && currentCount < destCount && _questCsvInfo["QuickMenuIndex"].Value != string.Empty);
    }

    // QuickMenuIndex 는 이동할 패널(MyEnum.PanelType)의 이름. 이동했으면 true
    public static bool ProcessQuickMenuInfo(JSONNode quickMenuIndex)
    {
        MyEnum.PanelType panelType;
        if (quickMenuIndex == null || Enum.TryParse(quickMenuIndex.Value, out panelType) == false)
            return false;

        if (MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition(panelType.ToString()) == false)
            return false;

        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(panelType);
        return true;
    }
}
