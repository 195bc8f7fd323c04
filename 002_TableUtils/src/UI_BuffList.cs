using UnityEngine;

// 영웅 UI 바의 버프 아이콘 목록: 바의 영웅에게 버프가 걸리면 아이콘(BattleSkillIcon)을 이 오브젝트의 자식으로 만든다.
public class UI_BuffList : MonoBehaviour
{
    public BattleSkillIcon BattleSkillIconPrefab;

    private void Awake()
    {
        Hero.BuffAddedHandler += OnBuffAdded;
    }

    private void OnDestroy()
    {
        Hero.BuffAddedHandler -= OnBuffAdded;
    }

    private void OnBuffAdded(Hero hero, Hero.BuffAuraData bad)
    {
        if (hero != GetComponentInParent<UIBar>().Hero)
            return;
        BattleSkillIcon icon = Instantiate(BattleSkillIconPrefab, transform);
        icon.Init(hero, bad, ((RectTransform)transform).rect.width, transform);
    }

    public void RemoveAll()
    {
        transform.DestroyAllChildren();
    }
}
