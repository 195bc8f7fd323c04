/*
 * Shows another guild's details in a popup with a guild info tab and a member list tab. The guild
 * id comes from the popup data. Each enable after that data is applied fetches the guild info,
 * waits for its next update, then requests the member list over HTTP and stores it on that info.
 * Each tab change and each finished member fetch shows only the selected tab's container and hides
 * the other. Member items are rebuilt only while the cached member list is null.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;
using UniRx;
using BestHTTP;

public class OtherGuildInfoPopup : PopupBase
{
    #region field
    public TabList2 TabList;
    public GuildInfo_ GuildInfo;
    public GuildMemberList_ GuildMemberList;
    [System.Serializable]
    public struct GuildInfo_
    {
        public GameObject Container;
        public CustomText GuildNameText;
        public CustomText GuildMasterNickText;
        public CustomText GuildMemberCountText;
        public CustomText GuildIntroduceText;
        public CustomText GuildPointText;
        public PrefabAttacher GuildMarkIconAttacher;
        public CustomText Rank1Text;
        public CustomText Rank2Text;
        public CustomText Rank3Text;
        public CustomText RankDefaultText;
        public PrefabAttacher GuildRankUpDownAttacher;

        public GameObject GuildWarInfoContainer;
        public PrefabAttacher GradeIconAttacher;
        public CustomText GuildWarGradeNameText;
        public CustomText GuildWarTrophy;
    }
    [System.Serializable]
    public struct GuildMemberList_
    {
        public GameObject Container;
        public CustomLayoutManager GuildMemberListLayout;
    }


    private string _guildId;
    private GuildInfo _guildInfo;
    private List<JSONNode> _guildMembers;
    #endregion

    #region function
    protected override void Awake()
    {
        base.Awake();

        // Tab order matters: index 0 fills the guild info branch in UpdateUI and every other index
        // falls to the member list branch.
        TabList.AddTabButtonData(new TabList2.TabButtonData("{GuildInfo}"));
        TabList.AddTabButtonData(new TabList2.TabButtonData("{GuildMemberInfo}"));

        TabList.Init();

        TabList.SelectTabButton(0, false);

        // Re-renders on each tab change; the subscription is dropped when the popup is destroyed.
        TabList.OnChanged.AsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            UpdateUI();
        }).AddTo(this);
    }

    protected override void ApplyData()
    {
        base.ApplyData();

        // The first data entry must be the guild id string; the cast throws if it holds another
        // type.
        _guildId = (string)_data[0];
    }

    void OnEnable()
    {
        ClearUI();

        GuildInfo.Container.SetActive(false);
        GuildMemberList.Container.SetActive(false);

        // If ApplyData has not run yet there is no guild id, so the popup stays cleared with both
        // containers hidden.
        if (_isApplyDataComplete == false)
            return;

        UpdateData();
    }

    void UpdateData()
    {
        _guildInfo = GuildInfoManager.GetGuildInfo(_guildId);

        // Skip(1) drops the first value the stream emits and Take(1) reacts only to the next one,
        // so the member request runs at most once per enable; disabling the popup cancels the
        // wait.
        _guildInfo.GuildInfoUpdated.Skip(1).Take(1).TakeUntilDisable(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/guild/" + _guildInfo.GuildId + "/member/list", HTTPMethods.Get, null, true)
            .Take(1).TakeUntilDisable(this).Subscribe(data =>
            {
                _guildInfo.SetMemberData(data.AsArray);
                // Resetting the cache makes the member tab rebuild its items from the fresh data
                // on the next UpdateUI.
                _guildMembers = null;

                // The UI is first filled only here, so until the member response arrives both
                // containers stay hidden.
                UpdateUI();
            }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError).AddTo(this);
        }).AddTo(this);
    }

    void ClearUI()
    {
        GuildInfo.GuildNameText.text = string.Empty;
        GuildInfo.GuildMasterNickText.text = string.Empty;
        GuildInfo.GuildMemberCountText.text = string.Empty;
        GuildInfo.GuildIntroduceText.text = string.Empty;
        GuildInfo.GuildPointText.text = string.Empty;

        GuildInfo.GuildMarkIconAttacher.Get<GuildMarkIcon>().Clear();
        GuildInfo.GuildRankUpDownAttacher.Get<RankUpDown>().Clear();
    }

    void UpdateUI()
    {
        GuildInfo.Container.SetActive(false);
        GuildMemberList.Container.SetActive(false);

        switch (TabList.SelectedButtonIndex)
        {
            case 0:
                GuildInfo.Container.SetActive(true);

                GuildInfo.GuildNameText.text = _guildInfo.GuildName;
                GuildInfo.GuildMasterNickText.text = _guildInfo.GetGuildMasterInfo().Nickname;
                GuildInfo.GuildMemberCountText.text = _guildInfo.MemberCount.ToString();
                // Shows the count against the configured maximum, e.g. 12 members with a
                // MaxGuildMemberCount of 30 gives "12/30".
                GuildInfo.GuildMemberCountText.text = string.Format("{0}/{1}", _guildInfo.MemberCount.ToString(), TableUtils.Tables.GuildConfigInfo.GetStr("MaxGuildMemberCount"));
                GuildInfo.GuildIntroduceText.text = _guildInfo.Intro;
                GuildInfo.GuildPointText.text = _guildInfo.GuildPoint.ToString();

                GuildInfo.GuildMarkIconAttacher.Get<GuildMarkIcon>().SetByGuildInfo(_guildInfo);

                Util.SetRankText(_guildInfo.Rank, GuildInfo.Rank1Text, GuildInfo.Rank2Text, GuildInfo.Rank3Text, GuildInfo.RankDefaultText);

                // War info is visible only when the GuildWar unlock condition passes, but the
                // grade fields below are filled either way.
                GuildInfo.GuildWarInfoContainer.SetActive(MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition("GuildWar"));

                // The grade row is looked up with the guild's war grade turned into a string key.
                JSONNode gradeInfo = TableUtils.Tables.GuildWarGradeInfo.Get(_guildInfo.GuildWarGrade.ToString());
                GuildInfo.GradeIconAttacher.Get<GradeIcon>().Init(gradeInfo);
                GuildInfo.GuildWarGradeNameText.text = gradeInfo["Name"].Value;
                GuildInfo.GuildWarTrophy.text = _guildInfo.GuildWarTrophy.toGN();
                break;
            default:
                GuildMemberList.Container.SetActive(true);

                // 길드원 정보를 받을 때마다 한번만 길드원 정보 리스트를 만든다. GC 줄이기용.
                if (_guildMembers == null)
                {
                    // Returns all previously created items to the layout before one item is taken
                    // per member, so items from an earlier fetch are not kept alongside the new
                    // ones.
                    GuildMemberList.GuildMemberListLayout.ReleaseAll();
                    // Keeps only each member's raw JSON data as the cache that marks the list as
                    // built.
                    _guildMembers = _guildInfo.GetAllMemberInfo().ConvertAll(member => member.Data);
                    for (int i = 0; i < _guildMembers.Count; i++)
                    {
                        JSONNode node = _guildMembers[i];

                        OtherGuildMemberListItem item = GuildMemberList.GuildMemberListLayout.Get<OtherGuildMemberListItem>();
                        item.SetData(node);
                    }
                }

                break;
        }
    }
    #endregion
}
