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

    // 서버는 바뀐 값만 보내기도 한다: 받은 키만 갱신.
    public void SetData(JSONNode jGuildData)
    {
        if (jGuildData.ContainsKey("Name")) GuildName = jGuildData["Name"].Value;
        if (jGuildData.ContainsKey("Intro")) Intro = jGuildData["Intro"].Value;
        if (jGuildData.ContainsKey("GuildPoint")) GuildPoint = jGuildData["GuildPoint"].AsInt;
        if (jGuildData.ContainsKey("GuildWarGrade")) GuildWarGrade = jGuildData["GuildWarGrade"].AsInt;
        if (jGuildData.ContainsKey("GuildWarTrophy")) GuildWarTrophy = jGuildData["GuildWarTrophy"].AsInt;
        if (jGuildData.ContainsKey("Rank")) Rank = jGuildData["Rank"].AsInt;
        if (jGuildData.ContainsKey("Lifecycle")) Lifecycle = jGuildData["Lifecycle"];
        if (jGuildData.ContainsKey("Members"))
            SetMemberData(jGuildData["Members"].AsArray);
        else if (jGuildData.ContainsKey("MemberCount"))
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
