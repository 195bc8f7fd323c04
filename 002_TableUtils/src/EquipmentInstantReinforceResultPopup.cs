/*
 * Shows the result of an instant reinforce: one icon and level label built from the equipment node
 * passed as the first data item. The UI effect container is hidden in Awake and turned on when the
 * UI fills. Half a second later a one-shot success effect and sound play. The confirm button only
 * hides the current panel.
 */
using UniRx;
using System;
using SimpleJSON;
using UnityEngine.UI;

public class EquipmentInstantReinforceResultPopup : PopupBase
{
    public PrefabAttacher EquipmentIconAttacher;
    public UIFxContainer UIFxContainer_;
    public CustomText LevelText;
    public ExtendButton ConfirmButton;

    private JSONNode _jEquipmentInfo;
    private EquipmentIcon _equipmentIcon;

    protected override void Awake()
    {
        base.Awake();
        // Kept hidden until UpdateUI, so the effect container does not show before the data
        // arrives.
        UIFxContainer_.SetActive(false);
        _equipmentIcon = EquipmentIconAttacher.Get<EquipmentIcon>();
        _equipmentIcon.EnableClickTooltip = true;
    }

    protected override void ApplyData()
    {
        base.ApplyData();
        _jEquipmentInfo = (JSONNode)_data[0];
        UpdateUI();
        ConfirmButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel(false));
    }

    private void UpdateUI()
    {
        // Does nothing while _isApplyDataComplete is false.
        if (!_isApplyDataComplete) return;

        _equipmentIcon.Init(_jEquipmentInfo, false);
        string equipmentIndex = _equipmentIcon.EquipmentIndex;
        LevelText.SetText("{Lv.}", _equipmentIcon.Level);

        UIFxContainer_.SetActive(true);
        // The 0.5 second delay lets the icon and level show before the success effect and sound
        // start.
        Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
        {
            UIFxContainer_.PlayUIFx("UIFX_Success_Once", true, isNewEffect: true);
            MonoBehaviourSingleton<SoundManager>.Instance.Play2D(SoundManager.GetUIAudioPath("UI_EquipmentPromotion_Once"));
        });
    }
}
