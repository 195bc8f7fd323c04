/*
 * A list row for one received raid party invite. SetData stores the nickname and accept callback,
 * then fills the icon, nickname, elapsed time and raid name from RaidManager's Accept entry. Awake
 * wires Accept to remove the invite, send a join request, and on response call the callback and
 * show the raid ready panel. Reject only removes the invite.
 */
using FluentTime;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UniRx;
using System;

public class RaidPartyInvitesReceiveListItem : CustomLayoutItem
{
  public PrefabAttacher MasterIconAttacher;
  public CustomText NicknameText;
  public CustomText LastTimeText;
  public CustomText RaidNameText;
  public ExtendButton AcceptButton;
  public ExtendButton RejectButton;
  private Action _onAccept;
  private string _nickname;

  private void Awake()
  {
    AcceptButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
    {
      // If the full-inventory check returns true, nothing happens and the invite stays listed.
      if (MyAccountInfo.Instance.ConfirmEquipmentInventoryFull())
      {
        return;
      }

      // The invite is removed before the join request is sent.
      RaidManager.Instance.RemoveRaidPartyInvite(MyEnum.RaidPartyInviteType.Accept, _nickname);

      HTTPNetworkManager.Instance.RaidJoin_AsObservable(_nickname).Subscribe(dataByRaidJoin =>
      {
        _onAccept?.Invoke();

        PanelLayerManager.Instance.ShowPanel(MyEnum.PanelType.RaidGameReady);
      });
    });

    RejectButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
    {
      RaidManager.Instance.RemoveRaidPartyInvite(MyEnum.RaidPartyInviteType.Accept, _nickname);
    });
  }

  public void Clear()
  {
    MasterIconAttacher.Get<MasterIcon>().SetActive(false);
    NicknameText.text = string.Empty;
  }

  public void SetData(JSONNode detail, Action onAccept)
  {
    _onAccept = onAccept;
    _nickname = detail["Nickname"].Value;
    MasterIconAttacher.Get<MasterIcon>().SetActive(true);
    MasterIconAttacher.Get<MasterIcon>().Init(detail["Nickname"].Value, detail["Level"].AsInt, detail["Icon"].Value, MyAuthInfo.Provider, true);
    NicknameText.text = _nickname;

    // If the nickname has no entry, this is the shared empty data with Act 0 and Step 0, which
    // still feeds the raid name lookup below.
    var raidData = RaidManager.Instance.GetInvitedDateTime(MyEnum.RaidPartyInviteType.Accept, _nickname);

    if (RaidManager.Instance.IsAleadyInvite(MyEnum.RaidPartyInviteType.Accept, _nickname))
    {
      LastTimeText.text = TimeManager.GetTimeGapStringFrom(raidData.At);
    }
    else
    {
      LastTimeText.text = string.Empty;
    }

    RaidNameText.text = RaidManager.GetRaidName(raidData.Act, raidData.Step);
  }
}
