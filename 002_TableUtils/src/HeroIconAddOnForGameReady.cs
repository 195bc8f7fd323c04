using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class HeroIconAddOnForGameReady : MonoBehaviour
{
    public CustomText InfoText;
    public GameObject DisableCover;

    public HeroData HeroData { get; set; }

    public void Init()
    {
        InfoText.text = string.Empty;
        DisableCover.SetActive(false);
    }

    public void InitForMagicTower(MyEnum.HEROROLE_TYPE bannedHeroRoleType)
    {
        DisableCover.SetActive(HeroData.GetHeroRoleType() == bannedHeroRoleType);
    }

    public void InitForJungle(float fitHeroCombatPowerMultiplyRate, bool isInOtherTeam, HeroIcon heroIcon)
    {
        InfoText.text = fitHeroCombatPowerMultiplyRate > 1f ? "x" + fitHeroCombatPowerMultiplyRate : string.Empty;
        DisableCover.SetActive(isInOtherTeam);
    }

    public void InitForRampart(JSONNode deadHeroes)
    {
        bool dead = false;
        foreach (JSONNode deadHero in deadHeroes.Childs)
            dead |= deadHero.Value == HeroData.HeroId;
        DisableCover.SetActive(dead);
    }

    public void InitForEpisode()
    {
        InfoText.text = string.Empty;
    }

    public void InitForGameReady()
    {
        InfoText.text = string.Empty;
    }

    public void InitForRandomArena(int requiredWin)
    {
        InfoText.text = requiredWin > 0 ? requiredWin.ToString() : string.Empty;
    }

    public void ForceDispose()
    {
        HeroData = null;
    }
}
