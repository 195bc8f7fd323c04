/*
 * Fills one row of the bid member list from a user JSON node, showing the player number, nickname,
 * host marker and bid state; Clear blanks the row.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class BidMemberListItem : MonoBehaviour
{
    public UnityEngine.UI.Image HostImage;
    public UnityEngine.UI.CustomText PlayerNumberText;
    public UnityEngine.UI.CustomText NicknameText;
    public UnityEngine.UI.CustomText BidStateText;

    public void SetData(int playerNumber, JSONNode user, string hostNickname, bool isBidEnded)
    {
        var nickname = user["Nickname"].Value;
        // The host is matched by nickname, so any user sharing the host's nickname also gets the
        // marker.
        HostImage.SetActive(nickname == hostNickname);
        // playerNumber is zero-based: 0 shows as P1 and takes the first colour.
        PlayerNumberText.text = string.Format("P{0}", playerNumber + 1);
        PlayerNumberText.color = ConstVar.RAID_PLAYER_COLORS[playerNumber];
        NicknameText.text = user["Nickname"].Value;
        NicknameText.color = ConstVar.RAID_PLAYER_COLORS[playerNumber];

        if (isBidEnded)
            BidStateText.SetText("{BidComplete}");
        else
        {
            // Before the bid ends, a missing BiddingSlot means the user is still choosing, a
            // negative slot means they gave up, and any other value means they have bid.
            if (user.ContainsKey("BiddingSlot"))
            {
                var biddingSlotIndex = user["BiddingSlot"].AsInt;
                if (biddingSlotIndex < 0)
                    BidStateText.SetText("{GiveUpToBid}");
                else
                    BidStateText.SetText("{BidComplete}");
            }
            else
                BidStateText.SetText("{Bidding}");
        }
    }

    public void Clear()
    {
        HostImage.SetActive(false);
        PlayerNumberText.text = string.Empty;
        NicknameText.text = string.Empty;
        BidStateText.text = string.Empty;
    }
}
