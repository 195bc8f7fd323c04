using System;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PopupWindow : MonoBehaviour
{
    public class PopupCreateData
    {
        public MyEnum.POPUPWINDOW_CLOSETYPE _closeType;
        public Action _onCloseCallback;
        public bool _showTitle = true;
        public bool _showLightEffect;
        public string _topLineText = string.Empty;
        public bool _useBlock;
        public bool _blockCloseByTouch;

        public PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE closeType, Action onCloseCallback = null,
            bool rewardAllInClose = false, bool rewardTextConvertCoin = false,
            MyEnum.OneHeroRewardEffectType oneHeroRewardEffectType = MyEnum.OneHeroRewardEffectType.None,
            float appearTime = 0f, float goldModeConvertedRewardGrade = 0f, JSONNode equipments = null,
            bool isShownCharacterNameAtOneHeroRewardPopup = true, bool isShownEquipmentConvertedStoneAtOneHeroRewardPopup = true,
            bool useBlock = true, bool blockCloseByTouch = true)
        {
            _closeType = closeType;
            _onCloseCallback = onCloseCallback;
            _useBlock = useBlock;
            _blockCloseByTouch = blockCloseByTouch;
        }
    }

    public CustomText TitleText;
    public CustomText TopLineText;
    public GameObject LightEffect;
    public ExtendButton CloseButton;
    public ExtendButton BackgroundButton;
    public RectTransform Content;

    private PopupCreateData _createData;
    private bool _closed;

    private void Awake()
    {
        CloseButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => OnClickCloseButton());
        BackgroundButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            if (_createData != null && _createData._closeType != MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON && !_createData._blockCloseByTouch)
                OnClickCloseButton();
        });
    }

    // the window joins the panel layer on its first frame: an opener that hides the windows under it right after opening it
    // (EquipmentTransformConfirmPopup) hides those, not this one
    private void Start()
    {
        MonoBehaviourSingleton<PanelLayerManager>.Instance.AddPopupWindow(gameObject);
    }

    public void Init(string title, PopupCreateData createData)
    {
        _createData = createData ?? new PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
        TitleText.SetText(title ?? string.Empty);
        TitleText.SetActive(_createData._showTitle && !string.IsNullOrEmpty(title));
        TopLineText.SetText(_createData._topLineText);
        TopLineText.SetActive(!string.IsNullOrEmpty(_createData._topLineText));
        LightEffect.SetActive(_createData._showLightEffect);
        CloseButton.SetActive(_createData._closeType == MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
        BackgroundButton.SetActive(_createData._useBlock);
    }

    public void OnClickCloseButton()
    {
        if (_closed)
            return;
        _closed = true;

        if (MonoBehaviourSingleton<PanelLayerManager>.IsCreated())
            MonoBehaviourSingleton<PanelLayerManager>.Instance.RemovePanel(gameObject);
        Destroy(gameObject);

        if (_createData != null && _createData._onCloseCallback != null)
            _createData._onCloseCallback();
    }

    public void CloseManually()
    {
        OnClickCloseButton();
    }

    public void RecalculateRectTransform()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
    }
}
