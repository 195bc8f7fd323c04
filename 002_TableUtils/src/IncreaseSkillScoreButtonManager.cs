using UnityEngine;

// 전투 중 영웅 위의 IncreaseSkillScoreButton 들을 관리. 누른 영웅을 집중 대상으로 표시하고, 다시 누르면 해제한다.
public class IncreaseSkillScoreButtonManager : MonoBehaviourSingleton<IncreaseSkillScoreButtonManager>
{
    private Hero _targetedHero;

    public void OnClickIncreaseSkillScoreButton(Hero hero)
    {
        _targetedHero = _targetedHero == hero ? null : hero;

        foreach (IncreaseSkillScoreButton button in FindObjectsOfType<IncreaseSkillScoreButton>())
        {
            bool targeted = _targetedHero != null && button.Hero == _targetedHero;
            button.Targetable.SetActive(!targeted);
            button.Targeted.gameObject.SetActive(targeted);
        }
    }
}
