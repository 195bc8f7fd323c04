namespace MyEnum
{
    public enum PublicChatType
    {
        ChannelJoinResult,
        GetEquipmentByRandomEvolve,
        GetEquipmentBySomeWhere,
        GetEquipmentBySummon,
        GetHeroByComposite,
        GetHeroByEvolve,
        GetHeroBySomeWhere,
        GetHeroBySummon,
        GuildMessage,
        GuildTalk,
        Message,
        RollingNotice,
        Talk,
    }
}
