using System.Linq;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

// 장비 정보 팝업: 장비의 이름, 레벨, 능력치, 각인 슬롯. 강화, 초월, 변환, 각인 관리 팝업을 연다.
public class EquipmentInfoPopup : PopupBase
{
    public EquipmentSubPanel EquipmentSubPanel;
    public CustomText LevelText;
    public CustomText StatText;
    public Transform SealSlotContainer;
    public EquipmentSealSlotItem EquipmentSealSlotItemPrefab;

    public ExtendButton ReinforceButton;
    public ExtendButton TranscendenceButton;
    public ExtendButton TransformButton;
    public ExtendButton ManageSealButton;

    private HeroData _heroData;
    private JSONNode _jEquipment;

    protected override void Awake()
    {
        base.Awake();

        ReinforceButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EquipmentReinforcePopup", "{EquipmentReinforcePopup}", new object[] { _jEquipment });
        });

        TranscendenceButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EquipmentTranscendencePopup", "{EquipmentTranscendencePopup}", new object[] { _jEquipment });
        });

        TransformButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EquipmentTransformPopup", "{EquipmentTransformPopup}", new object[] { _jEquipment });
        });

        ManageSealButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EquipmentManageSealPopup", "{EquipmentManageSealPopup}", new object[] { _jEquipment["Id"].Value });
        });
    }

    protected override void ApplyData()
    {
        base.ApplyData();

        _heroData = (HeroData)_data[0];
        _jEquipment = (JSONNode)_data[1];
    }

    void OnEnable()
    {
        if (_isApplyDataComplete == false)
            return;

        MonoBehaviourSingleton<MyAccountInfo>.Instance.Equipments.TakeUntilDisable(this).Subscribe(equipments =>
        {
            JSONNode jEquipment;
            if (equipments.TryGetValue(_jEquipment["Id"].Value, out jEquipment))
                _jEquipment = jEquipment;
            UpdateUI();
        });
    }

    void UpdateUI()
    {
        EquipmentSubPanel.Init(_jEquipment, null, _heroData);
        LevelText.SetText("{Lv.}", _jEquipment["Level"].AsInt);

        JSONNode jStat = _jEquipment["EquipmentStatInfo"];
        StatText.SetText(string.Join("\n", HeroData.Stat_.Keys.Where(key => jStat.ContainsKey(key))
            .Select(key => Util.FormatTranslationString(key + "Name") + " " + jStat[key].Value).ToArray()));

        SealSlotContainer.DestroyAllChildren();
        JSONArray sealColors = jStat["SealColorSlots"].AsArray;
        for (int slot = 0; slot < sealColors.Count; slot++)
        {
            JSONNode jSeal = _jEquipment["Seals"].Childs.FirstOrDefault(seal => seal["Slot"].AsInt == slot);
            Instantiate(EquipmentSealSlotItemPrefab, SealSlotContainer).Init(slot, sealColors[slot].Value, jSeal);
        }

        string rarity = jStat["Rarity"].Value;
        MyEnum.EquipmentSlot equipmentSlot = (MyEnum.EquipmentSlot)jStat["EquipmentSlot"].AsInt;
        TranscendenceButton.SetActive(Util.IsEquipmentTranscendencable((MyEnum.EquipmentRarityType)System.Enum.Parse(typeof(MyEnum.EquipmentRarityType), rarity), equipmentSlot));
        TransformButton.SetActive(TableUtils.Tables.EquipmentInfo.GetEquipmentInfosWithSameSetGroup(_jEquipment["Index"].Value, false).Count > 0);
    }
}
