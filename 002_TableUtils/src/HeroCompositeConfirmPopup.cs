/*
 * Confirmation popup for combining heroes. It shows the heroes that will be used up, a dimmed icon
 * for the result one evolve grade higher, and the role icon of the result. Awake wires the buttons
 * once, and ApplyData supplies the callback that Confirm runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;

public class HeroCompositeConfirmPopup : PopupBase
{
    public PrefabAttacher[] VictimHeroIconAttachers;
    public PrefabAttacher NewHeroIconAttacher;
    public AtlasRawImage NewHeroRoleIconImage;
    public ExtendButton ConfirmButton;
    public ExtendButton CancelButton;

    Action _onConfirm;

    void Awake()
    {
        // Confirm closes the popup first and then calls _onConfirm, so ApplyData must have run
        // before the button is clicked.
        ConfirmButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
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
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                ClosePopup();
            })
            .AddTo(this);

        base.Awake();
    }

    protected override void ApplyData()
    {
        base.ApplyData();
        
        // _data is read by position: the hero list, an int, then the confirm callback.
        var heroDataList = (List<HeroData>)_data[0];
        var newHeroEvolveGrade = (int)_data[1];
        _onConfirm = (Action)_data[2];


        // VictimHeroIconAttachers needs at least as many entries as the list. The list must not be
        // empty, because the lines below read its first hero.
        for (int i = 0; i < heroDataList.Count; i++)
        {
            VictimHeroIconAttachers[i].Get<HeroIcon>().Init(heroDataList[i], MyEnum.HEROICON_TYPE.ONLY_ILE, true, true);
            VictimHeroIconAttachers[i].Get<HeroIcon>().EnableClickTooltip = true;
        }

        // 새로 생성되는 Hero를 보여줄 Icon: 흐리게
        NewHeroIconAttacher.Get<HeroIcon>().InitAsUnknown(heroDataList[0].EvolveGrade.Value + 1, 0, 0, 0, MyEnum.HEROICON_TYPE.ONLY_ILE);

        Singleton<TextureAtlasManager>.Instance.GetImage(
            TextureAtlasManager.KIND.ETC, heroDataList[0].GetHeroRoleTypeAsString(), NewHeroRoleIconImage, true);
    }
}
