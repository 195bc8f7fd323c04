using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 장비 강화 팝업: 강화할 장비의 레벨과 즉시 강화 버튼(확인 팝업을 연다). 강화가 끝나면 선택을 비우고 장비를 다시 읽는다.
public class EquipmentReinforcePopup : PopupBase
{
    public CustomText LevelText;
    public ExtendButton InstantReinforceButton;

    private string _equipmentId;

    protected override void Awake()
    {
        base.Awake();
        InstantReinforceButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EquipmentInstantReinforceConfirmPopup", string.Empty,
                new object[] { MonoBehaviourSingleton<MyAccountInfo>.Instance.GetEquipment(_equipmentId) }));
    }

    protected override void ApplyData()
    {
        base.ApplyData();
        _equipmentId = ((JSONNode)_data[0])["Id"].Value;
        ClearAllSelection();
    }

    public void ClearAllSelection()
    {
        LevelText.SetText("{Lv.}", MonoBehaviourSingleton<MyAccountInfo>.Instance.GetEquipment(_equipmentId)["Level"].AsInt);
    }
}
