using SimpleJSON;

// A skirmish ranking row: shows a rank, a name and points as a guild ranking row does.
public class SkirmishRankingListItem : GuildRankingListItem
{
    public void SetDataForFriend(JSONNode data)
    {
        SetData(data);
    }
}
