using UnityEngine;
using UnityEngine.UI;

public class NewbieQuestProgressButton : MonoBehaviour
{
    public ExtendButton Button;
    public CustomText DayText;
    public CustomText ProgressText;
    public Image ProgressImage;
    public GameObject RewardableObject;

    public void SetData(MyEnum.QuestType questType, int day, int totalQuestCount, int clearQuestCount, bool isRewardedDailyReward)
    {
        DayText.SetText("{NewbieQuest_Day}", day);
        ProgressText.SetText("{0}/{1}", clearQuestCount, totalQuestCount);
        ProgressImage.fillAmount = totalQuestCount > 0 ? (float)clearQuestCount / totalQuestCount : 0f;
        RewardableObject.SetActive(!isRewardedDailyReward && totalQuestCount > 0 && clearQuestCount >= totalQuestCount);
    }
}
