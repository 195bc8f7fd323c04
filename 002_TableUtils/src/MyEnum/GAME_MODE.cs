namespace MyEnum
{
    public enum GAME_MODE
    {
        NONE,
        None = NONE,
        Tutorial,
        Campaign,
        Episode,
        Skirmish,
        Arena,
        RandomArena,
        Castle,
        MagicTower,
        Rampart,
        Jungle,
        Raid,
        GuildWar,
        Friend,
    }
}
