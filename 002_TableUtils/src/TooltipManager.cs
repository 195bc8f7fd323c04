using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class TooltipManager : MonoBehaviourSingleton<TooltipManager>
{
    private const string TooltipPrefabPath = "Prefabs/UI/Tooltip/";

    private TooltipParent _tooltip;

    public static void LocateToProperPosition(GameObject trigger, GameObject tooltip, bool above, float offsetX, float offsetY)
    {
        if (trigger == null || tooltip == null)
            return;
        tooltip.transform.position = trigger.transform.position + new Vector3(offsetX, above ? offsetY : -offsetY, 0f);
    }

    public void DisplayTooltipText(string title, string description, GameObject trigger, bool autoPosition = true)
    {
        Display<TooltipText>(trigger, autoPosition).Set(title, description);
    }

    public void DisplayTooltipPiece(string pieceIndex, GameObject trigger, bool autoPosition = true)
    {
        Display<TooltipPiece>(trigger, autoPosition).Set(pieceIndex);
    }

    public void DisplayTooltipShard(string shardIndex, GameObject trigger, bool autoPosition = true)
    {
        Display<TooltipShard>(trigger, autoPosition).Set(shardIndex);
    }

    public void DisplayTooltipSelectBox(string selectBoxIndex, GameObject trigger, bool autoPosition = true)
    {
        Display<TooltipSelectBox>(trigger, autoPosition).Set(selectBoxIndex);
    }

    public void DisplayTooltipGuildWarScore(MyEnum.GuildWarTeamType guildWarTeamTypeForOwner, GameObject trigger)
    {
        Display<TooltipGuildWarScore>(trigger, true).Init(guildWarTeamTypeForOwner);
    }

    public void DisplayTooltipEquipment(string equipmentIndex, string equipmentId, int level, string heroId, GameObject trigger)
    {
        JSONNode equipmentInfo = TableUtils.Tables.EquipmentInfo.Get(equipmentIndex);
        Display<TooltipText>(trigger, true).Set(equipmentInfo["Name"].Value, CustomText.translateTextWithParams("{Lv.}", level));
    }

    public void DisplayTooltipSkill(string skillIndex, string skillDirectionIndex, int skillLevel, int nextLevel, double combatPowerUpRate, double combatPowerUpRateAfter, int evolveGrade, GameObject trigger, bool autoPosition = true)
    {
        string name = TableUtils.Tables.SkillDirectionInfo.Get(skillDirectionIndex)["Name"].Value;
        string description = TableUtils.Tables.SkillInfo.Get(skillIndex)["SkillMainFunctionDesc"].Value;
        Display<TooltipText>(trigger, autoPosition).Set(name + " " + CustomText.translateTextWithParams("{Lv.}", skillLevel), description);
    }

    public void DisplayTooltipTalent(string heroIndex, int evolveGrade, GameObject trigger, bool autoPosition = true)
    {
        JSONNode evolveInfo = JSONManager.GetSJObject("HeroEvolveInfo", "MyJSONs")[heroIndex + "_" + Mathf.Max(2, evolveGrade)];
        Display<TooltipText>(trigger, autoPosition).Set(evolveInfo["TalentName"].Value, Util.DecodeDescription(evolveInfo, "TalentDescription", 1));
    }

    public void DisplayTooltipMaxLevelUpMaterial(string maxLevelUpMaterialIndex, GameObject trigger)
    {
        JSONNode materialInfo = JSONManager.GetSJObject("MaxLevelUpMaterialInfo", "MyJSONs")[maxLevelUpMaterialIndex];
        Display<TooltipText>(trigger, true).Set(materialInfo["Name"].Value, materialInfo["Description"].Value);
    }

    public void RemoveTooltip(TooltipParent tooltip)
    {
        if (_tooltip != null && (_tooltip == tooltip || _tooltip.gameObject == tooltip.gameObject))
            RemoveAllTooltip();
        else if (tooltip != null)
            Destroy(tooltip.gameObject);
    }

    public bool RemoveAllTooltip()
    {
        if (_tooltip == null)
            return false;
        Destroy(_tooltip.gameObject);
        _tooltip = null;
        return true;
    }

    private T Display<T>(GameObject trigger, bool autoPosition) where T : TooltipParent
    {
        RemoveAllTooltip();
        T tooltip = Instantiate(Resources.Load<GameObject>(TooltipPrefabPath + typeof(T).Name), transform).GetComponent<T>();
        if (autoPosition)
            LocateToProperPosition(trigger, tooltip.gameObject, true, 0f, 0f);
        _tooltip = tooltip;
        return tooltip;
    }
}
