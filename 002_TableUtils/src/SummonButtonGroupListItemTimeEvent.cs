using UnityEngine;
using UnityEngine.UI;

public class SummonButtonGroupListItemTimeEvent : MonoBehaviour
{
    public SummonButtonGroupListItem summonButtonGroupListItem;
    public CustomText LeftTimeText;

    public void SetTimeEventData(TimeEventState timeEventState)
    {
        LeftTimeText.text = TimeManager.GetLeftTimeInFormat(timeEventState.LeftTime, false);
    }
}
