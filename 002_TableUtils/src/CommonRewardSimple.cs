/*
 * Fills a simple reward row. DynamicItem draws the icon into Icon, and the count shows "x" plus
 * Util.toGN of the count, or nothing when the count is not positive. The description shows the
 * duplicate notice, else the mailbox notice for parcel packages, else nothing.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class CommonRewardSimple : MonoBehaviour
{
    public Image Icon;
    public CustomText Count;
    public CustomText Description;

    void OnEnable()
    {

    }

    public void Init(string type, string index, int count, bool duplicate, string id, bool isParcelPackage)
    {
        MonoBehaviourSingleton<DynamicItem>.Instance.CreateIcon(type, Icon.gameObject, true, MyEnum.RareEffectType.Default, index, 0, id);

        string iName = MonoBehaviourSingleton<DynamicItem>.Instance.GetName(type, index);
        
        if (count > 0)
        {
            Count.SetText(string.Format("x" + Util.toGN(count)));
        }
        else
        {
            Count.SetText(string.Empty);
        }
        
        // When both flags are true, the duplicate notice wins over the mailbox notice.
        if(duplicate)
        {
            Description.SetText("{CostumeDuplicate}");
        }
        else if(isParcelPackage)
        {
            Description.SetText("{CommonReward_CheckMailBox}");
        }
        else
        {
            Description.SetText(string.Empty);
        }
    }
}
