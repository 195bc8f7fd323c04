using System.Collections.Generic;

// 길드 정보 캐시: GuildId마다 하나의 GuildInfo.
public static class GuildInfoManager
{
    private static readonly Dictionary<string, GuildInfo> _guildInfos = new Dictionary<string, GuildInfo>();

    public static GuildInfo GetGuildInfo(string guildId, bool createIfNotExist = true)
    {
        GuildInfo guildInfo;
        if (!_guildInfos.TryGetValue(guildId, out guildInfo) && createIfNotExist)
            _guildInfos[guildId] = guildInfo = new GuildInfo(guildId);
        return guildInfo;
    }
}
