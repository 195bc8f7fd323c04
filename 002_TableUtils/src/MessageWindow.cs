using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MessageWindow : MonoBehaviour
{
    public enum TYPE
    {
        MB_OK,
        MB_YESNO,
    }

    public CustomText TitleText;
    public CustomText MessageText;
    public ExtendButton ConfirmButton;
    public ExtendButton CancelButton;

    private Action _onConfirm;
    private Action _onCancel;
    private bool _closed;

    private void Awake()
    {
        ConfirmButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => Close(_onConfirm));
        CancelButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => Close(_onCancel));
    }

    // 메시지는 뜨는 프레임(Start)에 패널 레이어에 오른다: 메시지를 띄운 쪽이 이어서 HideCurrentPanel 로 닫는 것은 그 아래 패널이다.
    private void Start()
    {
        MonoBehaviourSingleton<PanelLayerManager>.Instance.AddPopupWindow(gameObject);
    }

    public void Init(string title, string message, TYPE type, Action onConfirm, Action onCancel)
    {
        _onConfirm = onConfirm;
        _onCancel = onCancel;
        TitleText.SetText(title ?? string.Empty);
        TitleText.SetActive(!string.IsNullOrEmpty(title));
        MessageText.SetText(message ?? string.Empty);
        ConfirmButton.LabelText.SetText("{Confirm}");
        CancelButton.LabelText.SetText("{Cancel}");
        CancelButton.SetActive(type == TYPE.MB_YESNO);
    }

    public void Close(Action callback)
    {
        if (_closed)
            return;
        _closed = true;

        if (MonoBehaviourSingleton<PanelLayerManager>.IsCreated())
            MonoBehaviourSingleton<PanelLayerManager>.Instance.RemovePanel(gameObject);
        Destroy(gameObject);

        if (callback != null)
            callback();
    }
}
