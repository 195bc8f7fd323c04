/*
 * Shows the summon temple time events that are running now, and rebuilds the list each time the
 * account's time event data changes. OnEnable subscribes to that stream for as long as the
 * component stays enabled. Each emission destroys the old labels, asks
 * GetOpenedSummonTempleTimeEvent for event keys and clones the hidden prefab once per key. The
 * background image shows only when at least one key exists.
 */
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SummonTempleEventNotice : MonoBehaviour
{
    public Image BackImage;
    public Transform Container;
    public CustomText EventNamePrefab;

    void Awake()
    {
        // The prefab is used only as a template for clones, so it is hidden here and each clone is
        // activated explicitly.
        EventNamePrefab.SetActive(false);
    }

    void OnEnable()
    {
        MonoBehaviourSingleton<MyAccountInfo>.Instance.TimeEventDatas.TakeUntilDisable(this).Subscribe(_ => 
        {
            Container.DestroyAllChildren();

            var events = GetOpenedSummonTempleTimeEvent();
            foreach(var e in events)
            {
                CustomText instance = Instantiate(EventNamePrefab, Container);
                // Each key is wrapped as a braces-delimited name token, so key "X" gives
                // "{SummonTempleTimeEventName_X}".
                instance.text = "{SummonTempleTimeEventName_" + e + "}";
                instance.SetActive(true);
            }

            BackImage.enabled = events.Count > 0;
        }).AddTo(this);
    }

    public List<string> GetOpenedSummonTempleTimeEvent()
    {
        List<string> events = new List<string>();

        // Table groups come first in the table's grouping order, followed by up to three fixed
        // keys, and the labels appear in this order. Each group is judged by its first entry only.
        var list = TableUtils.Tables.SummonTempleInfo.SummonTempleInfosGroupingByType;
        foreach(var item in list)
        {
            JSONNode node = item.Value[0];
            string type = node["Type"].Value;
            bool useTimeEventForNewTab = node["UseTimeEventForNewTab"].AsBool;
            if (useTimeEventForNewTab)
            {
                // Counts only SummonTemple events whose custom parameters name this group's type.
                var activatedEvents = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventsBy(MyEnum.TimeEventWhat.SummonTemple, hasCustomParams: true, where: item_ => item_.TimeEventData["CustomParams"]["SummonTempleType"].Value == type);
                if (activatedEvents.Count > 0)
                {
                    events.Add(type);
                }
            }
        }

        var milageMultiply = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventsBy(MyEnum.TimeEventWhat.SummonTempleMileageMultiply, hasCustomParams: true);
        if (milageMultiply.Count > 0)
        {
            events.Add(MyEnum.TimeEventWhat.SummonTempleMileageMultiply.ToString());
        }

        var mileageRewardMultiply = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventsBy(MyEnum.TimeEventWhat.SummonTempleMileageRewardMultiply, hasCustomParams: true);
        if(mileageRewardMultiply.Count > 0)
        {
            events.Add(MyEnum.TimeEventWhat.SummonTempleMileageRewardMultiply.ToString());
        }

        // A running SummonTemple event for the GearTemple type adds the separate key
        // "GearTempleLx2", whatever that group's UseTimeEventForNewTab flag says.
        var gearLxMultiply = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventsBy(MyEnum.TimeEventWhat.SummonTemple, hasCustomParams: true, where: item => item.TimeEventData["CustomParams"]["SummonTempleType"].Value == MyEnum.SummonTempleType.GearTemple.ToString());
        if(gearLxMultiply.Count > 0)
        {
            events.Add("GearTempleLx2");
        }

        return events;
    }
}
