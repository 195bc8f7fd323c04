using System.Collections.Generic;
using BestHTTP;
using UniRx;

// 길드 정보 캐시: GuildId마다 하나의 GuildInfo. 찾을 때마다 서버에 그 길드를 요청해 갱신한다(GuildInfoUpdated).
public static class GuildInfoManager
{
    private static readonly Dictionary<string, GuildInfo> _guildInfos = new Dictionary<string, GuildInfo>();

    public static GuildInfo GetGuildInfo(string guildId, bool createIfNotExist = true)
    {
        GuildInfo guildInfo;
        if (!_guildInfos.TryGetValue(guildId, out guildInfo) && createIfNotExist)
            _guildInfos[guildId] = guildInfo = new GuildInfo(guildId);
        if (guildInfo != null && !string.IsNullOrEmpty(guildId))
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/guild/" + guildId, HTTPMethods.Get, null, false, true, false)
                .Subscribe(guildInfo.SetData);
        return guildInfo;
    }
}
