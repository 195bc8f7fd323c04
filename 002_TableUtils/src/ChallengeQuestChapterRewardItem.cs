/*
 * Shows one chapter's progress toward a challenge-quest reward and lets the player claim it. Init
 * stores the pack index, chapter and callback, clamps the progress, fills the gauge and text, and
 * shows the first reward from the chapter reward table. Init also sets the claim button, the
 * effect and the completed marker. A click sends a claim request for the stored pack and chapter
 * and shows a reward popup built from the response, with the callback as the popup's click action.
 * The button subscription lives from enable to disable.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ChallengeQuestChapterRewardItem : MonoBehaviour
{
    public CustomText TitleText;
    public Image Gage;
    public CustomText ProgressText;

    public PrefabAttacher PrefabAttacher;
    public ExtendButton ReceiveRewardButton;
    public GameObject CanReceiveRewardEffect;
    public GameObject Completed;

    private Action OnRewarded;
    private string QuestPackIndex = string.Empty;
    private int Chapter;

    private void OnEnable()
    {
        // TakeUntilDisable ends this subscription on disable, so re-enabling adds a fresh handler
        // instead of stacking a second request on each click.
        ReceiveRewardButton.OnClickAsObservable()
                           .TakeUntilDisable(this)
                           .Subscribe(_ =>
                               {
                                   // Clicks before Init do nothing, because the defaults are an
                                   // empty pack index and chapter 0.
                                   if (QuestPackIndex == string.Empty || Chapter <= 0)
                                   {
                                       return;
                                   }

                                   MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ChallengeQuestReceiveChapterReward_AsObservable(QuestPackIndex, Chapter)
                                                                                     .Subscribe(data =>
                                       {
                                           // The wrapper skips a null onRewarded from Init; the
                                           // popup receives this wrapper as its click action.
                                           Action onClick = () =>
                                               {
                                                   if (OnRewarded != null)
                                                   {
                                                       OnRewarded();
                                                   }
                                               };
                                           DialogManager.CreateCommonRewardPopup(string.Empty, string.Empty, data, false, MyEnum.GetBySomeWhereType.ChallengeQuestRewards.ToString(), false, onClick);
                                       });
                               })
                           .AddTo(this);
    }

    public void Init(string packIndex, int chapter, int requireCount, int currentCount, bool rewarded, Action onRewarded)
    {
        const bool SHOW = true;

        QuestPackIndex = packIndex;
        Chapter = chapter;
        OnRewarded = onRewarded;

        // Clamping keeps the gauge at most full and the text at most the target, so 12 of 10 shows
        // 10/10.
        if (currentCount > requireCount)
        {
            currentCount = requireCount;
        }

        var rewards = TableUtils.Tables.ChallengeQuestChapterRewardInfo.GetRewards(packIndex, chapter);

        // The reward can be claimed only when the target is met and it has not been claimed yet.
        bool canReceiveReward = currentCount >= requireCount && !rewarded;

        TitleText.SetText("{ChallengeQuestChapterRewardItem_Title}", chapter);

        // A zero target gives an empty gauge instead of dividing 0 by 0.
        Gage.fillAmount = requireCount > 0 ? ((float)currentCount / (float)requireCount) : 0;
        ProgressText.SetText(string.Format("{0}/{1}", currentCount, requireCount));

        // Only the first reward entry is shown, and the attacher is hidden when the table has
        // none.
        if (rewards != null && rewards.Count > 0)
        {
            PrefabAttacher.SetActive(SHOW);
            PrefabAttacher.Get<PropertyIcon>().InitByRewardJSON(rewards[0]);
        }
        else
        {
            PrefabAttacher.SetActive(!SHOW);
        }

        // While unclaimed and short of the target, the button stays visible but disabled. Once
        // claimed, it is hidden and Completed shows instead.
        ReceiveRewardButton.interactable = !rewarded && canReceiveReward == SHOW;
        CanReceiveRewardEffect.SetActive(!rewarded && canReceiveReward == SHOW);
        ReceiveRewardButton.SetActive(!rewarded);
        Completed.SetActive(rewarded == SHOW);
    }
}
