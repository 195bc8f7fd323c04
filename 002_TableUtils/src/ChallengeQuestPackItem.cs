using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// List tile for one challenge quest pack. It shows the hero portrait, the title, the per-chapter
/// reward icons, the completion state and two progress bars, and a click opens the chapter popup
/// with values captured by Init.
/// </summary>
public class ChallengeQuestPackItem : TileListItemBase
{
    public GameObject RewardIconPrefab;
    public Transform RewardContainer;
    public Image Completed;
    public IgnoreRaycastRawImage HeroLargePortraitImage;
    public CustomText Title;
    public ExtendButton Button;
    public GameObject RedAlarm;
    public Image ChapterProgress;
    public Image SequenceProgress;
    public CustomText ChapterProgressText;
    public CustomText SequenceProgressText;

    /// <summary>
    /// Filled by Init only after the pack data is found; if Init returns early, a click passes an
    /// empty title and chapter 0, or whatever a previous Init left.
    /// </summary>
    string PopupTitle = string.Empty;

    JSONNode JChallengeQuestPackInfo;

    int CurrentChapter;
    
    string _heroTalkPortraitName = string.Empty;  // アンロードのために保持

    /// <summary>
    /// The subscription is recreated on each enable and disposed on disable by TakeUntilDisable, so
    /// repeated enable cycles do not stack click handlers.
    /// </summary>
    void OnEnable()
    {
        Button.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                // The pack index is read from the JSON at click time, so Init must have run before
                // the tile is clickable.
                MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("ChallengeQuestChapterPopup",
                                                                           PopupTitle,
                                                                           new object[] { JChallengeQuestPackInfo["Index"].Value, CurrentChapter });
            });
    }

    void OnDestroy()
    {
        UnloadLargePortrait();
    }

    public void Init(JSONNode jChallengeQuestPackInfo)
    {
        JChallengeQuestPackInfo = jChallengeQuestPackInfo;

        // The portrait loads before the pack-data check, so a pack without account data still
        // shows its hero while the other widgets keep their earlier state.
        LoadLargePortrait();

        string PackIndex = JChallengeQuestPackInfo["Index"].Value;
        ChallengeQuestPackData PackData = MonoBehaviourSingleton<MyAccountInfo>.Instance.ChallengeQuestDatas.GetQuestPackData(PackIndex);
        if (PackData == null)
        {
            return;
        }

        string HeroIndex = JChallengeQuestPackInfo["HeroIndex"].Value;
        string HeroName = TableUtils.Tables.HeroInfo.Get(HeroIndex, "Name");
        string PackDescription = JChallengeQuestPackInfo["Description"].Value;
        Title.SetText("{ChallengeQuestPackTitle}", HeroName, PackDescription);

        List<JSONNode> JRewards = TableUtils.Tables.ChallengeQuestChapterRewardInfo.GetRewards(PackIndex);
        // Clearing first keeps repeated Init calls from piling up icons.
        RewardContainer.DestroyAllChildren();
        foreach (JSONNode it in JRewards)
        {
            JSONArray JReward = it["Rewards"].AsArray;
            GameObject RewardIcon = Instantiate(RewardIconPrefab, RewardContainer) as GameObject;
            // Only the first entry of each chapter's reward array is displayed.
            RewardIcon.GetComponentInChildren<PropertyIcon>().InitByRewardJSON(JReward[0]);

            // Chapters below the current one count as done, e.g. current chapter 3 marks chapters
            // 1 and 2 completed.
            RewardIcon.transform.GetFirstChildByName("Completed").SetActive(it["Chapter"].AsInt < PackData.CurrentChapter);
        }

        if (PackData.IsAllRewarded)
        {
            Button.LabelText.SetText("{ChallengeQuestPackButton_Completed}");
            Button.interactable = false;
            Completed.SetActive(true);
        }
        else
        {
            Button.LabelText.SetText("{ChallengeQuestPackButton_Enable}");
            Button.interactable = true;
            Completed.SetActive(false);
        }

        RedAlarm.SetActive(PackData.IsAnyRewardEnabled);

        PopupTitle = Util.FormatTranslationString("ChallengeQuestPackChapterTitle", HeroName, PackDescription, PackData.CurrentChapter);
        CurrentChapter = PackData.CurrentChapter;

        int MaxChapter = TableUtils.Tables.ChallengeQuestInfo.GetMaxChapter(PackIndex);
        // Chapters before the current one count as cleared: with MaxChapter 5 and CurrentChapter 3
        // the bar fills to 2/5 = 0.4.
        ChapterProgress.fillAmount = (float)(CurrentChapter - 1) / (float)MaxChapter;
        // A current chapter one past the last, e.g. 6 of 5, means the whole pack is finished, so
        // both bars are forced full and show the full label instead of counts.
        if (CurrentChapter - 1 == MaxChapter)
        {
            SequenceProgress.fillAmount = 1;
            SequenceProgressText.SetText("{ChallengeQuestProgressFull}");
            ChapterProgress.fillAmount = 1;
            ChapterProgressText.SetText("{ChallengeQuestProgressFull}");
        }
        else
        {
            // The sequence bar is rewarded quests over the quest count of the current chapter,
            // e.g. 2 of 4 gives 0.5 and the text "2/4".
            int SequencePerChapter = TableUtils.Tables.ChallengeQuestInfo.GetQuestList(PackIndex, CurrentChapter).Count;
            int RewardedQuestCount = PackData.GetRewardedQuestCount();
            SequenceProgress.fillAmount = (float)RewardedQuestCount / (float)SequencePerChapter;
            SequenceProgressText.SetText(string.Format("{0}/{1}", RewardedQuestCount, SequencePerChapter));
            ChapterProgress.fillAmount = (float)(CurrentChapter - 1) / (float)MaxChapter;
            ChapterProgressText.SetText(string.Format("{0}/{1}", CurrentChapter - 1, MaxChapter));
        }
    }

    void LoadLargePortrait()
    {
        // Releases the texture from any earlier Init before a new one replaces it.
        UnloadLargePortrait();  // ひとつしか持たない

        string HeroIndex = JChallengeQuestPackInfo["HeroIndex"].Value;
        // The hero index selects a direction entry whose TalkPortrait value is turned into the
        // resource path.
        JSONNode JDirection = JSONManager.GetSJObject("HeroDirectionInfo")[HeroData.GetHeroDirectionIndex(HeroIndex)];

        string TalkPortraitName = ResourceManager.GetHeroTalkPortraitPath(JDirection["TalkPortrait"].Value);
        HeroLargePortraitImage.texture = MonoBehaviourSingleton<ResourceManager>.Instance
                                                                                .Load(TalkPortraitName, MyEnum.RESOURCE_GROUP.USE_INSTANT) as Texture;
        // Kept so UnloadLargePortrait releases exactly the resource that was loaded.
        _heroTalkPortraitName = TalkPortraitName;
    }

    void UnloadLargePortrait()
    {
        // Unloads only when a texture is set and the ResourceManager singleton exists, then clears
        // the texture so a second call does nothing.
        if (HeroLargePortraitImage.texture != null &&
            MonoBehaviourSingleton<ResourceManager>.IsCreated())
        {
            MonoBehaviourSingleton<ResourceManager>.Instance.Unload(_heroTalkPortraitName, false);
            HeroLargePortraitImage.texture = null;
        }
    }
}
