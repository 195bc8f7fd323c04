/*
 * Rebuilds a mission event panel from the first sub-table entry. While enabled, each emission of
 * the account's mission event data calls Init once table info and a time event id exist. Init
 * shows the current count from the event info and replaces all reward items with fresh ones, one
 * per reward in that entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class MissionEventType008_Panel : MissionEventParentPanel
{
	public CustomText ProgressCustomText;
	public Transform RewardContainer;
	public MissionEventType008_RewardItem MissionEventType008_RewardItemPrefab;

	void OnEnable()
	{
		MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.TakeUntilDisable(this).Subscribe(_ =>
		{
            if (GetMissionEventTableInfo() == null || string.IsNullOrEmpty(this._timeEventId)) return;
            this.Init(this._timeEventId);
		}).AddTo(this);
	}

    public override void Init(string timeEventId)
    {
        base.Init(timeEventId);

        var missionEventTableInfo = GetMissionEventTableInfo();
        var missionEventSubTableInfo = GetMissionEventSubTableInfo(0);
        var missionEventInfo = GetMissionEventInfo();

        if (this.ProgressCustomText != null)
        {
            // The count key is that entry's Index plus "Count", so "A1" reads "A1Count". A missing
            // key shows 0.
            string currentCountKey = missionEventSubTableInfo["Index"].Value + "Count";
            int currentCount = 0;
            if (missionEventInfo.ContainsKey(currentCountKey)) currentCount = missionEventInfo[currentCountKey].AsInt;
            // The text object's own name serves as its text key.
            this.ProgressCustomText.SetText(this.ProgressCustomText.name, currentCount);
        }

        // Old items are destroyed first so repeated emissions do not add duplicates.
        this.RewardContainer.DestroyAllChildren();
        for (int i = 0; i < missionEventSubTableInfo["Rewards"].AsArray.Count; i += 1)
        {
            var rewardItem = GameObject.Instantiate(this.MissionEventType008_RewardItemPrefab, this.RewardContainer).GetComponent<MissionEventType008_RewardItem>();
            // Each item receives its position i so it can pick its own reward from the shared
            // sub-table entry.
            rewardItem.Init(missionEventTableInfo["Index"].Value, missionEventSubTableInfo, i, missionEventInfo);
            rewardItem.SetActive(true);
        }
    }
}
