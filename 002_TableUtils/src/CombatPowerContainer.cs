using UnityEngine;
using UnityEngine.UI;

public class CombatPowerContainer : MonoBehaviour
{
    public CustomText CombatPower;

    public int CombatPowerValue { get; private set; }

    public MyEnum.CombatPowerCompareResult Init(MyEnum.GAME_MODE gameMode, int combatPower, int compareCombatPower = 0, bool showCompareColor = true)
    {
        CombatPowerValue = combatPower;
        CombatPower.text = combatPower.ToString("N0");

        var result = compareCombatPower == 0 ? MyEnum.CombatPowerCompareResult.Disable
            : combatPower > compareCombatPower ? MyEnum.CombatPowerCompareResult.Advantage
            : combatPower == compareCombatPower ? MyEnum.CombatPowerCompareResult.Tie
            : MyEnum.CombatPowerCompareResult.Disadvantage;
        CombatPower.color = !showCompareColor || result == MyEnum.CombatPowerCompareResult.Disable || result == MyEnum.CombatPowerCompareResult.Tie ? Color.white
            : result == MyEnum.CombatPowerCompareResult.Advantage ? Color.green : Color.red;
        return result;
    }
}
