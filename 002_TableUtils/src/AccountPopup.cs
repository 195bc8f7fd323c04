using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

// 계정 팝업: AccountPopupTabType 마다 탭 하나. 데이터로 받은 탭을 열고, 탭의 패널만 보인다.
public class AccountPopup : PopupBase
{
    public TabList2 TabList;
    public TimeRewardPanel TimeRewardPanel;

    private MyEnum.AccountPopupTabType _tabType = MyEnum.AccountPopupTabType.TimeReward;

    protected override void Awake()
    {
        base.Awake();

        foreach (MyEnum.AccountPopupTabType tabType in Enum.GetValues(typeof(MyEnum.AccountPopupTabType)))
        {
            TabList.AddTabButtonData(new TabList2.TabButtonData(CustomText.translateText("{" + tabType + "}")));
        }
        TabList.Init();

        TabList.OnChanged.AsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            _tabType = (MyEnum.AccountPopupTabType)TabList.SelectedButtonIndex;
            UpdateUI();
        });
    }

    protected override void ApplyData()
    {
        base.ApplyData();

        if (_data.Length > 0 && _data[0] != null)
        {
            _tabType = (MyEnum.AccountPopupTabType)_data[0];
        }
    }

    void OnEnable()
    {
        if (_isApplyDataComplete == false)
            return;

        UpdateUI();
    }

    void Start()
    {
        TabList.SelectTabButton((int)_tabType, false);
    }

    void UpdateUI()
    {
        TimeRewardPanel.SetActive(_tabType == MyEnum.AccountPopupTabType.TimeReward);
    }
}
