using UnityEngine.UI;
using UniRx;

public class Battle_Panel_Result : MonoBehaviourSingleton<Battle_Panel_Result>
{
    public Button _exitToWorldMapButton;
    public Button _exitButton;

    protected override void Awake()
    {
        base.Awake();
        _exitToWorldMapButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel());
        _exitButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel());
    }
}
