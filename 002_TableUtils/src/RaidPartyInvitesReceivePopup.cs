/*
 * Lists the entries of RaidManager's RaidPartyAccepts in a popup and rebuilds the list whenever
 * that value emits while the popup is enabled. Each rebuild releases the old items, orders entries
 * by At and fills each item once friend detail for its key arrives.
 */
using System.Linq;
using UnityEngine;
using UniRx;

public class RaidPartyInvitesReceivePopup : PopupBase
{
    public CustomLayoutManager RaidPartyInvitesCustomLayoutManager;

    protected override void ApplyData()
    {
        base.ApplyData();
    }

    void OnEnable()
    {
        // The subscription ends on disable, so each enable subscribes again.
        RaidManager.Instance.RaidPartyAccepts
            .TakeUntilDisable(this)
            .Subscribe(_ => UpdateUI())
            .AddTo(this);
    }

    void OnDestroy()
    {
        // The flag is cleared only when the popup is destroyed, not on disable.
        RaidManager.Instance.IsNewRaidPartyAccept.Value = false;
    }

    void UpdateUI()
    {
        var popup = gameObject.GetComponent<RaidPartyInvitesReceivePopup>();

        // Clear
        RaidPartyInvitesCustomLayoutManager.ReleaseAll();

        // Sort
        var list = RaidManager.Instance.RaidPartyAccepts.Value.OrderBy(kv => kv.Value.At).ToList();
        foreach (var kv in list)
        {
            var listItem = RaidPartyInvitesCustomLayoutManager.Get<RaidPartyInvitesReceiveListItem>(true);
            listItem.Clear();

            // request
            MonoBehaviourSingleton<DelayedRequestManager2>.Instance.GetFriendInfo_AsObservable(kv.Key, MyEnum.FriendInfoType.Detail, false)
                .TakeUntilDisable(this)
                .Subscribe(detail =>
                {
                    // Items are filled as replies arrive, in any order, with a callback that
                    // closes this popup.
                    listItem.SetData(detail, () => popup.ClosePopup());
                })
                .AddTo(this);
        }
    }

}
