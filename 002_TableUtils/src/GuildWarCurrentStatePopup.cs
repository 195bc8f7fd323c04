/*
 * Shows the guild-war contribution board for the player's own guild. Members are ranked by attack
 * plus defence contribution. The current account's row is moved to the top but keeps its real rank
 * number. The board is rebuilt each time the popup is enabled once its data has been applied.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class GuildWarCurrentStatePopup : PopupBase
{
    /// <summary>
    /// Holds the row tiles; row i of the reordered member list is drawn into item i.
    /// </summary>
    public TileList TileList;
    public JSONArray _jDataArrray;

    protected override void ApplyData()
    {
        base.ApplyData();
    }

    /// <summary>
    /// Rebuilds the board on every enable, but only once _isApplyDataComplete is set.
    /// </summary>
    private void OnEnable()
    {
        if (_isApplyDataComplete == false)
            return;

        UpdateUI();
    }

    void UpdateUI()
    {
        var guildData = GuildWarManager.Instance.GetGuildData(GuildWarManager.Instance.MyGuildWarTeamType);
        List<int> ranks = new List<int>();

        // Highest combined total comes first; OrderByDescending is stable, so equal totals keep
        // their source order.
        var orderbyList = GuildWarManager.Instance.MyGuildMemberDatas.OrderByDescending(member => member["AttackContributePoint"].AsInt + member["DefenceContributePoint"].AsInt);
        List<JSONNode> jDataList = orderbyList.ToList();

        int myRank = -1;
        int ranking = 1;
        if (jDataList != null)
        {
            for (int i = 0; i < jDataList.Count; i++)
            {
                JSONNode data = jDataList[i];

                string nickName = data["Nickname"].Value;
                // The rank is the sorted position plus one, so tied totals still get distinct
                // ranks.
                ranks.Add(ranking);
                ranking += 1;

                // Matching is by nickname; if several rows share the account's nickname, the last
                // one wins.
                if (nickName == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value)
                {
                    myRank = i;
                }
            }
        }

        // Example: totals 80, 50 and 30 get ranks 1, 2 and 3. If the account is the 30 row (index
        // 2), the rows become 30, 80, 50 with ranks 3, 1, 2. When no row matches, the sorted order
        // stays.
        if (myRank != -1)
        {
            var data = jDataList[myRank];
            jDataList.RemoveAt(myRank);
            jDataList.Insert(0, data);
            var itemData = ranks[myRank];
            ranks.RemoveAt(myRank);
            ranks.Insert(0, itemData);
        }

        if (jDataList != null)
        {
            for (int i = 0; i < jDataList.Count; i++)
            {
                JSONNode data = jDataList[i];

                string nickName = data["Nickname"].Value;

                GuildWarCurrentStateListItem tile = TileList.GetItem<GuildWarCurrentStateListItem>(i);

                tile.SetData(ranks[i], data);
            }
        }
        TileList.UpdateLayout();
    }

}
