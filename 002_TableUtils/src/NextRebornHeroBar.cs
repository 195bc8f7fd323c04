/*
 * Shows one reborn entry as a title plus hero icons, choosing which of the entry's group lists to
 * show from the account's week number and adding icons for the heroes in each group.
 */
using System.Collections.Generic;
using SimpleJSON;
using TableUtils;
using UnityEngine;
using UnityEngine.UI;

public class NextRebornHeroBar : MonoBehaviour
{
  public CustomText TitleText;
  public HeroIcon PrefabHeroIcon;
  public RectTransform HeroIconContainer;
  private JSONNode _jHeroRebornInfo;

  void OnEnable()
  {
  }
  public void Init(JSONNode jHeroRebornInfo)
  {
    _jHeroRebornInfo = jHeroRebornInfo;
    TitleText.text = jHeroRebornInfo["Title"].Value;
    JSONArray jHeroRebornGroups = jHeroRebornInfo["RebornGroups"].AsArray;
    // Uses the week after the current one, wrapped to the group count: with WeekNumber 4 and 3
    // groups, (4 + 1) % 3 = 2, so the third group list is shown.
    int currProgressOrder = (MyAccountInfo.Instance.SystemData.Value["WeekNumber"].AsInt + 1) % jHeroRebornGroups.Count;
    JSONArray jGroupList = jHeroRebornGroups[currProgressOrder].AsArray;

    foreach (JSONNode jGroupItem in jGroupList)
    {
      bool isUsingGroupIcon = jGroupItem["UsingGroupIcon"].AsBool;
      // Items flagged UsingGroupIcon add no icons to the bar.
      if (isUsingGroupIcon == false)
      {
        List<string> listEvolveHeroIndices = Tables.HeroRebornGroupInfo.GetHeroEvolveIndicesByRebornHeroGroupIndex(jGroupItem["GroupIndex"].Value);
        foreach (string evolveHeroIndex in listEvolveHeroIndices)
        {
          JSONNode jHeroEvolveInfo = Tables.HeroEvolveInfo.Get(evolveHeroIndex);
          // Each icon is a new instance parented to the container, and nothing here removes
          // earlier icons, so each Init call adds to what is already there.
          HeroIcon goHeroIcon = Instantiate(PrefabHeroIcon, HeroIconContainer);
          goHeroIcon.Init(jHeroEvolveInfo["HeroIndex"].Value, string.Empty, string.Empty, jHeroEvolveInfo["EvolveGrade"].AsInt, 1, 1, 1, false, (JSONNode[])null, (int[])null, (JSONArray)null, (HeroReferer)null, MyEnum.HEROICON_TYPE.ONLY_IE, true, true);
          goHeroIcon.EnableClickTooltip = true;
        }
      }
    }
  }
}
