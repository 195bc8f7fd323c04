/*
 * Renders one challenge quest row and sends its button clicks to the server. Init fills title,
 * reward icon, progress and button visibility from a quest's table entry plus optional live
 * progress data, and caches both. OnEnable subscribes the three buttons until the object is
 * disabled; their handlers read the cached entries, so a click before Init does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using ExtensionMethods;
using UniRx;
using SimpleJSON;

public class ChallengeQuestItem : MonoBehaviour
{
    public CustomText TitleText;
    public GameObject ProgressInfoContainer;
    public Image Gage;
    public CustomText ProgressText;
    public PrefabAttacher PrefabAttacher;
    public ExtendButton ShortCutButton;
    public ExtendButton InstantCompleteRewardButton;
    public ExtendButton ReceiveRewardButton;
    public GameObject Completed;
    public GameObject Locked;
    public GameObject Selected;

    /// <summary>
    /// Set only by Init and read by the click handlers; QuestData may stay null when there is no
    /// progress record, which the progress math treats as zero progress.
    /// </summary>
    JSONNode       JChallengeQuestInfo = null;
    ChallengeQuestData QuestData        = null;

    public void Init(JSONNode jChallengeQuestInfo, ChallengeQuestData questData, bool bCompleted, bool locked, bool selected)
    {
        JChallengeQuestInfo = jChallengeQuestInfo;
        QuestData = questData;

        TitleText.SetText(JChallengeQuestInfo["QuestDescription"].Value);
        // Only the first element of the Rewards array is shown, even when the entry lists several
        // rewards.
        PrefabAttacher.Get<PropertyIcon>().InitByRewardJSON(JChallengeQuestInfo["Rewards"][0]);

        bool bIsRewarded = false;
        bool bIsRewardEnabled = false;

        // A completed quest is drawn as already rewarded, so the progress bar is hidden and only
        // the Completed marker is left among the state visuals.
        if (bCompleted)
        {
            bIsRewarded = true;
            bIsRewardEnabled = false;
            ProgressInfoContainer.SetActive(false);
        }
        else
        {
            int toCompleteCount = JChallengeQuestInfo["Count"].AsInt;
            int currentCount = (QuestData != null ? QuestData.CurrentCount : 0);
            // Progress is clamped so the bar and text never pass the goal, e.g. 12 of 10 shows as
            // 10/10 with a full gage.
            if (currentCount > toCompleteCount) currentCount = toCompleteCount;
            bIsRewarded = (QuestData != null ? QuestData.IsRewarded : false);
            bIsRewardEnabled = (QuestData != null ? QuestData.IsRewardEnabled : false);

            // A zero goal would divide by zero, so the gage falls back to empty; the clamp above
            // has already made currentCount 0 here, giving "0/0".
            Gage.fillAmount = (toCompleteCount>0) ? (float)currentCount / (float)toCompleteCount : 0.0f;
            ProgressText.SetText(string.Format("{0}/{1}", currentCount, toCompleteCount));

            ProgressInfoContainer.SetActive(!bIsRewarded);
        }

        // The three buttons are mutually exclusive: shortcut and instant-complete appear while
        // progress is unfinished, receive appears once the reward is claimable, and none appear
        // after it is claimed.
        ShortCutButton.SetActive(!bIsRewarded && !bIsRewardEnabled);
        InstantCompleteRewardButton.SetActive(!bIsRewarded && !bIsRewardEnabled);
        ReceiveRewardButton.SetActive(!bIsRewarded && bIsRewardEnabled);

        Completed.SetActive(bIsRewarded == true);
        Locked.SetActive(locked);
        Selected.SetActive(selected);
    }

    /// <summary>
    /// Subscriptions end on disable via TakeUntilDisable and are rebuilt on every enable, so
    /// repeated enables do not stack click handlers.
    /// </summary>
    void OnEnable()
    {
        ShortCutButton
            .OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                if (JChallengeQuestInfo == null) return ;
                QuestInfoButton.ProcessQuickMenuInfo( JChallengeQuestInfo["QuickMenuIndex"] );
            }).AddTo(this);

        InstantCompleteRewardButton
            .OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                if (JChallengeQuestInfo == null || QuestData == null) return ;
                // The instant-complete request is sent only from the popup's confirm callback,
                // with the AncientGem cost taken from the quest's AncientGemCount.
                System.Action okCB = () =>
                {
                    MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ChallengeQuestInstantComplete_AsObservable(QuestData.Id)
						.Subscribe();
                };
                string message = CustomText.translateTextWithParams("{ChallengeQuestInstantCompleteConfirmPopup_Message}", TitleText.text);
                DialogManager.CreateCostConfirmPopup("{ChallengeQuestInstantCompleteConfirmPopup_Title}", 
                        message, JChallengeQuestInfo["AncientGemCount"].AsInt, MyEnum.CostType.AncientGem, okCB);
            }).AddTo(this);

        ReceiveRewardButton
            .OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                if (JChallengeQuestInfo == null || QuestData == null) return;
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ChallengeQuestReceiveReward_AsObservable(QuestData.Id)
					.Subscribe();
            }).AddTo(this);
    }
}
