using System;
using UniRx;
using UnityEngine.UI;

public class CostConfirmPopup : PopupBase
{
    public class PopupData
    {
        private readonly object[] _data;
        private int _index;

        public PopupData(object[] data)
        {
            _data = data;
        }

        public object Get()
        {
            return _index < _data.Length ? _data[_index++] : null;
        }

        public string GetStr()
        {
            return (string)Get();
        }
    }

    public CustomText MessageText;
    public ExtendButton CancelButton;
    public PrefabAttacher ConfirmCostButtonAttacher;

    protected PopupData _popupData;

    private Action _onConfirm;
    private Action _onCancel;

    protected override void Awake()
    {
        base.Awake();

        ConfirmCostButtonAttacher.Get<CostButton>().OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            ClosePopup();
            if (_onConfirm != null)
                _onConfirm();
        });

        CancelButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            ClosePopup();
            if (_onCancel != null)
                _onCancel();
        });
    }

    protected override void ApplyData()
    {
        base.ApplyData();

        _popupData = new PopupData(_data);
        string message = _popupData.GetStr();
        int cost = (int)_popupData.Get();
        var costType = (MyEnum.CostType)_popupData.Get();
        _onConfirm = (Action)_popupData.Get();
        _onCancel = (Action)_popupData.Get();

        MessageText.SetText(message);
        ConfirmCostButtonAttacher.Get<CostButton>().SetCost(cost, costType);
    }
}
