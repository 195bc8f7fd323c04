using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 소환 결과 화면. 뒤로 가기 버튼으로 닫는다.
public class SummonResultPanel : MonoBehaviourSingleton<SummonResultPanel>
{
    public ExtendButton GlobalBackwardButton;

    protected override void Awake()
    {
        base.Awake();
        GlobalBackwardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(gameObject));
    }
}
