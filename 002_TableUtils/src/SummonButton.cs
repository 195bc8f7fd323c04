using System;
using BestHTTP;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

// One summon button of the summon temple (a SummonTempleInfo row): shows its cost and summons on click.
public class SummonButton : MonoBehaviour
{
    public CustomText CountText;
    public CostButton CostButton;

    private JSONNode _summonTempleInfo;

    private void Awake()
    {
        CostButton.OnClickAsObservable().Subscribe(_ => Summon()).AddTo(this);
    }

    public void SetData(JSONNode summonTempleInfo)
    {
        _summonTempleInfo = summonTempleInfo;
        CountText.text = summonTempleInfo["Count"].Value;
        CostButton.SetCost(summonTempleInfo["Cost"].AsInt, (MyEnum.CostType)Enum.Parse(typeof(MyEnum.CostType), summonTempleInfo["CostType"].Value));
    }

    private void Summon()
    {
        JSONNode jParams = new JSONClass();
        jParams["SummonTempleIndex"] = _summonTempleInfo["Index"].Value;
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/summon-temple/summon", HTTPMethods.Post, jParams)
            .Subscribe(data => DialogManager.CreateCommonRewardPopup("{SummonResult}", string.Empty, data), MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError)
            .AddTo(this);
    }
}
