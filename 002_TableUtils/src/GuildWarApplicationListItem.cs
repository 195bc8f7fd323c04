/*
 * Shows one guild member as a row in the guild war application list, with a toggle that marks the
 * member as selected. SetData copies the member's details into the row and shows the toggle only
 * if the member's CreatedAt, in server time, is before the preparation start. UpdateDisplayedItem
 * then fetches the member's detail info in the background to fill the master icon and last-login
 * text. The toggle handler set up in Awake writes the choice back into the shared
 * GuildWarApplicationMember and calls the stored callback, so SetData must run before the toggle
 * can change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using SimpleJSON;

public class GuildWarApplicationListItem : CustomLayoutItem, IDisplayedListItem
{
    #region Serialize Fields

    public CustomText GuildMemberRoleText;

    public PrefabAttacher MasterIconAttacher;

    public CustomText NicknameText;

    public CustomText LastLoggedInAtText;

    public CustomText GuildPointText;

    public RawImage GuildAttendenceYesterdayImage;

    public RawImage GuildAttendenceImage;

    public Toggle CheckToggle;

    public CustomText CanApplyNextTimeText;
    #endregion

    #region Feilds

    public GuildMemberInfo GuildMemberInfo { get; private set; }
    public GuildWarApplicationPopup.GuildWarApplicationMember GuildWarApplicationMember { get; private set; }

    Action<GuildWarApplicationListItem> _onSelect;
    CompositeDisposable _disposable = new CompositeDisposable();

    #endregion

    #region Unity Events

    void Awake()
    {
        CheckToggle
            .onValueChanged
            .AsObservable()
            .TakeUntilDestroy(this)
            .Subscribe
            (
                _ =>
                {
                    // The selection is stored on the member object, not the row, so the choice
                    // stays with the member and not with this view.
                    GuildWarApplicationMember.Selected = CheckToggle.isOn;

                    if (_onSelect != null)
                        _onSelect(this);
                }
            );
    }

    void OnEnable()
    {
    }

    #endregion

    #region Public Methods

    public void SetData(GuildWarApplicationPopup.GuildWarApplicationMember guildWarApplicationMember, DateTime prepareStartAt, Action<GuildWarApplicationListItem> onSelect)
    {
        GuildWarApplicationMember = guildWarApplicationMember;
        GuildMemberInfo = GuildWarApplicationMember.GuildMemberInfo;
        // The callback is assigned before isOn is set below. Assigning isOn raises onValueChanged
        // when the value changes, which runs the Awake handler and calls _onSelect.
        _onSelect = onSelect;

        GuildMemberRoleText.text = GuildMemberInfo.RoleName;
        NicknameText.text = GuildMemberInfo.Nickname;
        CheckToggle.isOn = GuildWarApplicationMember.Selected;
        GuildAttendenceYesterdayImage.SetActive(GuildMemberInfo.AttendedYesterday);
        GuildAttendenceImage.SetActive(GuildMemberInfo.AttendedToday);
        GuildPointText.text = GuildMemberInfo.ContributedGuildPoint.ToString();

        // Example: a member created after prepareStartAt gets canApply false, so the toggle is
        // hidden and the "apply next time" text is shown instead.
        bool canApply = TimeManager.ConvertToServerTimeFromUtc(GuildMemberInfo.CreatedAt) < prepareStartAt;
        CheckToggle.SetActive(canApply);
        CanApplyNextTimeText.SetActive(!canApply);
    }

    public void UpdateDisplayedItem()
    {
        // The nickname is captured now so the error log in the callback can still name the member
        // if GuildMemberInfo is null by then.
        string nickname = GuildMemberInfo.Nickname;

        // The request ends when the row is disabled. It is also tracked in _disposable and tied to
        // this object's lifetime.
        MonoBehaviourSingleton<DelayedRequestManager2>.Instance
            .GetFriendInfo_AsObservable(GuildMemberInfo.Nickname, MyEnum.FriendInfoType.Detail, false)
            .TakeUntilDisable(this)
            .Subscribe
            (
                (data) =>
                {
                    // If the assignment throws, the catch logs which reference was null and the
                    // raw data, then rethrows the same exception.
                    try
                    {
                        GuildMemberInfo.UserDetailInfo = data;
                    }
                    catch (Exception)
                    {
                        if (GuildMemberInfo == null)
                            Debug.LogError("GuildMemberInfo == null / " + nickname);
                        else if (GuildMemberInfo.UserDetailInfo == null)
                            Debug.LogError("GuildMemberInfo.UserDetailInfo == null / " + nickname);

                        Debug.Log(data);
                        throw;
                    }

                    if (GuildMemberInfo == null)
                        return;

                    // The Level, Icon and LoggedInAt keys are read from the detail JSON just
                    // stored.
                    MasterIconAttacher.Get<MasterIcon>().Init(GuildMemberInfo.Nickname, GuildMemberInfo.UserDetailInfo["Level"].AsInt, GuildMemberInfo.UserDetailInfo["Icon"].Value, MyAuthInfo.Provider, true);
                    LastLoggedInAtText.text = TimeManager.GetConnectTimeGapStringFrom(GuildMemberInfo.UserDetailInfo["LoggedInAt"].Value);
                }
            )
            .AddTo(_disposable)
            .AddTo(this);
    }

    #endregion
}
