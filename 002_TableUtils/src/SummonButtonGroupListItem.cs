using SimpleJSON;
using UnityEngine.UI;

// 소환 사원의 소환 버튼 묶음(1회/10회 소환 버튼 두 개와 도움말).
public class SummonButtonGroupListItem : TileListItemBase
{
    public CustomText DescriptionText;
    public HelpPopupTrigger HelpPopupTrigger;
    public SummonButton SingleSummonButton;
    public SummonButton TenSummonButton;

    public SummonButton[] SummonButtons { get { return new[] { SingleSummonButton, TenSummonButton }; } }

    public void SetData(JSONNode summonTempleInfo)
    {
        DescriptionText.text = Util.GetTs(summonTempleInfo["Description"].Value);
    }
}
