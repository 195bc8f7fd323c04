using UnityEngine.UI;

public class HelpPopupTrigger : ExtendButton
{
    public string HelpIndex;

    protected override void Awake()
    {
        base.Awake();
        onClick.AddListener(() => MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("HelpPopup", "{Help}", new object[] { HelpIndex }));
    }
}
