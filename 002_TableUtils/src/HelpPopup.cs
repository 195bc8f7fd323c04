using SimpleJSON;
using UnityEngine.UI;

// 도움말 팝업: HelpInfo 의 도움말 하나(제목과 설명).
public class HelpPopup : PopupBase
{
    public CustomText HelpTitleText;
    public CustomText DescriptionText;

    protected override void ApplyData()
    {
        base.ApplyData();

        JSONNode helpInfo = TableUtils.Tables.HelpInfo.Get((string)_data[0]);
        HelpTitleText.SetText(helpInfo["Title"].Value);
        DescriptionText.SetText(helpInfo["Description"].Value);
    }
}
