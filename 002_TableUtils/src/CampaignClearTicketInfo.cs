/*
 * Shows the campaign clear-ticket count in a Text while enabled. It scans the account's
 * clear-ticket nodes for the one whose Index is "CampaignTicket" and writes its Count, or "0" when
 * none matches.
 */
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CampaignClearTicketInfo : MonoBehaviour
{
    public Text _text;

    private void OnEnable()
    {
        // TakeUntilDisable ends this subscription on disable, so each OnEnable starts one fresh
        // subscription and they don't pile up.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryClearTickets.TakeUntilDisable(this)
            .SubscribeToText(_text, clearTickets =>
            {
                foreach (var key in clearTickets.Keys)
                {
                    var node = clearTickets[key];
                    if (node["Index"].Value == "CampaignTicket")
                    {
                        return node["Count"].Value;
                    }
                }
                return "0";
            })
            .AddTo(this)
            .AddTo(_text);
    }

    private void OnDisable() { }
}
