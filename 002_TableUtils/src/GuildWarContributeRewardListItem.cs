/*
 * Shows one row of the guild war contribution reward ranking: rank, member role, nickname, total
 * contribution with its percentage, three reward amounts, and a highlight on the player's own row.
 * Init stores the row JSON, fills all text at once, then requests the member's detail info to set
 * the master icon. That request is held in _disposable, which is disposed on the next Init and in
 * Clear (called from OnDisable). This way a late reply does not set the icon on a row that has
 * since been given another member.
 */
using SimpleJSON;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;


public class GuildWarContributeRewardListItem : TileListItemBase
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

    // 보상
    public GuildWarRewardInfoIcon MagicGem;
    public GuildWarRewardInfoIcon GuildPoint;
    public GuildWarRewardInfoIcon GuildToken;


    public CustomText ContributePoint;
    #endregion

    #region Fields

    /// <summary>
    /// Holds only the current icon request. It is replaced with a new instance on every Init.
    /// </summary>
    CompositeDisposable _disposable;

    JSONNode _jData;

    #endregion

    #region Fields - Data

    JSONNode _userDetailInfo;
    #endregion

    #region Unity Methods

    void OnDisable()
    {
        Clear();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// After Clear, _jData is null, so the row must be given data through Init again before
    /// UpdateUI can run.
    /// </summary>
    public override void Clear()
    {
        base.Clear();

        if (_disposable != null)
            _disposable.Dispose();

        _jData = null;
    }

    public void Init(JSONNode jData)
    {
        _jData = jData;

        UpdateUI();

        // Icon
        string nickname = (string)jData["Nickname"];

        // The previous request is disposed before a new one starts, so only the latest nickname's
        // reply reaches the icon.
        if (_disposable != null)
            _disposable.Dispose();
        _disposable = new CompositeDisposable();

        MonoBehaviourSingleton<DelayedRequestManager2>.Instance
            .GetFriendInfo_AsObservable(nickname, MyEnum.FriendInfoType.Detail, false)
            .TakeUntilDisable(this)
            .Subscribe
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
            ).AddTo(_disposable).AddTo(this);
    }
    #endregion

    #region Private Methods

    void UpdateUI()
    {
        // Rank
        int rank = _jData["_Rank"].AsInt;
        Util.SetRankText(rank, Rank1Text, Rank2Text, Rank3Text, RankDefaultText);

        // Basic
        GuildMemberInfo guildMemberInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GetGuildMemberInfo(_jData["Nickname"].Value);
        // A nickname not found in the current guild's member list shows the {GuildSecession} text
        // instead of a role.
        if (guildMemberInfo != null)
            GuildMemberRoleText.text = guildMemberInfo.RoleName;
        else
            GuildMemberRoleText.text = "{GuildSecession}"; // '탈퇴' 또는 '탈퇴 대기'

        NicknameText.text  = _jData["Nickname"].Value;

        // 공헌도 점수
        ContributePoint.SetText(Util.toGN((string)_jData["_TotalContribuetPoint"]) + "(" + _jData["_TotalContribuetPointRate"] + "%)");

        // 보상
        MagicGem.Init("MagicGem", string.Empty, Util.toGN(_jData["_MagicGem"].AsInt));
        GuildPoint.Init("GuildPoint", string.Empty, Util.toGN(_jData["_GuildPoint"].AsInt));
        GuildToken.Init("GuildToken", string.Empty, Util.toGN(_jData["_GuildToken"].AsInt));


        // 내 닉넴이면 백배경 출력
        SelectedBack.SetActive(_jData["Nickname"].Value == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value);
    }

    #endregion
}
