using SimpleJSON;
using UnityEngine;

// 영웅 모델 프리팹을 ResourceManager 로 읽어(참조 카운트) 인스턴스를 만들어 준다. UnloadModel 로 읽은 만큼 해제한다.
public class HeroPoolManager : MonoBehaviourSingleton<HeroPoolManager>
{
    public GameObject GetModel(string heroDirectionIndex, string modelPath, JSONNode change = null)
    {
        var prefab = (GameObject)MonoBehaviourSingleton<ResourceManager>.Instance.Load(GetModelAssetName(modelPath, change), MyEnum.RESOURCE_GROUP.USE_INSTANT);
        if (prefab == null)
            return null;

        GameObject model = Instantiate(prefab);
        model.name = heroDirectionIndex;
        return model;
    }

    public void UnloadModel(string modelPath, JSONNode change = null)
    {
        MonoBehaviourSingleton<ResourceManager>.Instance.Unload(GetModelAssetName(modelPath, change));
    }

    // ChangeModel 에 HeroModelIndex 가 있으면 그 모델로 바꿔 읽는다. 모델 프리팹은 MyPrefabs/{ModelPath}/{모델 이름}
    static string GetModelAssetName(string modelPath, JSONNode change)
    {
        if (change != null && change.ContainsKey("HeroModelIndex"))
            modelPath = JSONManager.GetSJObject("HeroModelInfo", true)[change["HeroModelIndex"].Value]["ModelPath"].Value;

        return string.Format("MyPrefabs/{0}/{1}", modelPath, modelPath.Substring(modelPath.LastIndexOf('/') + 1));
    }
}
