using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 레이드 파티 준비 화면. 파티 정보(RaidManager.RaidPartyData)의 레이드 이름과 파티원을 보여준다.
public class RaidGameReadyPanel : MonoBehaviourSingleton<RaidGameReadyPanel>
{
    public CustomText RaidNameText;
    public CustomText PartyMembersText;
    public ExtendButton GlobalBackwardButton;

    protected override void Awake()
    {
        base.Awake();
        GlobalBackwardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(gameObject));
    }

    void OnEnable()
    {
        RaidManager.Instance.RaidPartyData.TakeUntilDisable(this).Subscribe(UpdateUI).AddTo(this);
    }

    void UpdateUI(JSONClass partyData)
    {
        RaidNameText.text = partyData.ContainsKey("Act") ? RaidManager.GetRaidName(partyData["Act"].AsInt, partyData["Step"].AsInt) : string.Empty;
        PartyMembersText.text = string.Join("\n", partyData["Members"].Childs.Select(member => member["Nickname"].Value).ToArray());
    }
}
