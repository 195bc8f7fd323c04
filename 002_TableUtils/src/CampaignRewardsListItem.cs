using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class CampaignRewardsListItem : MonoBehaviour
{
    public Image PointImage;
    public CustomText RequirePointText;
    public PropertyIcon ProductIconPrefab;
    public RectTransform RT_RewardPanel;
    public HorizontalLayoutGroup HLG_RewardPanel;
    public GameObject ReceivedMark;

    // 에피소드 포인트 보상: 필요 포인트와 보상, 이미 받은 보상이면 (isReceivable == false) 받음 표시
    public void InitAsEpisode(JSONNode rewardInfo, bool isReceivable, string pointImagePath)
    {
        MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(pointImagePath, PointImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);
        RequirePointText.text = rewardInfo["RequirePoint"].AsInt.toGN();

        ProductIconPrefab.gameObject.SetActive(false);
        PropertyIcon.DisplayReward(rewardInfo["Rewards"].Childs.ToList(), ProductIconPrefab, RT_RewardPanel, HLG_RewardPanel);

        ReceivedMark.SetActive(!isReceivable);
    }
}
