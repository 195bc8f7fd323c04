using UnityEngine;

// 불러온 리소스와 그 참조 수.
public class ResourceInfo
{
    public readonly string AssetName;
    public Object Resource;
    public int ReferenceCount;
    public readonly MyEnum.RESOURCE_GROUP ResourceGroup;
    public AssetBundle AssetBundle_;

    public ResourceInfo(string assetName, Object resource, int referenceCount, MyEnum.RESOURCE_GROUP resourceGroup, AssetBundle assetBundle = null)
    {
        AssetName = assetName;
        Resource = resource;
        ReferenceCount = referenceCount;
        ResourceGroup = resourceGroup;
        AssetBundle_ = assetBundle;
    }
}
