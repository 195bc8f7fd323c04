using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class Battle_Panel_Play : MonoBehaviourSingleton<Battle_Panel_Play>
{
    [Serializable]
    public class PausePanel
    {
        public GameObject Root;
        public Button ContinueButton;
        public Button ExitButton;
    }

    [Serializable]
    public class TopButtons
    {
        public Button PauseButton;
        public Button AutoButton;
    }

    public static event Action OnBeforeSkillOrderResponse_Handler;

    public PausePanel PausePanel_;
    public TopButtons _topButtons;
    public EffectMessage EffectMessagePrefab;
    public ReactiveProperty<bool> AutoMode = new ReactiveProperty<bool>(false);

    protected override void Awake()
    {
        base.Awake();
        PausePanel_.Root.SetActive(false);
        _topButtons.PauseButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            PausePanel_.Root.SetActive(true);
            Time.timeScale = 0f;
        });
        PausePanel_.ContinueButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            PausePanel_.Root.SetActive(false);
            Time.timeScale = 1f;
        });
        PausePanel_.ExitButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            Time.timeScale = 1f;
            MonoBehaviourSingleton<BattleSceneManager>.Instance.ExitBattle();
        });
        _topButtons.AutoButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => AutoMode.Value = !AutoMode.Value);
    }

    // 화면 가운데 잠시 떠오르는 알림 (승패 ...)
    public void ShowEffectMessage(string message, float duration)
    {
        Instantiate(EffectMessagePrefab, transform).Init(CustomText.translateText(message), duration);
    }
}
