/*
 * Shows how far the selected game mode's background play run has got, and how long it has left,
 * from the account JSON. It refreshes once on enable. While the world map panel holds focus, a
 * UniRx one-second interval refreshes it again. That interval lives in a CompositeDisposable,
 * which is cleared when another panel gains focus or the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using SimpleJSON;

public class BackgroundPlayStatus : MonoBehaviour
{
    public MyEnum.GAME_MODE GameMode;

    public GameObject Container;

    public CustomText ProgressCountText;
    public CustomText LeftTimeText;

    private UniRx.CompositeDisposable _disposable = new UniRx.CompositeDisposable();

    private void OnEnable()
    {
        PanelLayerManager.FocusHandler += OnFocus;
        UpdateUI();
    }

    void OnDisable()
    {
        PanelLayerManager.FocusHandler -= OnFocus;
        _disposable.Clear();
    }

    void OnFocus(GameObject go, bool hidingAllPanels)
    {
        // Focus moving to any other panel stops the ticking until the world map is focused again.
        if (go != MonoBehaviourSingleton<WorldMapPanel>.Instance.gameObject)
        {
            _disposable.Clear();
            return;
        }

        // Clearing before subscribing stops a repeat focus event from stacking a second timer.
        _disposable.Clear();
        UpdateUI();

        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            UpdateUI();
        }).AddTo(_disposable);
    }

    void UpdateUI()
    {
        if (!MonoBehaviourSingleton<MyAccountInfo>.IsCreated()) return;

        JSONNode account = null;
        // Any other mode leaves account null, so the container is hidden below.
        switch (GameMode)
        {
            case MyEnum.GAME_MODE.Campaign:
                account = MonoBehaviourSingleton<MyAccountInfo>.Instance.CampaignBackgroundPlay.Value;
                break;
            case MyEnum.GAME_MODE.Episode:
                account = MonoBehaviourSingleton<MyAccountInfo>.Instance.EpisodeBackgroundPlay.Value;
                break;
        }

        if (account == null || !account.ContainsKey("Started") || !account["Started"].AsBool)
        {
            Container.SetActive(false);
            return;
        }
        else
        {
            Container.SetActive(true);
        }

        CMDateTime startedAt = CMDateTime.ParseFromUTC(account["StartedAt"].Value);
        // Example: SecondsPerPlay 60, Count 5, started 130 seconds ago gives end 300 seconds after
        // start, progressCount 2 and 170 seconds left.
        CMDateTime endAt = startedAt + TimeSpan.FromSeconds(account["SecondsPerPlay"].AsInt * account["Count"].AsInt);
        TimeSpan fromStartTimeSpan = startedAt.GetPastTimeSpan();
        int pastSecounds = (int)fromStartTimeSpan.TotalSeconds;
        int progressCount = pastSecounds / account["SecondsPerPlay"].AsInt;
        int pastSecoundsFromStart = pastSecounds > 0 ? pastSecounds % account["SecondsPerPlay"].AsInt : 0;
        int endSecounds = account["Count"].AsInt * account["SecondsPerPlay"].AsInt;
        TimeSpan leftTimeSpan = TimeSpan.FromSeconds(endSecounds - pastSecounds);

        // Elapsed time keeps growing after the run ends, so the count is capped at Count to avoid
        // showing something like 7/5.
        if (progressCount > account["Count"].AsInt)
        {
            progressCount = account["Count"].AsInt;
        }

        ProgressCountText.SetText("{BackgroundPlayButton} : {0}/{1}", progressCount, account["Count"].AsInt);

        // Once the end time has passed on the server clock, the end label replaces the time left,
        // which would otherwise be negative.
        if (endAt < CMDateTime.ServerNow)
        {
            LeftTimeText.SetText("{BackgroundPlay_State_End}");
        }
        else
        {
            LeftTimeText.SetText(CMDateTime.GetLeftTimeString(leftTimeSpan, false));
        }
    }
}
