using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 전투 결과 화면: 모드의 결과 { Win, Rewards, RampartHeroes } 의 승패와 보상(재화는 재화로), 성벽의 영웅들을 보인다.
public class Battle_Panel_Result : MonoBehaviourSingleton<Battle_Panel_Result>
{
    // 결과에서 재화로 보이는 보상 (BackgroundPlayCompletePopup 과 같다)
    static readonly string[] CurrencyTypes = { Constants.Type.Gold, Constants.Type.MagicGem, Constants.Key.MagicTowerToken, Constants.Key.ArenaToken, Constants.Key.SiegeToken, Constants.Key.CastleToken, Constants.Key.SkirmishToken };

    public Button _exitToWorldMapButton;
    public Button _exitButton;
    public CustomText ResultText;
    public Transform RewardContainer;
    public BattleResultRewardItem RewardItemPrefab;
    public CurrencyRewardInBattleResult CurrencyRewardPrefab;
    public BattleResultRampartHero RampartHeroPrefab;

    protected override void Awake()
    {
        base.Awake();
        _exitToWorldMapButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => MonoBehaviourSingleton<BattleSceneManager>.Instance.ExitBattle());
        _exitButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => MonoBehaviourSingleton<BattleSceneManager>.Instance.ExitBattle());
    }

    public void ApplyData(object[] args)
    {
        JSONNode jResult = (JSONNode)args[0];
        ResultText.SetText(jResult["Win"].AsBool ? "{BattleResult_Win}" : "{BattleResult_Lose}");
        RewardContainer.DestroyAllChildren();
        foreach (JSONNode jReward in jResult["Rewards"].Childs)
        {
            if (CurrencyTypes.Contains(jReward["Type"].Value))
            {
                Instantiate(CurrencyRewardPrefab, RewardContainer).Init(jReward["Type"].Value, jReward["Count"].AsInt, 0f);
                continue;
            }
            BattleResultRewardItem item = Instantiate(RewardItemPrefab, RewardContainer);
            item._productIcon.InitByRewardJSON(jReward);
            item._object.SetActive(true);
        }
        foreach (JSONNode jHero in jResult["RampartHeroes"].Childs)
        {
            string nickname = jHero["Nickname"].Value;
            BattleResultRampartHero.RampartHeroType type = nickname == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value ? BattleResultRampartHero.RampartHeroType.Me
                : MonoBehaviourSingleton<MyFriendsInfo>.Instance.IsMyFriend(nickname) ? BattleResultRampartHero.RampartHeroType.MyFriend : BattleResultRampartHero.RampartHeroType.None;
            Instantiate(RampartHeroPrefab, RewardContainer).Init(type, nickname, jHero["Index"].Value, jHero["Level"].AsInt, jHero["EvolveGrade"].AsInt, jHero["TranscendenceGrade"].AsInt, jHero["PromotionGrade"].AsInt);
        }
    }
}
