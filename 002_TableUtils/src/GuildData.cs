using SimpleJSON;

// 길드전 한 편의 길드 정보 (GuildWarManager.GetGuildData 의 문서)
public class GuildData
{
    public readonly JSONNode Data;

    private GuildData(JSONNode jData)
    {
        Data = jData;
    }

    public static implicit operator GuildData(JSONNode jData)
    {
        return jData == null ? null : new GuildData(jData);
    }
}
