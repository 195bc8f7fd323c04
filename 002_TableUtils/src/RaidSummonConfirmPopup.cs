/*
 * Confirms summoning a raid: ApplyData takes a raid JSON node, a step index and an optional
 * callback from _data, and on enable the enemy item is initialised and its summon button posts
 * /raid/create. A successful response runs the callback and closes the popup; errors go to the
 * network manager's handler.
 */
using System;
using SimpleJSON;
using UniRx;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Text = UnityEngine.UI.Text;

public class RaidSummonConfirmPopup : PopupBase
{
    public RaidEnemyListItem RaidEnemyListItem;
    public ExtendButton CancelButton;

    private JSONNode _jRaidInfo;
    private int _stepIndex;
    private Action _onSummon;

    void Awake()
    {
        CancelButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => ClosePopup());
    }

    protected override void ApplyData()
    {
        base.ApplyData();
        _jRaidInfo = (JSONNode)_data[0];
        _stepIndex = (int)_data[1];
        _onSummon = (Action)_data[2];
    }

    void OnEnable()
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        // Until ApplyData has completed there is no raid info to draw, so the update is skipped.
        if (!_isApplyDataComplete)
            return;

        RaidEnemyListItem.Init(_jRaidInfo, _stepIndex);

        // The click subscription ends on disable, so each enable adds exactly one.
        RaidEnemyListItem.SummonButton.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                var jsonClass = new JSONClass();
                jsonClass["Act"] = _jRaidInfo["Act"].AsInt;
                // Step is sent one-based: step index 0 is posted as Step 1.
                jsonClass["Step"] = _stepIndex + 1;

                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/raid/create", BestHTTP.HTTPMethods.Post, jsonClass, true, false, true)
                    .TakeUntilDisable(this)
                    .Subscribe
                    (
                        data =>
                        {
                            if (_onSummon != null)
                                _onSummon();

                            ClosePopup();
                        },
                        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError
                    )
                    .AddTo(this);
            })
            .AddTo(this);
    }
}
