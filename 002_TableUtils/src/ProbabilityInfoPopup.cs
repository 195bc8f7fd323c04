/*
 * Lists probability entries passed in as a list of Data objects, adding one list item for each
 * entry that has a probability info index. After each rebuild, and again on every enable, a
 * coroutine resizes the scroll view to fit the items.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProbabilityInfoPopup : PopupBase
{
    #region FIELD
    /// <summary>
    /// One entry of the popup; the box groups and interrupt rewards are optional and default to
    /// null.
    /// </summary>
    public class Data
    {
        public string Title;
        public string ProbabilityInfoIndex;
        public JSONArray RandomBoxGroups;
        public JSONArray InterruptRewards;

        public Data(string title, string probabilityInfoIndex, JSONArray groups = null, JSONArray interruptRewards = null)
        {
            Title = title;
            ProbabilityInfoIndex = probabilityInfoIndex;
            RandomBoxGroups = groups;
            InterruptRewards = interruptRewards;  
        }
    }

    public ScrollRect ScrollView;
    public CustomLayoutManager CustomLayoutManager;

    private List<Data> _listData;
    #endregion

    #region Function

    protected override void ApplyData()
    {
        base.ApplyData();

        _listData = (List<Data>)_data[0];

        UpdateUI();
    }

    void OnEnable()
    {
        StartCoroutine(ReSize());
    }

    void UpdateUI()
    {
        if (_isApplyDataComplete == false)
            return;

        // Previous items are released first, so a rebuild replaces the old list instead of adding
        // to it.
        CustomLayoutManager.ReleaseAll();

        foreach (var data in _listData)
        {
            if (!string.IsNullOrEmpty(data.ProbabilityInfoIndex))
            {
                ProbabilityInfoListItem item = CustomLayoutManager.Get<ProbabilityInfoListItem>();

                // 타이틀 존재 여부 확인
                bool existTitle = _listData.Count > 1;
                item.Init(data, existTitle);
            }
        }

        StartCoroutine(ReSize());
    }

    IEnumerator ReSize()
    {
        //레이아웃과 그리드 리사이징
        yield return new WaitForFixedUpdate();
        // Runs one fixed update after the rebuild, then sets the scroll content height from the
        // layout's RectTransform.
        Util.ResetPreferredHeight_OfScrollView(ScrollView, CustomLayoutManager.GetComponent<RectTransform>());
    }
    #endregion
}
