/*
 * Shows one chapter of a challenge quest pack as a list of quest rows followed by a chapter reward
 * row. ApplyData reads the pack index and chapter from the popup data and looks up the pack's
 * table row. OnEnable then subscribes to changes in the account's challenge quest data and
 * rebuilds the list on each change until the popup is disabled. Each rebuild reloads the hero's
 * talk portrait and keeps its resource name so OnDestroy can unload it. The reward row's callback
 * closes this popup and opens the next chapter in a new one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using SimpleJSON;
using TableUtils;

public class ChallengeQuestChapterPopup : PopupBase
{
    public IgnoreRaycastRawImage HeroLargePortraitImage = default;
    public ChallengeQuestItem PrefabChallengeQuestItem = default;
    public ChallengeQuestChapterRewardItem PrefabChallengeQuestChapterRewardItem = default;
    public Transform ItemContainer = default;

    private JSONNode JChallengeQuestPackInfo = null;
    private string QuestPackIndex = string.Empty;
    private int Chapter = 0;

    private string _heroTalkPortraitName = string.Empty;

    protected override void Awake()
    {
        // The templates are hidden, so clones start inactive and are shown only after their Init
        // call.
        PrefabChallengeQuestItem.SetActive(false);
        PrefabChallengeQuestChapterRewardItem.SetActive(false);
    }

    protected override void ApplyData()
    {
        base.ApplyData();
        // The data is expected as [pack index string, chapter int]. The reward callback builds the
        // next chapter's popup with this same shape, and other types throw on the casts.
        QuestPackIndex = (string)_data[0];
        Chapter = (int)_data[1];
        JChallengeQuestPackInfo = Tables.ChallengeQuestPackInfo.Get(QuestPackIndex);
    }

    private void OnEnable()
    {
        // If the data has not been applied, QuestPackIndex is still empty, so no subscription is
        // made.
        if (_isApplyDataComplete == false)
            return;

        MonoBehaviourSingleton<MyAccountInfo>.Instance.ChallengeQuestDatas.Changed.TakeUntilDisable(this).Subscribe(_ =>
        {
            UpdateUI();
        }).AddTo(this);
    }

    private void OnDestroy()
    {
        // The portrait is unloaded only if one was assigned and the resource manager still exists
        // during teardown.
        if (HeroLargePortraitImage.texture != null && MonoBehaviourSingleton<ResourceManager>.IsCreated())
        {
            MonoBehaviourSingleton<ResourceManager>.Instance.Unload(_heroTalkPortraitName, false);
        }
    }
    private void UpdateUI()
    {
        LoadLargePortrait();

        var questList = Tables.ChallengeQuestInfo.GetQuestList(QuestPackIndex, Chapter);
        var questPackData = MonoBehaviourSingleton<MyAccountInfo>.Instance.ChallengeQuestDatas.GetQuestPackData(QuestPackIndex);
        // If the account has no data for this pack, the previous rows are left as they are.
        if (questPackData == null)
            return;

        // A quest is claimable only if the quest before it was rewarded, and the first quest is
        // always eligible. For example, rewarded states [true, false, false] give claimable
        // [false, true, false].
        var isRewardableQuest = true;
        var rewardedCount = 0;

        ItemContainer.DestroyAllChildren();
        foreach (var quest in questList)
        {
            var challengeQuestItem = Instantiate(PrefabChallengeQuestItem, ItemContainer);

            var isRewarded = false;
            // Once the whole pack is rewarded, every row is shown as rewarded with no per-quest
            // data.
            if(questPackData.IsAllRewarded == true)
            {
                isRewarded = true;
                challengeQuestItem.Init(quest, null, true, false, false);
            }
            else
            {
                var questData = MonoBehaviourSingleton<MyAccountInfo>.Instance.ChallengeQuestDatas.GetQuestData(quest["Index"].Value);
                isRewarded = questData != null ? questData.IsRewarded: false;

                var isRewardable = isRewardableQuest && isRewarded == false;
                // A quest with no account data counts as in progress.
                var isInProgress = questData == null;
                challengeQuestItem.Init(quest, questData, false, isInProgress, isRewardable);
            }

            challengeQuestItem.SetActive(true);

            if (isRewarded == true)
                rewardedCount += 1;

            isRewardableQuest = isRewarded;
        }

        System.Action onClickRewardButton = () =>
        {
            // A destroyed Unity object compares equal to null, so the callback does nothing after
            // the popup is gone.
            if (this == null || this.gameObject == null)
                return;

            var lastChapter = Tables.ChallengeQuestChapterRewardInfo.GetLastChapter(QuestPackIndex);
            // On the last chapter, clicking does nothing here.
            if (Chapter < lastChapter)
            {
                ClosePopup();

                var nextChapter = Chapter + 1;
                var jChallengeQuestInfo = Tables.ChallengeQuestInfo.Get(QuestPackIndex);
                var heroIndex = JChallengeQuestPackInfo["HeroIndex"].Value;
                var heroName = (string)Tables.HeroInfo.Get(heroIndex, "Name");
                var description = JChallengeQuestPackInfo["Description"].Value;
                var popupTitle = Util.FormatTranslationString("ChallengeQuestPackChapterTitle", heroName, description, nextChapter);

                MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("ChallengeQuestChapterPopup", popupTitle, new object[] { JChallengeQuestPackInfo["Index"].Value, nextChapter });
            }
        };

        var challengeQuestChapterRewardItem = Instantiate(PrefabChallengeQuestChapterRewardItem, ItemContainer);
        challengeQuestChapterRewardItem.transform.SetParent(ItemContainer);
        // The last argument tells the reward row whether the account has already moved past this
        // chapter.
        challengeQuestChapterRewardItem.Init(QuestPackIndex, Chapter, questList.Count, rewardedCount, questPackData.CurrentChapter > Chapter, onClickRewardButton);
        challengeQuestChapterRewardItem.SetActive(true);
    }

    private void LoadLargePortrait()
    {
        var heroId = JChallengeQuestPackInfo["HeroIndex"].Value;

        var sjHeroDirectionInfo = JSONManager.GetSJObject("HeroDirectionInfo", true);
        var directionId = HeroData.GetHeroDirectionIndex(heroId, string.Empty);

        var JHeroDirectionInfo = sjHeroDirectionInfo[directionId];

        var name = ResourceManager.GetHeroTalkPortraitPath(JHeroDirectionInfo["TalkPortrait"].Value);
        // The `as` cast leaves the texture null if the loaded asset is not a Texture, and
        // OnDestroy then skips the unload.
        HeroLargePortraitImage.texture = MonoBehaviourSingleton<ResourceManager>.Instance.Load(name, MyEnum.RESOURCE_GROUP.USE_INSTANT) as Texture;
        _heroTalkPortraitName = name;
    }
}
