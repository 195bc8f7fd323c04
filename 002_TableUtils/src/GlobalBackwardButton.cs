using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

// 화면 위쪽의 공통 뒤로 가기 버튼: 맨 위 패널(팝업)을 닫는다. 월드맵에서는 더 돌아갈 곳이 없다.
// 씬의 이 오브젝트가 버튼 자체다.
[RequireComponent(typeof(ExtendButton))]
public class GlobalBackwardButton : MonoBehaviourSingleton<GlobalBackwardButton>
{
    public ExtendButton Button;

    // 패널이 나가기 전에 확인할 것이 있으면 인자로 받은 진행 함수를 직접 부른다
    private Action<Action> _beforeClickCallback;

    protected override void Awake()
    {
        base.Awake();
        Button = GetComponent<ExtendButton>();
        Button.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                if (_beforeClickCallback != null)
                {
                    _beforeClickCallback(GoBackward);
                }
                else
                {
                    GoBackward();
                }
            });
    }

    public void OverrideBeforeClickCallback(Action<Action> beforeClickCallback)
    {
        _beforeClickCallback = beforeClickCallback;
    }

    public bool TryToClick()
    {
        GameObject currentPanel = MonoBehaviourSingleton<PanelLayerManager>.Instance.GetCurrentPanel();
        if (currentPanel == null || !Button.IsActive() || !Button.interactable
            || (MonoBehaviourSingleton<WorldMapPanel>.IsCreated() && currentPanel == MonoBehaviourSingleton<WorldMapPanel>.Instance.gameObject))
        {
            return false;
        }
        Button.onClick.Invoke();
        return true;
    }

    private void GoBackward()
    {
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
    }
}
