/*
 * Lists the heroes set for a summon temple event. ApplyData stores the event index from the first
 * data element and calls UpdateUI, which reads HeroIndices for that event from
 * SummonTempleEventInfo. It creates one SummonHeroItem per entry under this popup's transform,
 * then starts the ReSize coroutine, which waits one fixed update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class NextSummonTempleHeroPopup : PopupBase 
{
    public GameObject PrefabContainer;
    public SummonHeroItem PrefabSummonHeroItem;

    private string SummonTempleEventIndex;

    protected override void ApplyData() {
        // Assigned before base.ApplyData so the event index is already set when UpdateUI runs.
        SummonTempleEventIndex = (string)_data[0];

        base.ApplyData();

        UpdateUI();
    }

    void OnEnable()
    {
        // Skips the coroutine until data has been applied at least once.
        if (!_isApplyDataComplete)
            return;

        StartCoroutine(ReSize());
    }

    void UpdateUI()
    {
        var nextHeroList = JSONManager.GetSJObject("SummonTempleEventInfo", true)[SummonTempleEventIndex]["HeroIndices"];
        // An empty HeroIndices array creates no items.
        foreach (JSONNode nextHeroIndex in nextHeroList.AsArray)
        {
            SummonHeroItem item = GameObject.Instantiate(PrefabSummonHeroItem, gameObject.transform);
            item.Init(nextHeroIndex.Value);
        }

        StartCoroutine(ReSize());
    }

    //UI ReSize
    IEnumerator ReSize()
    {
        //Wait a renderer
        yield return new WaitForFixedUpdate();
    }
}
