/*
 * Shows a reward popup built from a list of JSON reward entries, along with an optional message
 * and a source label. ApplyData stores the three inputs, and every OnEnable rebuilds the item list
 * from them. Plain rewards are shown first. ParcelPackage entries are then expanded through the
 * ParcelPackageInfo table into their contained rewards and shown after them. The first plain
 * reward with a positive count may trigger a public chat announcement, and that flag is reset only
 * by ApplyData.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class CommonRewardSimplePopup : PopupBase
{
    /// <summary>
    /// Reward entries taken from _data[0]; while it is null, Init draws nothing.
    /// </summary>
    private List<JSONNode> _listReward;
    public GameObject CommonRewardSimplePrefabInstance;
    public GameObject ScrollView;
    public GameObject ContainerList;
    public UnityEngine.UI.CustomText Message;
    /// <summary>
    /// Makes sure at most one announcement is considered per ApplyData, even if the popup is
    /// enabled again.
    /// </summary>
    private bool _sentPublicChat;
    /// <summary>
    /// Source label from _data[2], passed through to the chat announcement.
    /// </summary>
    private string _rewardGetFrom;

    protected override void ApplyData()
    {
        _sentPublicChat = false;

        // Expects _data to hold, in order, the reward list, the message string and the source
        // string; the casts throw if the types differ.
        _listReward = (List<JSONNode>)_data[0];
        // 디스플레이해주는 메시지. 없으면 안 뜸.
        string message = (string)_data[1];
        Message.text = message;
        if (string.IsNullOrEmpty(message))
        {
            Message.gameObject.SetActive(false);
        }
        else
        {
            Message.gameObject.SetActive(true);
        }
        _rewardGetFrom = (string)_data[2];
    }

    void OnEnable()
    {
        // The list is rebuilt on every enable, so earlier items are destroyed first inside Init.
        Init();
    }

    void Init()
    {
        if (_listReward == null)
        {
            return;
        }

        MonoBehaviourSingleton<SoundManager>.Instance.Play2D(SoundManager.GetUIAudioPath("UI_Reward"));
        ContainerList.transform.DestroyAllChildren(null);
        int rewardCount = 0;
        // Shared builder for both passes; isParcelPackage is forwarded to each item and blocks
        // announcements for expanded package contents.
        System.Action<List<JSONNode>, bool> displayRewards = (listReward, isParcelPackage) =>
        {
            foreach (JSONNode reward in listReward)
            {
                string rewardType = reward["Type"].Value;
                string rewardIndex = reward["Index"].Value;
                string rewardId = reward["Id"].Value;
                int rewardCount2 = reward["Count"].AsInt;
                bool isDuplicated = reward["Duplicate"].AsBool;
                // Entries with a zero or negative count get no item and cannot trigger an
                // announcement.
                if (rewardCount2 > 0)
                {
                    GameObject instance = Instantiate(CommonRewardSimplePrefabInstance);
                    instance.GetComponent<CommonRewardSimple>().Init(rewardType, rewardIndex, rewardCount2, isDuplicated, rewardId, isParcelPackage);
                    instance.transform.SetParent(ContainerList.transform);
                    instance.transform.localPosition = Vector3.zero;
                    instance.transform.localScale = Vector3.one;
                    instance.SetActive(true);

                    rewardCount++;

                    // The flag is set on the first plain reward shown, whatever its type, so a
                    // later Hero or Equipment reward is never announced.
                    if (!_sentPublicChat && isParcelPackage == false)
                    {
                        _sentPublicChat = true;
                        if (rewardType == "Hero")
                        {
                            // For heroes, the reward index keys HeroEvolveInfo, which supplies the
                            // actual HeroIndex and EvolveGrade used in the rarity check.
                            string heroIndex = TableUtils.Tables.HeroEvolveInfo.Get(rewardIndex)["HeroIndex"].Value;
                            int evolveGrade = TableUtils.Tables.HeroEvolveInfo.Get(rewardIndex)["EvolveGrade"].AsInt;
                            if (Util.IsNeed_GetHero_PublicChat(MyEnum.GetAnnounceType.RandomBox, HeroData.GetHeroRarityType(heroIndex), evolveGrade))
                            {
                                MonoBehaviourSingleton<ChatManager>.Instance.SendPublicChat_GetHeroBySomeWhere(
                                    _rewardGetFrom, heroIndex, evolveGrade);
                            }
                        }
                        else if (rewardType == "Equipment")
                        {
                            int evolveGrade = TableUtils.Tables.EquipmentInfo.GetEquipmentStatInfo(rewardIndex)["EvolveGrade"].AsInt;
                            MyEnum.EquipmentRarityType equipmentRarityType = Util.ToEnum<MyEnum.EquipmentRarityType>(TableUtils.Tables.EquipmentInfo.GetEquipmentStatInfo(rewardIndex)["Rarity"].Value);
                            if (Util.IsNeed_GetEquipment_PublicChat(MyEnum.GetAnnounceType.RandomBox, equipmentRarityType, evolveGrade))
                            {
                                MonoBehaviourSingleton<ChatManager>.Instance.SendPublicChat_GetEquipmentBySomeWhere(

                                    _rewardGetFrom, rewardIndex, evolveGrade);
                            }
                        }
                    }
                }
            }
        };

        System.Func<JSONNode, bool> notParcel = (JSONNode reward) =>
        {
            return reward["Type"].Value != "ParcelPackage";
        };
        // For example, the list [Gold x100, ParcelPackage P1] shows Gold first, then P1's
        // contents.
        var notParcelRewards = _listReward.Where(notParcel).ToList();
        displayRewards(notParcelRewards, false);

        System.Func<JSONNode, bool> isParcel = (JSONNode reward) =>
        {
            return reward["Type"].Value == "ParcelPackage";
        };
        var parcelRewards = _listReward.Where(isParcel).ToList();
        var listFinalParcelPackageReward = new List<JSONNode>();
        // Each package's Rewards array is appended in order, so two packages produce their
        // contents back to back.
        parcelRewards.ForEach(reward =>
        {
            string index = reward["Index"].Value;
            var parcelPackageInfo = TableUtils.Tables.ParcelPackageInfo.Get(index);
            listFinalParcelPackageReward.AddRange(parcelPackageInfo["Rewards"].AsArray.GetAsList());
        });
        displayRewards(listFinalParcelPackageReward, true);

        ScrollView.GetComponent<UnityEngine.UI.ScrollRect>().velocity = new Vector2(0, 10000);
    }
}
