/*
 * While enabled, keeps the text showing the TimeRiftTicket count from the clear-ticket inventory
 * stream, updating on each emission.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using UniRx;
using System;

public class TimeRiftTicketInfo : MonoBehaviour
{
    public Text _text;

    void OnEnable()
    {
        //인벤토리의 클리어 티켓에 대한 아이템의 카운트만을 갱신한다.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryClearTickets
            .TakeUntilDisable(this)
            .SubscribeToText(_text, clearTickets =>
            {
                 // Uses the first entry whose Index is "TimeRiftTicket", and shows "0" when there
                 // is none.
                 foreach (var key in clearTickets.Keys)
                 {
                     var jsonnode = clearTickets[key];
                     if (jsonnode["Index"].Value == "TimeRiftTicket")
                     {
                         return jsonnode["Count"].Value;
                     }
                 }

                 return "0";
            })
            .AddTo(this)
            .AddTo(_text);
    }
}
