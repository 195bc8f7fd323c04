/*
 * Fills a tile list with one chat macro item for each row of the chat macro table. Each item shows
 * the player's saved macro for that slot, or the row's translated description when no macro is
 * saved. Items are only filled after ApplyData has completed, and each gets a callback that closes
 * this popup.
 */
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChatMacroPopup : PopupBase
{
    public GameObject PrefabContainer;
    public TileList TileList;

    protected override void Awake()
    {
        base.Awake();

        PrefabContainer.SetActive(false);
    }

    protected override void ApplyData()
    {
        base.ApplyData();
    }

    void OnEnable()
    {
        if (!_isApplyDataComplete)
        {
            return;
        }

        System.Action closePopup = () => { ClosePopup(); };

        List<JSONNode> ChatMacroInfomation = TableUtils.Tables.ChatMacroInfo.GetTable().Childs.ToList();
        foreach (JSONNode iter in ChatMacroInfomation)
        {
            int Slot = iter["Slot"].AsInt;
            string Message = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetChatMacro(Slot);
            // The tile index is the row's Slot value, not its position in the table.
            ChatMacroItem Item = TileList.GetItem<ChatMacroItem>(Slot);
            // Null means no saved macro; a saved empty string is shown as it is.
            if (Message == null)
            {
                string Description = CustomText.translateText(iter["Description"].Value);
                // An empty translation falls back to blank text.
                if (!string.IsNullOrEmpty(Description))
                {
                    Item.Init(Slot, Description, closePopup);
                }
                else
                {
                    Item.Init(Slot, "", closePopup);
                }
            }
            else
            {
                Item.Init(Slot, Message, closePopup);
            }
        }

        TileList.UpdateLayout();
    }
}
