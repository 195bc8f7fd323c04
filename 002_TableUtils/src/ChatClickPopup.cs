/*
 * Popup for a nickname clicked in chat, offering that user's details, an invite to the caller's
 * raid party, or joining their public raid. ApplyData reads the nickname and a public-raid flag
 * from _data, and OnEnable does nothing until that has completed. On enable it requests the user's
 * detail info to fill the icon. It then decides each raid button's interactable state from
 * account, raid and battle state, and subscribes click handlers only for buttons that end up
 * enabled. Button subscriptions end on disable, so each enable rebuilds them against current
 * state.
 */
using SimpleJSON;
using UniRx;
using UnityEngine.UI;

public class ChatClickPopup : PopupBase
{
    string _nickname;
    bool _raidInvitePublic;
    public MasterIcon MasterIcon_;
    public ExtendButton UserDetailInfoButton;
    public ExtendButton RaidInviteButton;
    public ExtendButton RaidJoinButton;

    protected override void ApplyData()
    {
        base.ApplyData();
        // _data must hold the nickname string at index 0 and the public-invite bool at index 1;
        // the casts throw otherwise.
        _nickname = (string)_data[0];
        _raidInvitePublic = (bool)_data[1];
    }

    protected override void Awake()
    {
        base.Awake();
    }

    void OnEnable()
    {
        if (!_isApplyDataComplete)
        {
            return;
        }
        // This request lives until destroy, not disable, so a reply arriving after the popup is
        // hidden still updates the icon, and each enable starts a new request.
        MonoBehaviourSingleton<DelayedRequestManager2>.Instance.GetFriendInfo_AsObservable(_nickname, 
                                                                                           MyEnum.FriendInfoType.Detail)
                                                                .TakeUntilDestroy(this)
                                                                .Subscribe(fdi =>
                                                                {
                                                                    // The icon is only set when the reply has an "Icon"
                                                                    // key; Level is read with AsInt.
                                                                    if (fdi.ContainsKey("Icon"))
                                                                    {
                                                                        MasterIcon_.InitAsMercenary(_nickname, fdi["Level"].AsInt, fdi["Icon"].Value);
                                                                    }
                                                                });

        UserDetailInfoButton.OnClickAsObservable()
                            .TakeUntilDisable(this)
                            .Subscribe(_ =>
                            {
                                MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("MasterInfoPopup",
                                    "{MasterInfo}", new object[]{
                                        _nickname
                                    });
                            })
                            .AddTo(this);
        // Invite is offered only for another user and only while the invitable state is anything
        // other than NotInRaidRoom.
        RaidInviteButton.interactable = MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value != _nickname &&
                                        RaidManager.Instance.GetMyRaidPartyInvitableStateType(_nickname) != 
                                            MyEnum.RaidPartyInvitableStateType.RaidPartyInvitableStateType_NotInRaidRoom;
        if (RaidInviteButton.interactable)
        {
            RaidInviteButton.OnClickAsObservable()
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    // The state is read again at click time because it can change after the button
                    // was enabled.
                    MyEnum.RaidPartyInvitableStateType RaidPartyInvitableStateType_ = RaidManager.Instance.GetMyRaidPartyInvitableStateType(_nickname);
                    switch (RaidPartyInvitableStateType_)
                    {
                        case MyEnum.RaidPartyInvitableStateType.RaidPartyInvitableStateType_InRaidRoom_Invitable:
                            // The button is disabled before sending so repeated clicks do not
                            // resend; it is set again on the next enable. On success a Request
                            // invite is recorded for the nickname.
                            RaidInviteButton.interactable = false;
                            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.RaidMemberRequest_AsObservable(_nickname)
                                                            .Subscribe(data => {
                                                                RaidManager.Instance.AddRaidPartyInvite(
                                                                                        MyEnum.RaidPartyInviteType.Request,
                                                                                        _nickname);
                                                            });
                            break;
                        case MyEnum.RaidPartyInvitableStateType.RaidPartyInvitableStateType_InRaidRoom_AleadyInvitedTargetUser:
                            // Already invited: the message for this state is filled with the
                            // nickname and the time since that invite was sent.
                            RaidManager.RaidInviteData invitedDateTime = RaidManager.Instance
                                                                                    .GetInvitedDateTime(
                                                                                        MyEnum.RaidPartyInviteType.Request,
                                                                                        _nickname);
                            // The message key is found by using the enum's integer value as an
                            // index into ConstVar.RaidPartyInvitableStateTypeAsString.
                            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage(
                                ConstVar.RaidPartyInvitableStateTypeAsString[(int)RaidPartyInvitableStateType_],
                                _nickname, TimeManager.GetTimeGapStringFrom(invitedDateTime.At));
                            break;
                        default:
                            // Every other state shows its message without arguments.
                            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage(
                                    ConstVar.RaidPartyInvitableStateTypeAsString[(int)RaidPartyInvitableStateType_]);
                            break;
                    }
                })
                .AddTo(this);
        }
        // Joining requires a public invite, another user, not being in a raid party already, no
        // recent kick by this host, and no Battle_Panel_Play instance.
        RaidJoinButton.interactable = _raidInvitePublic &&
                                      _nickname != MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value &&
                                      !RaidManager.Instance.AmIInRaidParty() &&
                                      !RaidManager.Instance.CheckIfHostKickedMeInLastXSeconds(_nickname) &&
                                      !MonoBehaviourSingleton<Battle_Panel_Play>.IsCreated();
        if (RaidJoinButton.interactable)
        {
            RaidJoinButton.OnClickAsObservable()
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    // If the raid mode is still locked, the click does nothing further here.
                    if (MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition(
                            MyEnum.GAME_MODE.Raid.ToString(), true))
                    {
                        // Runs only after the user confirms; a successful join closes this popup
                        // and then shows the raid ready panel.
                        var okProcess = new System.Action(() =>
                        {
                            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.RaidJoin_AsObservable(_nickname)
                                                            .Subscribe(dataByRaidJoin =>
                                                            {
                                                                ClosePopup();
                                                                MonoBehaviourSingleton<PanelLayerManager>
                                                                    .Instance.ShowPanel(
                                                                        MyEnum.PanelType
                                                                            .RaidGameReady);
                                                            });
                        });
                        // The cancel action is null, and the nickname is passed as the message
                        // argument.
                        MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("InviteRaidPublic_JoinConfirm", okProcess, null, _nickname);
                    }
                })
                .AddTo(this);
        }
    }
}
