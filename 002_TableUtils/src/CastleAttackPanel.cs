using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 공성전 진행 화면. 포기 버튼은 확인을 받은 뒤 화면을 닫는다.
public class CastleAttackPanel : MonoBehaviourSingleton<CastleAttackPanel>
{
    public ExtendButton GiveUpButton;

    protected override void Awake()
    {
        base.Awake();
        GiveUpButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("CastleAttack_GiveUpConfirm", () =>
                MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(gameObject)));
    }
}
