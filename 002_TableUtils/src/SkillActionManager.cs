using System;
using System.Collections.Generic;

public class SkillActionManager : MonoBehaviourSingleton<SkillActionManager>
{
    public delegate void CustomCmd_Die_Delegate(Hero hero);
    public delegate void BeginBackgroundColor_Delegate(List<Hero> hiddenHeroes);

    public static event CustomCmd_Die_Delegate CustomCmd_Die_Handler;
    public static event BeginBackgroundColor_Delegate BeginBackgroundColor_Handler;
    public static event Action EndBackgroundColor_Handler;

    public void Die(Hero hero)
    {
        if (CustomCmd_Die_Handler != null) CustomCmd_Die_Handler(hero);
    }

    // 스킬 연출 중 배경을 어둡게 하고 연출에 참여하지 않는 영웅들을 가림
    public void BeginBackgroundColor(List<Hero> hiddenHeroes)
    {
        if (BeginBackgroundColor_Handler != null) BeginBackgroundColor_Handler(hiddenHeroes);
    }

    public void EndBackgroundColor()
    {
        if (EndBackgroundColor_Handler != null) EndBackgroundColor_Handler();
    }
}
