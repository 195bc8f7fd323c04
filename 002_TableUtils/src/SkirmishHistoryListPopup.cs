/*
 * Fills the history popup with one row per stored skirmish result, newest first. If the latest
 * result is unread, it posts a read notice to the server and stores the list the server returns.
 */
using BestHTTP;
using SimpleJSON;
using UniRx;
using UnityEngine;

public class SkirmishHistoryListPopup : PopupBase
{
    public ScrollViewListVertical HistoryScrollViewList;

    protected override void ApplyData()
    {
        var jSkirmishResults = MonoBehaviourSingleton<MyAccountInfo>.Instance.SkirmishResults.Value;

        HistoryScrollViewList.Init(1, jSkirmishResults.Count);

        // Rows are filled in reverse: with 3 results, row 0 gets result 2 and row 2 gets result 0,
        // so the last stored entry appears at the top.
        for (int i = jSkirmishResults.Count, idx = 0; idx < i; idx++)
        {
            GameObject button = HistoryScrollViewList.GetListItem(idx);

            button.GetComponent<SkirmishHistoryListItem>().Init(jSkirmishResults[i - 1 - idx]);

            button.SetActive(true);
        }

        HistoryScrollViewList.Scroll(0, 0.8f);

        JSONNode latestResult = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetLatestSkirmishResult();

        if (latestResult != null)
        {
            bool isRead = latestResult["Read"].AsBool;
            if (!isRead)
            {
                // Take(1) ends the subscription after the first response, so the returned list is
                // stored once.
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/skirmish/results/read", HTTPMethods.Post, MyEnum.TapjoyWhence.Skirmish)
                    .Take(1)
                        .Subscribe(data =>
                            {
                                MonoBehaviourSingleton<MyAccountInfo>.Instance.UpdateSkirmishResults(data.AsArray);
                            },
                                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
            }
        }
    }
}
