using System.Linq;
using UnityEngine.UI;

// 영웅 보기 화면: 소환 목록 등에서 고른 영웅을 보여준다. isMyHero 면 내가 가진 같은 영웅의 값으로, 아니면 테이블 값으로.
public class HeroViewerPanel : MonoBehaviourSingleton<HeroViewerPanel>
{
    public HeroIcon HeroIcon;
    public CustomText HeroNameText;

    public string HeroIndex { get; private set; }

    public void Init(string heroIndex, bool isMyHero)
    {
        HeroIndex = heroIndex;

        HeroData heroData = isMyHero ? MonoBehaviourSingleton<MyAccountInfo>.Instance.GetAllHeroDatas().Values.FirstOrDefault(data => data.HeroIndex == heroIndex) : null;
        if (heroData == null)
        {
            heroData = new HeroData(heroIndex);
        }

        HeroIcon.Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILE);
        HeroNameText.text = DynamicItemName.GetName("Hero", heroIndex, false);
    }
}
