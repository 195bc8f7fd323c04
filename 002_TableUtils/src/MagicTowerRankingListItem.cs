// A magic tower ranking row: shows a rank, a name and points as a guild ranking row does.
public class MagicTowerRankingListItem : GuildRankingListItem
{
}
