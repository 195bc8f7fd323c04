/*
 * Fills one attendance reward cell from its day number and reward JSON: it picks the day's
 * background, sets up the attached reward icon and its translated description, and shows the
 * rewarded and selected markers as the caller's flags say.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AttendanceShopItem : MonoBehaviour
{
    public Image DayBackNormal;
    public Image DayBackPassed;

    public Text Day;
    public PrefabAttacher PrefabAttacher;

    public GameObject UIFX_JustRewardedPrefab;

    public GameObject Rewarded;
    public GameObject Selected;

    public CustomText Desc;

    private void OnEnable()
    {
    }

    public void Init(int initDay, int currentDay, JSONNode jReward, bool bRewarded, bool bSelected)
    {
        // The current day counts as passed, so with initDay 3 and currentDay 3 the passed
        // background shows and the normal one hides.
        DayBackNormal.SetActive(initDay > currentDay);
        DayBackPassed.SetActive(initDay <= currentDay);
        Day.text = initDay.ToString();

        PropertyIcon propertyIcon = PrefabAttacher.Get<PropertyIcon>();
        propertyIcon.InitByRewardJSON(jReward, MyEnum.RareEffectType.Default);
        // The count label is cleared so the cell shows only the icon.
        propertyIcon.Count.text = string.Empty;

        Desc.SetText(Util.GetTs(jReward["RewardsDesc"].Value));

        Rewarded.SetActive(bRewarded);
        Selected.SetActive(bSelected);
    }

    void DisplayJustRewardedEffect()
    {
        GameObject go = (GameObject)Instantiate(UIFX_JustRewardedPrefab);
        go.transform.SetParent(this.transform);
        Vector3 loc = go.transform.localPosition;
        // The effect sits at this item's local origin, moved -50 along z.
        loc.Set(0, 0, -50);
        go.transform.localPosition = loc;
    }
}
