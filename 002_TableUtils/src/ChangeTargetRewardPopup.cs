using System;
using System.Linq;
using UniRx;
using UnityEngine;

// 목표 보상 변경 팝업: 랜덤 박스가 주는 보상마다 하나, 고른 보상(최대 반복 횟수만큼)을 콜백으로 넘기고 닫는다.
public class ChangeTargetRewardPopup : PopupBase
{
    public Transform Content;
    public TargetRewardListItem TargetRewardListItemPrefab;

    private TableUtils.Reward _targetReward;
    private Action<TableUtils.Reward> _callBack;

    protected override void ApplyData()
    {
        base.ApplyData();

        _targetReward = (TableUtils.Reward)_data[0];
        _callBack = (Action<TableUtils.Reward>)_data[1];
    }

    void OnEnable()
    {
        if (_isApplyDataComplete == false)
            return;

        Content.DestroyAllChildren();
        int repeatMaxCount = TableUtils.Tables.UserConfigInfo.GetInt("CampaignRepeatMaxCount");
        var rewards = TableUtils.Tables.RandomBoxPropertyInfo.GetTable().Childs
            .GroupBy(p => p["PropertyType"].Value + "^" + p["PropertyIndex"].Value)
            .Select(group => new TableUtils.Reward(group.First()["PropertyType"].Value, group.First()["PropertyIndex"].Value, group.Max(p => p["PropertyCount"].AsInt) * repeatMaxCount));

        foreach (TableUtils.Reward reward in rewards)
        {
            TargetRewardListItem item = Instantiate(TargetRewardListItemPrefab, Content);
            item.RewardIcon.InitByReward(reward);
            item.Selected.SetActive(_targetReward != null && _targetReward.Type == reward.Type && _targetReward.Index == reward.Index);
            item.SelectButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            {
                _callBack(reward);
                ClosePopup();
            });
        }
    }
}
