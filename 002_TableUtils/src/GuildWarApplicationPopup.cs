/*
 * Shows a guild war application popup: it lists every guild member, lets the user sort and tick
 * members, and sends the ticked nicknames as the guild's war entry. Awake reads the min and max
 * member counts from the config table, wraps each member with an unticked flag, fills the sort
 * dropdown and subscribes the dropdown, the toggle and the apply button. OnEnable redraws the list
 * and starts a countdown to the deadline that ticks every second. UpdateUI re-sorts the shared
 * member list and rebuilds the rows, and ticks a member's row counts against the same list.
 * Selection counts and the apply request are all worked out from the wrappers' Selected flags.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class GuildWarApplicationPopup : PopupBase
{
    /// <summary>
    /// Pairs a member with its ticked state. Each row gets this object, and the counts, the limit
    /// check and the submitted nickname list all read Selected.
    /// </summary>
    public class GuildWarApplicationMember
    {
        public GuildMemberInfo GuildMemberInfo;

        public bool Selected;

        public GuildWarApplicationMember(GuildMemberInfo guildMemberInfo, bool selected)
        {
            this.GuildMemberInfo = guildMemberInfo;

            this.Selected = selected;
        }
    }

    /// <summary>
    /// Links a translated dropdown label to its sort type. Awake fills these in the same loop as
    /// the dropdown options, so index i in the array matches dropdown option i.
    /// </summary>
    private class GuildMemberSortDropdownDataProvider
    {
        public string Label { get; private set; }

        public MyEnum.GuildMemberSortType GuildMemberSortType { get; private set; }

        public GuildMemberSortDropdownDataProvider(string label, MyEnum.GuildMemberSortType guildMemberSortType)
        {
            this.Label = label;

            this.GuildMemberSortType = guildMemberSortType;
        }
    }

    public CustomText GuildWarApplicationDescText;

    public Dropdown GuildMemberSortDropdown;

    public ToggleButton GuildMemberSortToggleButton;

    public DisplayedLayout GuildMemberDisplayedLayout;

    public CustomText SelectedGuildMemberCountText;

    public CustomText LeftTimeToApplicationDeadlineText;

    public ExtendButton ApplyButton;

    /// <summary>
    /// Read once in Awake from GuildWarConfigInfo. Apply is only enabled when at least this many
    /// members are ticked.
    /// </summary>
    private int _minGuildWarMemberCount;

    /// <summary>
    /// Read once in Awake. A tick that pushes the count above this is undone in
    /// OnSelectGuildWarApplicationMember.
    /// </summary>
    private int _maxGuildWarMemberCount;

    /// <summary>
    /// UpdateUI replaces this list with a sorted copy, but it keeps the same wrapper objects, so
    /// the Selected flags survive each re-sort.
    /// </summary>
    private List<GuildWarApplicationMember> _guildWarApplicationMembers = new List<GuildWarApplicationMember>();

    private GuildMemberSortDropdownDataProvider[] _guildMemberSortDropdownDataProviders;

    /// <summary>
    /// Makes sure the members who already applied are ticked only on the first UpdateUI that gets
    /// past the guard, so later redraws never overwrite the user's own choices.
    /// </summary>
    private bool _isAppliedMembersSelected;

    private void Awake()
    {
        base.Awake();

        _minGuildWarMemberCount = TableUtils.Tables.GuildWarConfigInfo.GetInt("MinGuildWarMemberCount");

        _maxGuildWarMemberCount = TableUtils.Tables.GuildWarConfigInfo.GetInt("MaxGuildWarMemberCount");

        GuildWarApplicationDescText.SetText("{GuildWar_ApplicationDesc}", _minGuildWarMemberCount);

        // Takes the guild's member list as it is at Awake, with every member unticked. Members who
        // already applied are ticked later, in UpdateUI.
        _guildWarApplicationMembers = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GetAllMemberInfo().Select(guildMemberInfo => new GuildWarApplicationMember(guildMemberInfo, false)).ToList();

        _guildMemberSortDropdownDataProviders = new GuildMemberSortDropdownDataProvider[ConstVar.GuildMemberSortTypes.Length];

        for (var i = 0; i < ConstVar.GuildMemberSortTypes.Length; ++i)
        {
            var guildMemberSortType = ConstVar.GuildMemberSortTypes[i];

            // The display name is looked up by sort type, not by index, and then run through
            // translation formatting.
            var label = Util.FormatTranslationString(ConstVar.GuildMemberSortTypeNames[guildMemberSortType]);

            _guildMemberSortDropdownDataProviders[i] = new GuildMemberSortDropdownDataProvider(label, guildMemberSortType);

            GuildMemberSortDropdown.options.Add(new Dropdown.OptionData(label));
        }

        GuildMemberSortDropdown.value = -1;
        // Each change of sort field re-sorts and rebuilds the whole list. The subscription ends
        // when the popup is destroyed.
        GuildMemberSortDropdown.onValueChanged.AsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            UpdateUI();
        });

        GuildMemberSortToggleButton.IsOn = false;
        GuildMemberSortToggleButton.OnChanged.AsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            UpdateUI();
        });

        // The ticked count is taken at click time and passed as the format argument of the confirm
        // message. The nickname list is only built once the user confirms.
        ApplyButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            var selectedMembersCount = _guildWarApplicationMembers.Count(_guildWarApplicationMember => _guildWarApplicationMember.Selected);

            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("GuildWar_ApplicationConfirmDesc", () =>
            {
                var guildMembersNickname = _guildWarApplicationMembers.FindAll(guildWarApplicationMember => guildWarApplicationMember.Selected).Select(guildWarApplicationMember => guildWarApplicationMember.GuildMemberInfo.Nickname).ToList();

                // When the join request succeeds, the guild data is fetched again, a completion
                // message is shown and the popup closes.
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GuildWarMatchJoin_AsObservable(guildMembersNickname).Subscribe(data =>
                {
                    // 데이터 업데이트
                    MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GetGuild_AsObservable().Subscribe();

                    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("GuildWar_ApplicationCompleted");

                    ClosePopup();
                });
            }, null, selectedMembersCount);
        });
    }

    protected override void ApplyData()
    {
        base.ApplyData();
    }

    private void OnEnable()
    {
        UpdateUI();

        // StartWith(-1) shows the remaining time at once rather than after the first second.
        // TakeUntilDisable ends the timer on disable, so each OnEnable starts one fresh timer and
        // timers don't stack up.
        Observable.Interval(TimeSpan.FromSeconds(1)).StartWith(-1).TakeUntilDisable(this).Subscribe(data =>
        {
            UpdateLeftTimeToApplicationDeadline(data);
        }).AddTo(this);
    }

    /// <summary>
    /// Does nothing until the inherited _isApplyDataComplete flag is true. This covers the calls
    /// from OnEnable and from the subscriptions before the data is ready.
    /// </summary>
    private void UpdateUI()
    {
        if (!_isApplyDataComplete)
        {
            return;
        }

        var guildInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value;

        // Uses the dropdown's current value as the index into the provider array, which relies on
        // the two sharing the same order.
        var guildMemberSortDropdownDataProvider = _guildMemberSortDropdownDataProviders[GuildMemberSortDropdown.value];

        // The toggle means different things per field. For Role, toggle on sorts descending. For
        // every other field, toggle on sorts ascending, so Nickname with the toggle on gives A to
        // Z. A sort type with no case leaves the current order as it is.
        switch (guildMemberSortDropdownDataProvider.GuildMemberSortType)
        {
            case MyEnum.GuildMemberSortType.Role:
                {
                    if (GuildMemberSortToggleButton.IsOn)
                    {
                        _guildWarApplicationMembers = _guildWarApplicationMembers.OrderByDescending(guildWarApplicationMember => guildWarApplicationMember.GuildMemberInfo.RoleType).ToList();
                    }
                    else
                    {
                        _guildWarApplicationMembers = _guildWarApplicationMembers.OrderBy(guildWarApplicationMember => guildWarApplicationMember.GuildMemberInfo.RoleType).ToList();
                    }
                }
                break;
            case MyEnum.GuildMemberSortType.Nickname:
                {
                    if (GuildMemberSortToggleButton.IsOn)
                    {
                        _guildWarApplicationMembers = _guildWarApplicationMembers.OrderBy(guildWarApplicationMember => guildWarApplicationMember.GuildMemberInfo.Nickname).ToList();
                    }
                    else
                    {
                        _guildWarApplicationMembers = _guildWarApplicationMembers.OrderByDescending(guildWarApplicationMember => guildWarApplicationMember.GuildMemberInfo.Nickname).ToList();
                    }
                }
                break;
            case MyEnum.GuildMemberSortType.AttendedToday:
                {
                    if (GuildMemberSortToggleButton.IsOn)
                    {
                        _guildWarApplicationMembers = _guildWarApplicationMembers.OrderBy(guildWarApplicationMember => guildWarApplicationMember.GuildMemberInfo.AttendedToday).ToList();
                    }
                    else
                    {
                        _guildWarApplicationMembers = _guildWarApplicationMembers.OrderByDescending(guildWarApplicationMember => guildWarApplicationMember.GuildMemberInfo.AttendedToday).ToList();
                    }
                }
                break;
            case MyEnum.GuildMemberSortType.AttendedYesterday:
                {
                    if (GuildMemberSortToggleButton.IsOn)
                    {
                        _guildWarApplicationMembers = _guildWarApplicationMembers.OrderBy(guildWarApplicationMember => guildWarApplicationMember.GuildMemberInfo.AttendedYesterday).ToList();
                    }
                    else
                    {
                        _guildWarApplicationMembers = _guildWarApplicationMembers.OrderByDescending(guildWarApplicationMember => guildWarApplicationMember.GuildMemberInfo.AttendedYesterday).ToList();
                    }
                }
                break;
            case MyEnum.GuildMemberSortType.ContributedGuildPoint:
                {
                    if (GuildMemberSortToggleButton.IsOn)
                    {
                        _guildWarApplicationMembers = _guildWarApplicationMembers.OrderBy(guildWarApplicationMember => guildWarApplicationMember.GuildMemberInfo.ContributedGuildPoint).ToList();
                    }
                    else
                    {
                        _guildWarApplicationMembers = _guildWarApplicationMembers.OrderByDescending(guildWarApplicationMember => guildWarApplicationMember.GuildMemberInfo.ContributedGuildPoint).ToList();
                    }
                }
                break;
            default:
                break;
        }

        // The start time of the Prepare phase is passed to every row's SetData.
        var guildWarPrepareStartAt = GuildWarManager.Instance.GetGuildWarStateBy(MyEnum.GuildWarStateType.Prepare).StartAt;

        // 이미 신청한 경우기존 신청한 멤버를 선택해서 표시
        var selectedGuildMemberNicknames = new HashSet<string>(GuildWarManager.Instance.GuildWarResultData.Value.Members.Select(j => j["Nickname"].Value).ToList());

        // Returns all existing rows before they are rebuilt in the new sorted order.
        GuildMemberDisplayedLayout.ReleaseAll();

        for (var i = 0; i < _guildWarApplicationMembers.Count; ++i)
        {
            var guildWarApplicationMember = _guildWarApplicationMembers[i];

            var guildWarApplicationListItem = GuildMemberDisplayedLayout.Get<GuildWarApplicationListItem>();

            guildWarApplicationListItem.SetData(guildWarApplicationMember, guildWarPrepareStartAt, OnSelectGuildWarApplicationMember);

            // Ticks the row only on the first pass, only if the member's nickname is among the
            // nicknames in the war result data, and only if the row's toggle is active and
            // enabled.
            if (!_isAppliedMembersSelected && selectedGuildMemberNicknames.Contains(guildWarApplicationMember.GuildMemberInfo.Nickname) && guildWarApplicationListItem.CheckToggle.isActiveAndEnabled)
            {
                guildWarApplicationListItem.CheckToggle.isOn = true;
            }
        }

        // Set even when no nickname matched, so the pre-selection is tried only once per popup
        // instance.
        _isAppliedMembersSelected = true;

        GuildMemberDisplayedLayout.UpdateDisplayedItems();

        // Runs after UpdateDisplayedItems so that the layout sizes match the rebuilt rows in the
        // same frame.
        GuildMemberDisplayedLayout.ForceRebuildLayoutImmediate();

        UpdateSelectedGuildMemberCount();
    }

    /// <summary>
    /// Called by a row after its selection changes. If the row is now ticked and the total goes
    /// over the maximum, the tick is undone on both the toggle and the flag. With a maximum of 10,
    /// ticking an 11th member counts 11, which is more than 10, so it is reverted and the count
    /// shown stays 10.
    /// </summary>
    private void OnSelectGuildWarApplicationMember(GuildWarApplicationListItem guildWarApplicationListItem)
    {
        var selectedMembersCount = _guildWarApplicationMembers.Count(_guildWarApplicationMember => _guildWarApplicationMember.Selected);

        // 최대 가능인원 초과할 경우
        if (guildWarApplicationListItem.GuildWarApplicationMember.Selected && selectedMembersCount > _maxGuildWarMemberCount)
        {
            guildWarApplicationListItem.CheckToggle.isOn = false;
            guildWarApplicationListItem.GuildWarApplicationMember.Selected = false;

            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("GuildWar_ApplicationMemberCountLimit", _maxGuildWarMemberCount);
        }

        UpdateSelectedGuildMemberCount();
    }

    /// <summary>
    /// Refreshes the "selected / max" label and sets whether Apply can be used. With a minimum of
    /// 5, four ticked members leave Apply disabled and five enable it. The maximum in the label is
    /// read again from the table, not from the cached field.
    /// </summary>
    private void UpdateSelectedGuildMemberCount()
    {
        var selectedMembersCount = _guildWarApplicationMembers.Count(_guildWarApplicationMember => _guildWarApplicationMember.Selected);

        SelectedGuildMemberCountText.SetText("{GuildWar_SelectedMemberCount}", selectedMembersCount, TableUtils.Tables.GuildWarConfigInfo.GetInt("MaxGuildWarMemberCount"));

        ApplyButton.interactable = selectedMembersCount >= _minGuildWarMemberCount;
    }

    /// <summary>
    /// Re-reads the current war state on every tick and shows the time left until its EndAt, as
    /// days, hours and minutes.
    /// </summary>
    private void UpdateLeftTimeToApplicationDeadline(long data)
    {
        var guildWarState = GuildWarManager.Instance.GuildWarState.Value;

        LeftTimeToApplicationDeadlineText.SetText("{GuildWar_LeftTimeToGuildWarDeadline}", TimeManager.GetLeftTimeInFormatToDayHHMM(guildWarState.EndAt));
    }
}
