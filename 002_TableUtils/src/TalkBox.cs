using UniRx;
using UnityEngine.UI;

// 대화 상자: 다음 버튼이나 Esc 로 닫는다.
public class TalkBox : MonoBehaviourSingleton<TalkBox>
{
    public CustomText TalkText;
    public ExtendButton NextButton;

    protected override void Awake()
    {
        base.Awake();
        NextButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => OnEscape());
    }

    public bool IsDisplaying()
    {
        return gameObject.activeInHierarchy;
    }

    public void OnEscape()
    {
        gameObject.SetActive(false);
    }
}
