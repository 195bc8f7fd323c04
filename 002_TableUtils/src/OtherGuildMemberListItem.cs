/*
 * Fills one list row for another guild member. Role and nickname are set straight from the member
 * node, while level, icon and last-login time are filled in when the friend-detail request
 * returns.
 */
using SimpleJSON;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class OtherGuildMemberListItem : CustomLayoutItem
{
    public CustomText GuildMemberRoleText;
    public PrefabAttacher MasterIconAttacher;
    public CustomText NicknameText;
    public CustomText LastLoggedInAtText;

    protected override void Awake()
    {
        base.Awake();
    }

    void OnEnable()
    {
    }

    public void SetData(JSONNode guildMemberData)
    {
        var nickname = guildMemberData["Nickname"].Value;

        GuildMemberRoleText.text = GuildMemberInfo.GetRoleName(guildMemberData["Role"].Value);
        NicknameText.text = nickname;

        // TakeUntilDisable ends the subscription when the row is disabled, and AddTo ties it to
        // the object's lifetime. This keeps a late response from writing to a hidden or reused
        // row.
        MonoBehaviourSingleton<DelayedRequestManager2>.Instance.GetFriendInfo_AsObservable(nickname, MyEnum.FriendInfoType.Detail, false).TakeUntilDisable(this).Subscribe(data =>
        {
            MasterIconAttacher.Get<MasterIcon>().Init(nickname, data["Level"].AsInt, data["Icon"].Value, MyAuthInfo.Provider, true);
            LastLoggedInAtText.text = TimeManager.GetConnectTimeGapStringFrom(data["LoggedInAt"].Value);
        }).AddTo(this);
    }
}
