/*
 * Confirmation popup for recycling a hero. It shows the hero icon and one list item for each rune
 * returned by GetRecycleRunes, and clicking a rune shows a tooltip with its name. The buttons are
 * subscribed in OnEnable and released on disable, so each time the popup is enabled they are wired
 * once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;

public class HeroRecycleConfirmPopup : PopupBase
{
    public PrefabAttacher HeroIconAttacher;
    public RuneListItem RuneListItemPrefab;
    public GameObject RuneIconContainer;
    public ExtendButton ConfirmButton;
    public ExtendButton CancelButton;

    Action _onConfirm;

    void OnEnable()
    {
        // Confirm closes the popup and then calls the callback that ApplyData stored.
        ConfirmButton.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                const float delayTime = 0f;
                Util.DelayAction(delayTime, () =>
                {
                    ClosePopup();
                    _onConfirm();
                });
            })
            .AddTo(this);

        CancelButton.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                ClosePopup();
            })
            .AddTo(this);
    }

    protected override void ApplyData()
    {
        base.ApplyData();
        // _data holds the hero at index 0 and the confirm callback at index 1.
        var heroData = (HeroData)_data[0];
        _onConfirm = (Action)_data[1];

        HeroIconAttacher.Get<HeroIcon>().Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILE, true, true);
        HeroIconAttacher.Get<HeroIcon>().EnableClickTooltip = true;

        // 영웅과 장착되어 있는 룬들을 초기화 한다.
        var runes = TableUtils.Tables.RuneInfo.GetRecycleRunes(heroData);
        foreach (var rune in runes)
        {
            var listItem = Instantiate(RuneListItemPrefab, RuneIconContainer.transform);
            listItem.SetData(rune);

            // click event!
            listItem.RuneIconAttacher.Get<RuneIcon>().Button.OnClickAsObservable()
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                {
                    MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipText(
                        rune["Name"].Value,
                        string.Empty,
                        listItem.gameObject,
                        false);
                })
                .AddTo(this);
        }
    }
}
