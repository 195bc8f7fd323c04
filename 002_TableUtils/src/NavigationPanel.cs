using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class NavigationPanel : MonoBehaviourSingleton<NavigationPanel>
{
    public enum StateType
    {
        Close,
        Opening,
        Opened,
        Closing,
    }

    public GameObject CloseButton;
    public GameObject MenuRoot;

    public StateType State { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        CloseButton.AddComponent<Button>().OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            State = StateType.Close;
            MenuRoot.SetActive(false);
        });
    }
}
