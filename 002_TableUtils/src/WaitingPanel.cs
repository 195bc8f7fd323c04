using System;
using UniRx;
using UnityEngine.UI;

// 상대나 파티를 기다리는 동안 덮는 패널: 지난 시간을 보이고 취소할 수 있다.
public class WaitingPanel : MonoBehaviourSingleton<WaitingPanel>
{
    public CustomText ElapsedTimeText;
    public ExtendButton CancelButton;

    private void OnEnable()
    {
        DateTime startedAt = TimeManager.GetServerNow();
        Observable.Interval(TimeSpan.FromSeconds(1))
            .StartWith(0)
            .TakeUntilDisable(this)
            .Subscribe(_ => ElapsedTimeText.text = (TimeManager.GetServerNow() - startedAt).ToString(@"mm\:ss"))
            .AddTo(this);

        CancelButton.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ => MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(gameObject))
            .AddTo(this);
    }
}
