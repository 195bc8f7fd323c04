/*
 * Fetches a hero's rating summary and shows PvP, PvE and overall rating rows for it. Init stores
 * the hero index and calls UpdateData. UpdateData hides the rows, replaces any earlier
 * subscription and subscribes to the delayed request for that hero. The rows appear only for a
 * reply whose Index matches the current hero and whose three ratings are not all zero.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Holoville.HOTween;


public class HeroRatingInfoSet : MonoBehaviour
{
    [SerializeField] public HeroRatingInfo PVPInfo;
    [SerializeField] public HeroRatingInfo PVEInfo;
    [SerializeField] public HeroRatingInfo Info;

    string _heroIndex;
    CompositeDisposable _disposable = new CompositeDisposable();


    ~HeroRatingInfoSet()
    {
        _disposable.Dispose();
    }


    void OnEnable()
    {
    }

    public void Init(string heroIndex)
    {
        _heroIndex = heroIndex;
        UpdateData();
    }

    void UpdateData()
    {
        PVPInfo.SetActive(false);
        PVEInfo.SetActive(false);
	    Info.SetActive(false);

	    if (_heroIndex == null)
	        return;

        // Disposing the old set drops a pending reply for a previously shown hero before the new
        // request is made.
        _disposable.Dispose();
        _disposable = new CompositeDisposable();
        MonoBehaviourSingleton<DelayedRequestManager2>.Instance
            .GetHeroRatingInfo_AsObservable(_heroIndex)
            .TakeUntilDestroy(this)
            .Subscribe(jData => {
                Debug.Log("==================" + jData["Index"].Value + ", " + _heroIndex + "---" + (jData["Index"].Value != _heroIndex));

                // A reply for another hero, for example one from an earlier Init, is ignored so it
                // cannot overwrite the current one.
                if (jData["Index"].Value != _heroIndex)
                    return;

                // All three ratings at 0 is treated as no ratings yet, and the rows stay hidden.
                if (jData["PvpRating"].AsFloat == 0 && jData["PveRating"].AsFloat == 0 && jData["Rating"].AsFloat == 0)
                    return;

                PVPInfo.Init("{HeroRating_PVPRating}", jData["PvpRating"].AsFloat);
                PVEInfo.Init("{HeroRating_PVERating}", jData["PveRating"].AsFloat);
                Info.Init("{HeroRating_Rating}", jData["Rating"].AsFloat);

                PVPInfo.SetActive(true);
                PVEInfo.SetActive(true);
                Info.SetActive(true);
            })
            .AddTo(this)
            .AddTo(_disposable);
    }
}
