using SimpleJSON;
using UniRx;

public class HeroData
{
    public string HeroId { get; private set; }
    public string HeroIndex { get; private set; }
    public readonly ReactiveProperty<JSONNode> Equipments = new ReactiveProperty<JSONNode>(new JSONArray());
    public readonly ReactiveProperty<JSONArray> Runes = new ReactiveProperty<JSONArray>(new JSONArray());

    public HeroData(JSONNode jHero)
    {
        SetData(jHero);
    }

    public void SetData(JSONNode jHero)
    {
    }

    public JSONNode GetCsvValue(string key)
    {
        return null;
    }
}
