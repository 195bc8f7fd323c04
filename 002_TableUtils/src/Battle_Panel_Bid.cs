using UnityEngine.UI;
using UniRx;

public class Battle_Panel_Bid : MonoBehaviourSingleton<Battle_Panel_Bid>
{
    public Button ExitToWorldMapButton;
    public Button ExitButton;

    protected override void Awake()
    {
        base.Awake();
        ExitToWorldMapButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel());
        ExitButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel());
    }
}
