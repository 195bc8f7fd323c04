using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class SkirmishRankingListItem : MonoBehaviour
{
    public CustomText RankText;
    public CustomText NameText;
    public CustomText PointText;

    public int Rank { get; private set; }

    public void SetData(JSONNode data)
    {
        Rank = data["Rank"].AsInt;
        RankText.SetText("{NumberOfRank}", Rank);
        NameText.text = data.ContainsKey("GuildName") ? data["GuildName"].Value : data["Nickname"].Value;
        PointText.text = data["Point"].Value;
    }

    public void SetDataForFriend(JSONNode data)
    {
        SetData(data);
    }
}
