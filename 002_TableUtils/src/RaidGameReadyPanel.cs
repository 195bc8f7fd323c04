using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 레이드 파티 준비 화면. 파티 정보(RaidManager.RaidPartyData)의 레이드 이름과 파티원, 출전 영웅 선택(내 영웅 목록)을 보여준다.
public class RaidGameReadyPanel : MonoBehaviourSingleton<RaidGameReadyPanel>
{
    public CustomText RaidNameText;
    public CustomText PartyMembersText;
    public ExtendButton GlobalBackwardButton;
    public RaidGameReadyHeroIcon RaidGameReadyHeroIconPrefab;
    public Transform HeroListContainer;

    private readonly List<RaidGameReadyHeroIcon> _heroIcons = new List<RaidGameReadyHeroIcon>();

    protected override void Awake()
    {
        base.Awake();
        GlobalBackwardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(gameObject));
    }

    void OnEnable()
    {
        RaidManager.Instance.RaidPartyData.TakeUntilDisable(this).Subscribe(UpdateUI).AddTo(this);
        UpdateHeroList();
    }

    void UpdateUI(JSONClass partyData)
    {
        RaidNameText.text = partyData.ContainsKey("Act") ? RaidManager.GetRaidName(partyData["Act"].AsInt, partyData["Step"].AsInt) : string.Empty;
        PartyMembersText.text = string.Join("\n", partyData["Members"].Childs.Select(member => member["Nickname"].Value).ToArray());
    }

    void UpdateHeroList()
    {
        foreach (var icon in _heroIcons)
            Destroy(icon.gameObject);
        _heroIcons.Clear();

        foreach (HeroData heroData in MyAccountInfo.Instance.GetAllHeroDataByUnitType(MyEnum.UnitType.Hero).OrderByDescending(hero => hero.GetCombatPower()))
        {
            RaidGameReadyHeroIcon icon = Instantiate(RaidGameReadyHeroIconPrefab, HeroListContainer);
            icon.SetData(heroData);
            icon.UpdateDisplayedItem();
            icon.Button.OnClickAsObservable().TakeUntilDestroy(icon).Subscribe(_ => OnClickHeroIcon(icon));
            _heroIcons.Add(icon);
        }
    }

    // 선택한 영웅에는 파티에서의 내 번호(P1, P2...)가 표시된다.
    void OnClickHeroIcon(RaidGameReadyHeroIcon icon)
    {
        foreach (var heroIcon in _heroIcons)
            heroIcon.UpdateState(MyEnum.RaidGameReadyHeroIconStateType.Selectable);
        var members = RaidManager.Instance.RaidPartyData.Value["Members"].Childs.ToList();
        icon.UpdateState(MyEnum.RaidGameReadyHeroIconStateType.Selected, members.FindIndex(member => member["Nickname"].Value == MyAccountInfo.Instance.Nickname.Value));
    }
}
