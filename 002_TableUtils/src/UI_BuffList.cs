using UnityEngine;

// 영웅 UI 바의 버프 아이콘 목록: 아이콘(BattleSkillIcon)은 이 오브젝트의 자식이다.
public class UI_BuffList : MonoBehaviour
{
    public void RemoveAll()
    {
        transform.DestroyAllChildren();
    }
}
