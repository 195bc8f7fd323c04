/*
 * Shows one Flame mission row with the same step logic as MissionEventBattleflagItem; only the
 * step text key and the reward claim request differ. Init reads the current and used counts for
 * the row's Index and derives the current step from the Count thresholds. It fills text, icon,
 * progress bar, buttons and one flag per step, and returns the number of finished steps. The
 * handlers set up in Awake use the stored table node for the quick menu and the claim request.
 */
using System;

using System.Linq;

using UniRx;
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;


public class MissionEventFlameItem : MonoBehaviour
{
    public CustomText StepProgressText;
    public CustomText Desc;
    public PropertyIcon RewardIcon;
    public Image Progress;
    public CustomText Count;
    public ExtendButton ShortCutButton;
    public ExtendButton ReceiveRewardButton;
    public GameObject Completed;
    public Transform FlagContainer;
    public GameObject FlagPrefab;

    private JSONNode _tableInfo;
    private int _destCount;

    private void Awake()
    {
        ShortCutButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    if (QuestInfoButton.ProcessQuickMenuInfo(_tableInfo["QuickMenuIndex"]))
                    {

                    }
                });
        ReceiveRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    MonoBehaviourSingleton<HTTPNetworkManager>.Instance.MissionEventFlame_ReceiveReward_AsObservable(_tableInfo["Index"].Value).TakeUntilDestroy(this).Subscribe(__ =>
                        {
                        });
                });
    }

    private void OnEnable()
    {
    }

    public int Init(JSONNode tableInfo, JSONNode missionEventInfo)
    {
        int alcarNumber = 0;

        _tableInfo = tableInfo;

        var countKey = tableInfo["Index"].Value + "Count";
        var usedCountKey = tableInfo["Index"].Value + "UsedCount";
        // Missing keys make Init return 0 without touching the UI.
        if (!(missionEventInfo.ContainsKey(countKey) && missionEventInfo.ContainsKey(usedCountKey)))
        {
            return 0;
        }

        var currentCount = missionEventInfo[countKey].AsInt;
        var usedCount = missionEventInfo[usedCountKey].AsInt;

        // With Count [3,6] only the 3 is compared. usedCount 2 gives step 1 (target 3), and
        // usedCount 3 or more gives step 2 (target 6).
        var currentStep = tableInfo["Count"].AsArray.GetAsList().Take(tableInfo["Count"].Count - 1).TakeWhile(info => info.AsInt <= usedCount).Count() + 1;
        var maxStep = tableInfo["Count"].Count;
        _destCount = tableInfo["Count"][currentStep - 1].AsInt;

        StepProgressText.SetText("{MissionEvent_Flame_StepProgress}", currentStep, maxStep);
        Desc.SetText(tableInfo["Description"].Value, _destCount);

        RewardIcon.InitByRewardJSON(tableInfo["Rewards"][currentStep - 1][0], MyEnum.RareEffectType.Default);
        Progress.fillAmount = (float)currentCount / (float)_destCount;
        Count.SetText($"{currentCount}/{_destCount}");

        // The shortcut shows only when the table lists quick menu entries and the current target
        // is not yet met.
        ShortCutButton.SetActive(_tableInfo["QuickMenuIndex"].Count > 0 && currentCount < _destCount);
        // With [3,6], usedCount 6 on step 2 is the finished state: no claim button is shown, and
        // Completed is shown instead.
        ReceiveRewardButton.SetActive(currentCount >= _destCount && !(currentStep == maxStep && _destCount == usedCount));
        Completed.SetActive(currentStep == maxStep && _destCount == usedCount);

        FlagContainer.DestroyAllChildren();
        for (var i = 0; i < maxStep; i++)
        {
            var flag = Instantiate(FlagPrefab);
            flag.transform.SetParent(FlagContainer);
            flag.transform.localPosition = Vector3.zero;
            flag.transform.localScale = Vector3.one;
            var enable = true;
            // AlphaCover stays on for steps still to do. Finished steps lose it and are counted in
            // the return value, which is 2 for the finished [3,6] case.
            if (i < currentStep - 1 || i == currentStep - 1 && currentStep == maxStep && _destCount == usedCount)
            {
                enable = false;
                alcarNumber++;
            }

            flag.transform.GetFirstChildByName("AlphaCover").SetActive(enable);
        }

        return alcarNumber;
    }
}
