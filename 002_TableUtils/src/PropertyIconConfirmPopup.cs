/*
 * Shows a confirmation popup with a property icon and its name, a message, and a cost button. Its
 * data holds six elements: icon, name, message, cost type, quantity and callback. The cost button
 * runs the callback and then closes the enclosing PopupWindow, while cancel only closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;
using UniRx;

public class PropertyIconConfirmPopup : PopupBase
{
    public PropertyIconAndName PropertyIconAndName_;
    public CustomText MessageText;
    public ExtendButton CancelButton;
    public CostButton CostButton_;
    private Action _onOk;

    void OnEnable()
    {
        CostButton_.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            if (_onOk != null)
                _onOk.Invoke();

            // Closing goes through the parent PopupWindow, so this popup has to sit under one.
            GetComponentInParent<PopupWindow>().CloseManually();
        }).AddTo(this);

        CancelButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            GetComponentInParent<PopupWindow>().CloseManually();
        }).AddTo(this);
    }

    protected override void ApplyData()
    {
        base.Awake();

        string icon = (string)_data[0];
        string name = (string)_data[1];
        MessageText.SetText((string)_data[2]);
        MyEnum.CostType costType = (MyEnum.CostType)_data[3];
        int qty = (int)_data[4];
        _onOk = (Action)_data[5];

        PropertyIconAndName_.Init(icon, name);
        CostButton_.SetCost(qty, costType);
    }
}
