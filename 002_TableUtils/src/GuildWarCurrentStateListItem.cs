/*
 * Shows one member's row in the guild war current-standings list: rank, role, nickname, total,
 * attack and defence contribution, attack team count, and master icon. SetData takes the rank from
 * the caller rather than the JSON, stores both, and rebuilds the whole row. The icon is filled
 * later from a friend-info request that ends when the row is disabled.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class GuildWarCurrentStateListItem : TileListItemBase
{
    #region Serialize Fields

    public Image SelectedBack;

    public CustomText GuildMemberRoleText;

    public PrefabAttacher MasterIconAttacher;

    public CustomText NicknameText;

    public CustomText Rank1Text;
    public CustomText Rank2Text;
    public CustomText Rank3Text;
    public CustomText RankDefaultText;

    public CustomText AttackTeamCountText;

    public CustomText ContributePointText;
    public CustomText AttackContributePointText;
    public CustomText DefenseContributePointText;
    #endregion

    #region Fields - Extra

    int _rank;
    JSONNode _jData;
    #endregion

    #region Fields - Data

    JSONNode _userDetailInfo;
    #endregion

    #region Methods - UnityMethods

    void Awake()
    {
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        Clear();
    }

    #endregion

    #region Public Methods

    public override void Clear()
    {
        base.Clear();
    }

    public void SetData(int rank, JSONNode jData)
    {
        _rank = rank;
        _jData = jData;

        UpdateUI();
    }
    #endregion

    #region Private Methods

    void UpdateUI()
    {
        string nickname = (string)_jData["Nickname"];
        GuildMemberInfo guildMemberInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GetGuildMemberInfo(nickname);

        // The background highlight is shown only on the row whose nickname matches the logged-in
        // account.
        SelectedBack.SetActive(nickname == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value);

        NicknameText.text = nickname;

        // '탈퇴' 또는 '탈퇴 대기'
        if (guildMemberInfo == null)
            GuildMemberRoleText.text = "{GuildSecession}";
        else
            GuildMemberRoleText.text = guildMemberInfo.RoleName;

        // Rank
        Util.SetRankText(_rank, Rank1Text, Rank2Text, Rank3Text, RankDefaultText);

        // 전체 공헌도 점수
        ContributePointText.text = (_jData["AttackContributePoint"].AsInt + _jData["DefenceContributePoint"].AsInt).ToString();
        // 공격 공헌도 점수
        AttackContributePointText.SetText("{GuildWar_NumberOfAttackContributePoint}", _jData["AttackContributePoint"].Value);
        // 방어 공헌도 점수
        DefenseContributePointText.SetText("{GuildWar_NumberOfDefenceContributePoint}", _jData["DefenceContributePoint"].Value);
        // 공격 팀 수
        int attackTeamCount = GuildWarManager.Instance.MyGuildAttackTeams_ByNickname[nickname].Count;
        AttackTeamCountText.SetText("{GuildWar_NumberOfAttackTeam}", attackTeamCount, _jData["StartTeamCount"].Value);

        // 아이콘
        MonoBehaviourSingleton<DelayedRequestManager2>.Instance.GetFriendInfo_AsObservable(nickname, MyEnum.FriendInfoType.Detail, false).TakeUntilDisable(this).Subscribe
        (
            (data) =>
            {
                _userDetailInfo = data;

                MasterIconAttacher.Get<MasterIcon>()
                                  .Init(
                                           nickname,
                                           _userDetailInfo["Level"].AsInt,
                                           _userDetailInfo["Icon"].Value,
                                           MyAuthInfo.Provider,
                                           true);
            }
        ).AddTo(this);
    }
    #endregion
}
