/*
 * Fills a select-box tooltip from the SelectBoxInfo table. The name and description come straight
 * from the row for the given index. Hero rewards excluded from the box are turned into display
 * names and joined into one line, which is hidden when there are none.
 */
using System.Linq;
using UnityEngine.UI;

public class TooltipSelectBox : TooltipParent
{
    public CustomText Name;
    public CustomText Description;
    public CustomText ExceptedHeroes;

    public void Set(string selectBoxIndex)
    {
        var item = TableUtils.Tables.SelectBoxInfo.Get(selectBoxIndex);
        Name.SetText(item["Name"]);
        Description.SetText(item["Description"]);

        // Only entries whose Type is "Hero" are kept, so other excepted reward types never show in
        // the tooltip.
        var exceptedHeroes = TableUtils.Tables.SelectBoxInfo
            .GetExceptedAsRewards(selectBoxIndex)
            .Where(info => info["Type"].Value == "Hero")
            .Select(info=>
            {
                var heroIndex = info["Index"].Value;
                return DynamicItemName.GetName("Hero", heroIndex, false);
            })
            .ToArray();
        if (exceptedHeroes.Length > 0)
        {
            ExceptedHeroes.SetText("{TooltipSelectBox_ExceptedHeroes}", string.Join(", ", exceptedHeroes));
            ExceptedHeroes.SetActive(true);
        }
        else
        {
            ExceptedHeroes.SetActive(false);
        }
    }
}
