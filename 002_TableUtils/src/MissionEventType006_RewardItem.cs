/*
 * Shows one multi-step mission row. Init reads the row's step thresholds from the sub-table and
 * the player's Count and UsedCount values from the event data, then picks the current step and
 * fills the texts, reward icon, progress bar, buttons and one flag per step. The button handlers
 * in Awake read the event index and row kept by Init, so Init must run before either button is
 * clicked. Init returns how many flags are shown as earned.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MissionEventType006_RewardItem : MonoBehaviour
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

    string _missionEventIndex;
    SimpleJSON.JSONNode _subTableInfo;
    int _destCount;

    void Awake()
    {
        this.ShortCutButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            if (QuestInfoButton.ProcessQuickMenuInfo(this._subTableInfo["QuickMenuIndex"]))
            {

            }
        });

        this.ReceiveRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            // Sends the event index and the row's Index; this handler does nothing with the
            // response.
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.MissionEventType006_ReceiveReward_AsObservable(_missionEventIndex, _subTableInfo["Index"].Value).TakeUntilDestroy(this).Subscribe(__ => {
                
            });

        });
    }

    void OnEnable()
    {

    }

    public int Init(string missionEventIndex, SimpleJSON.JSONNode subTableInfo, SimpleJSON.JSONNode missionEventInfo)
    {
        this._missionEventIndex = missionEventIndex;
        this._subTableInfo = subTableInfo;
        int totalFlagCount = 0;

        string countKey = subTableInfo["Index"].Value + "Count";
        string usedCountKey = subTableInfo["Index"].Value + "UsedCount";
        // If either key is missing, no widget is touched and 0 is returned.
        if (missionEventInfo.ContainsKey(countKey) && missionEventInfo.ContainsKey(usedCountKey))
        {
            int currentCount = missionEventInfo[countKey].AsInt;
            int usedCount = missionEventInfo[usedCountKey].AsInt;

            // The step is one more than the number of leading thresholds, the last one excluded,
            // that are at most usedCount. With Count [5,10,20] and usedCount 10, both 5 and 10
            // pass, so stepIndex is 3; with usedCount 4 it is 1. Leaving out the last threshold
            // keeps stepIndex at most maxCount.
            int stepIndex = subTableInfo["Count"].AsArray.GetAsList().Take(subTableInfo["Count"].Count - 1).TakeWhile(info => info.AsInt <= usedCount).Count() + 1;
            int maxCount = subTableInfo["Count"].Count;
            this._destCount = subTableInfo["Count"][stepIndex - 1].AsInt;

            string key = string.Format("{{MissionEvent_{0}_StepProgress}}", this._missionEventIndex);
            this.StepProgressText.SetText(key, stepIndex, maxCount);

            this.Desc.SetText(subTableInfo["Description"].Value, this._destCount);
            this.RewardIcon.InitByRewardJSON(subTableInfo["Rewards"][stepIndex - 1][0], MyEnum.RareEffectType.Default);
            this.Progress.fillAmount = (float)currentCount / (float)this._destCount;
            this.Count.SetText("{0}/{1}", currentCount, this._destCount);
            this.ShortCutButton.SetActive(this._subTableInfo["QuickMenuIndex"].Count > 0 && currentCount < this._destCount);
            // The row is finished only on the last step with usedCount equal to its threshold;
            // before that, reaching the threshold shows the receive button.
            this.ReceiveRewardButton.SetActive(currentCount >= this._destCount && (stepIndex != maxCount || this._destCount != usedCount));
            this.Completed.SetActive(stepIndex == maxCount && this._destCount == usedCount);

            this.FlagContainer.DestroyAllChildren();
            for (int i = 0; i < maxCount; i++)
            {
                var flag = GameObject.Instantiate(this.FlagPrefab);
                flag.transform.SetParent(this.FlagContainer);
                flag.transform.localPosition = Vector3.zero;
                flag.transform.localScale = Vector3.one;

                bool alphaCoverIsActive = true;
                // Flags before the current step are earned, and the current one only when the row
                // is finished: with 3 steps, stepIndex 3 and not finished, flags 0 and 1 are
                // uncovered and 2 is returned.
                if (i < stepIndex - 1 || (i == stepIndex - 1 && stepIndex == maxCount && this._destCount == usedCount))
                {
                    alphaCoverIsActive = false;
                    totalFlagCount += 1;
                }

                flag.transform.GetFirstChildByName("AlphaCover").SetActive(alphaCoverIsActive);
            }
        }

        return totalFlagCount;
    }
}
