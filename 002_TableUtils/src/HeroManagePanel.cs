using UniRx;
using UnityEngine.UI;

// 영웅 관리 화면: 내 영웅 하나와 그 관리 탭(정보, 강화, 진화, 승급, 장비)을 보여준다.
public class HeroManagePanel : MonoBehaviourSingleton<HeroManagePanel>
{
    public HeroIcon HeroIcon;
    public CustomText HeroNameText;

    public HeroData HeroData { get; private set; }
    public readonly ReactiveProperty<MyEnum.HeroManageType> HeroManageType = new ReactiveProperty<MyEnum.HeroManageType>(MyEnum.HeroManageType.Info);

    public void SetData(HeroData heroData, MyEnum.HeroManageType heroManageType)
    {
        HeroData = heroData;
        HeroManageType.Value = heroManageType;

        HeroIcon.Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILE);
        HeroNameText.text = DynamicItemName.GetName("Hero", heroData.HeroIndex, false);
    }
}
