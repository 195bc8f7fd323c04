using System;

// 불러오기를 기다리는 리소스.
public class ToBeLoadedResourceInfo
{
    public readonly string AssetName;
    public readonly Type SystemTypeInstance;
    public readonly MyEnum.RESOURCE_GROUP ResourceGroup;
    public Action CompleteAction;

    public ToBeLoadedResourceInfo(string assetName, Type systemTypeInstance, MyEnum.RESOURCE_GROUP resourceGroup, Action completeAction)
    {
        AssetName = assetName;
        SystemTypeInstance = systemTypeInstance;
        ResourceGroup = resourceGroup;
        CompleteAction = completeAction;
    }
}
