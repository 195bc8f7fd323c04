using System;
using SimpleJSON;

public class GuildMemberInfo
{
    public readonly string Nickname;
    public readonly string Role;
    public readonly MyEnum.GuildMemberRoleType RoleType;
    public readonly int ContributedGuildPoint;
    public readonly bool AttendedToday;
    public readonly bool AttendedYesterday;
    public readonly string CreatedAt;
    public JSONNode UserDetailInfo;
    public readonly JSONNode Data; // 서버가 보낸 길드원 정보 그대로

    public GuildMemberInfo(JSONNode jMember)
    {
        Data = jMember;
        Nickname = jMember["Nickname"].Value;
        Role = jMember["Role"].Value;
        MyEnum.GuildMemberRoleType roleType;
        RoleType = Enum.TryParse(Role, out roleType) ? roleType : MyEnum.GuildMemberRoleType.Member;
        ContributedGuildPoint = jMember["ContributedGuildPoint"].AsInt;
        AttendedToday = jMember["AttendedToday"].AsBool;
        AttendedYesterday = jMember["AttendedYesterday"].AsBool;
        CreatedAt = jMember["CreatedAt"].Value;
        UserDetailInfo = jMember.ContainsKey("UserDetail") ? jMember["UserDetail"] : null;
    }

    // 역할은 Master, ViceMaster, Member 순으로 권한이 높다.
    public bool IsRoleAuthorityMoreThan(MyEnum.GuildMemberRoleType roleType)
    {
        return RoleType <= roleType;
    }

    public string RoleName { get { return GetRoleName(Role); } }

    public static string GetRoleName(string role)
    {
        return "{GuildMemberRole_" + role + "}";
    }
}
