using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 공성전 결과 화면. 나가기 버튼으로 닫는다.
public class CastleAttackResultPanel : MonoBehaviourSingleton<CastleAttackResultPanel>
{
    public ExtendButton ExitButton;

    protected override void Awake()
    {
        base.Awake();
        ExitButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(gameObject));
    }
}
