/*
 * Labels one team block in the guild war team setup and gives its slots contiguous global indices.
 */
using UnityEngine;
using UnityEngine.Purchasing.MiniJSON;
using UnityEngine.UI;

public class GuildWarTeamListItem : MonoBehaviour
{
    public UnityEngine.UI.CustomText TeamNameText;
    public Transform SlotContainer;
    public GuildWarEmptySlot[] GuildWarEmptySlots;

    private int _teamIndex;

    public void Init(int teamIndex)
    {
        _teamIndex = teamIndex;

        TeamNameText.SetText("{GuildWar_TeamName}", teamIndex + 1);

        int uiEmptySlotCount = GuildWarEmptySlots.Length;
        // Slots are numbered across teams: with 4 slots per team, team index 2 gets slots 8 to 11
        // and is labelled 3.
        int startSlotIndex = uiEmptySlotCount * teamIndex;
        for (int i = 0; i < uiEmptySlotCount; i++)
        {
            GuildWarEmptySlot guildWarEmptySlot = GuildWarEmptySlots[i];
            guildWarEmptySlot.Init(startSlotIndex + i, true);
        }
    }

    public bool IsEmptyAllSlot()
    {
        // An AND over every slot, so a single filled slot gives false and a team with no slots
        // gives true.
        bool isEmpt = true;
        for (int i = 0; i < GuildWarEmptySlots.Length; i++)
        {
            GuildWarEmptySlot guildWarEmptySlot = GuildWarEmptySlots[i];
            isEmpt &= guildWarEmptySlot.IsEmpty();
        }

        return isEmpt;
    }
}
