using UniRx;
using UnityEngine;

public class GlobalVariable : MonoBehaviourSingleton<GlobalVariable>
{
    public static ReactiveProperty<string> ClientVersion = new ReactiveProperty<string>(Application.version);
    public static bool IsClientVersionFromServerOrCdn = false;
    public static bool LiveService = false;
    public static bool UploadClientLog = false;
    public static bool UseUnityAnalytics = false;
    public static bool EnableTutorialBeforeFullPatch = false;
    public static int LoginProcessTime = 1000;

    public bool UnloadRuntimeImageWhenDisabled = true;
    public bool UnloadHeroRenderTextureImmediately = true;

    protected override bool DontDestroy { get { return true; } }
}
