using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 소환된 영웅을 보여주는 화면. 떠 있는 동안에는 뒤로 가기가 아래의 소환 결과 화면을 닫지 않는다.
public class HeroSummonSuccessPanel : MonoBehaviourSingleton<HeroSummonSuccessPanel>
{
    public ExtendButton ConfirmButton;

    protected override void Awake()
    {
        base.Awake();
        ConfirmButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(gameObject));
    }
}
