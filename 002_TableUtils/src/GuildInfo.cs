using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UniRx;

public class GuildInfo
{
    public readonly string GuildId;
    public string GuildName;
    public string Intro;
    public int GuildPoint;
    public int GuildWarGrade;
    public int GuildWarTrophy;
    public int MemberCount;
    public int Rank;
    public JSONNode Lifecycle = new JSONClass();
    public readonly Dictionary<string, GuildMemberInfo> Members = new Dictionary<string, GuildMemberInfo>();
    public readonly ReactiveProperty<bool> GuildInfoUpdated = new ReactiveProperty<bool>(false);

    public GuildInfo(string guildId)
    {
        GuildId = guildId;
    }

    public void SetData(JSONNode jGuildData)
    {
        GuildName = jGuildData["Name"].Value;
        Intro = jGuildData["Intro"].Value;
        GuildPoint = jGuildData["GuildPoint"].AsInt;
        GuildWarGrade = jGuildData["GuildWarGrade"].AsInt;
        GuildWarTrophy = jGuildData["GuildWarTrophy"].AsInt;
        Rank = jGuildData["Rank"].AsInt;
        Lifecycle = jGuildData["Lifecycle"];
        if (jGuildData.ContainsKey("Members"))
            SetMemberData(jGuildData["Members"].AsArray);
        else
            MemberCount = jGuildData["MemberCount"].AsInt;
        GuildInfoUpdated.SetValueAndForceNotify(true);
    }

    public void SetMemberData(JSONArray jMembers)
    {
        Members.Clear();
        foreach (JSONNode jMember in jMembers)
            Members[jMember["Nickname"].Value] = new GuildMemberInfo(jMember);
        MemberCount = Members.Count;
        GuildInfoUpdated.SetValueAndForceNotify(true);
    }

    public GuildMemberInfo GetGuildMemberInfo(string nickname)
    {
        GuildMemberInfo memberInfo;
        return Members.TryGetValue(nickname, out memberInfo) ? memberInfo : null;
    }

    public List<GuildMemberInfo> GetAllMemberInfo()
    {
        return Members.Values.ToList();
    }

    public List<GuildMemberInfo> GetAllMemberInfoByRole(MyEnum.GuildMemberRoleType roleType)
    {
        return Members.Values.Where(member => member.RoleType == roleType).ToList();
    }

    public GuildMemberInfo GetGuildMasterInfo()
    {
        return Members.Values.FirstOrDefault(member => member.RoleType == MyEnum.GuildMemberRoleType.Master) ?? new GuildMemberInfo(new JSONClass());
    }
}
