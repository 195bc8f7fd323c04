using UnityEngine;

/// <summary>
/// 可视化指引预制体面板基类
/// </summary>
public class GuideParentPanel : MonoBehaviour
{
    /// <summary>
    /// 引导预制体类型
    /// </summary>
    private MyEnum.GuidePrefabType _guidePrefabType;

    protected virtual void OnDestroy()
    {
        // 卸载预制体
        string path = ResourceManager.GetGuidePrefabPath(_guidePrefabType);
        // NOTE: ResourceManager.Unload() の処理を呼ぶ際にシーン遷移中に MonoBehaviourSingleton を
        //       生成してしまう可能性を防ぐため以下の様にしています。
        if (MonoBehaviourSingleton<ResourceManager>.IsCreated())
        {
            MonoBehaviourSingleton<ResourceManager>.Instance.Unload(path, false);
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(MyEnum.GuidePrefabType guidePrefabType)
    {
        _guidePrefabType = guidePrefabType;
    }
}
