using BestHTTP;
using SimpleJSON;
using UniRx;

public class RampartPanel : MonoBehaviourSingleton<RampartPanel>
{
    public RampartUnlockReward RampartUnlockReward_;

    // 죽은 영웅 Id 를 키와 값으로 가진다
    public readonly ReactiveProperty<JSONNode> DeadHeroes = new ReactiveProperty<JSONNode>(new JSONClass());

    public void ApplyData(object[] args)
    {
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/rampart", HTTPMethods.Get)
            .TakeUntilDestroy(this)
            .Subscribe(SetRampartData, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }

    public void OnChangedData(JSONNode jChangedData)
    {
        if (jChangedData.ContainsKey("Rampart"))
        {
            SetRampartData(jChangedData["Rampart"]);
        }
    }

    private void SetRampartData(JSONNode jRampart)
    {
        RampartUnlockReward_.SetData(jRampart);
        JSONNode jDeadHeroes = new JSONClass();
        foreach (JSONNode heroId in jRampart["DeadHeroIds"].Childs)
        {
            jDeadHeroes[heroId.Value] = heroId.Value;
        }
        DeadHeroes.Value = jDeadHeroes;
    }
}
