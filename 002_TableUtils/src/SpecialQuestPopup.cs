using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

// 특별 퀘스트 팝업: 현재 장의 진행 중인 퀘스트(아직 보상을 받지 않은 첫 순서)의 설명, 진행도, 보상.
public class SpecialQuestPopup : PopupBase
{
    public CustomText QuestProgressName;
    public CustomText QuestName;
    public CustomText ProgressText;
    public PropertyIcon RewardIcon;

    void OnEnable()
    {
        if (_isApplyDataComplete == false)
            return;

        var questProgressInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestProgressInfo.Value[MyEnum.QuestType.Special.ToString()];
        int currentChapter = questProgressInfo["CurrentChapter"].AsInt;

        int currentCount = 0;
        int currentSequence = Util.GetLastSpecialQuestSequence(ref currentCount);

        if (currentSequence - 1 == 7)
        {
            QuestProgressName.SetText("{QuestPanel_SpecialQuestChapterClear}");
            QuestName.SetText("{SpecialQuestProgressName}", currentChapter);
            ProgressText.SetActive(false);
            RewardIcon.SetActive(false);
            return;
        }

        JSONNode questData = TableUtils.Tables.SpecialQuestInfo.Get(string.Format("{0}_{1}", currentChapter, currentSequence));
        int count = questData["Count"].AsInt;
        QuestProgressName.SetText("{QuestPanel_SpecialQuestName}", currentChapter, currentSequence);
        QuestName.SetText(questData["QuestDescription"].Value);
        ProgressText.text = string.Format("{0}/{1}", Math.Min(currentCount, count), count);
        RewardIcon.InitByRewardJSON(questData["Rewards"][0]);
    }
}
