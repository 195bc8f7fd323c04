using UnityEngine.UI;
using SimpleJSON;

public static class DynamicItemName
{
    // 영웅/장비는 번역 표의 이름, 그 외는 PropertyInfo 의 이름. withRarity 면 등급을 앞에 붙임
    public static string GetName(string type, string index, bool withRarity = true)
    {
        string name;
        string rarity = string.Empty;
        if (type == "Hero")
        {
            // 보상의 영웅은 진화 정보(HeroEvolveInfo)의 Index 로도 온다 (Hero001_3)
            string heroIndex = TableUtils.Tables.HeroEvolveInfo.Containskey(index) ? TableUtils.Tables.HeroEvolveInfo.Get(index)["HeroIndex"].Value : index;
            name = Util.FormatTranslationString("HeroName_" + heroIndex);
            rarity = TableUtils.Tables.HeroInfo.Get(heroIndex)["Rarity"].Value;
        }
        else if (type == "Equipment")
        {
            name = Util.FormatTranslationString("EquipmentName_" + index);
            rarity = TableUtils.Tables.EquipmentInfo.Get(index)["Rarity"].Value;
        }
        else if (!string.IsNullOrEmpty(index) && JSONManager.GetSJObject(type + "Info", true)[index].ContainsKey("Name"))
        {
            // 룬/조각/상자 등은 그 종류의 표(RuneInfo...)에 있는 이름
            name = Util.FormatTranslationString(JSONManager.GetSJObject(type + "Info", true)[index]["Name"].Value);
        }
        else
        {
            JSONNode jProperty = JSONManager.GetSJObject("PropertyInfo", true)[type];
            name = jProperty.ContainsKey("Name") ? Util.FormatTranslationString(jProperty["Name"].Value) : type;
        }

        if (withRarity && string.IsNullOrEmpty(rarity) == false)
            name = Util.FormatTranslationString(type + "Rarity_" + rarity) + " " + name;
        return name;
    }

    // index 가 없으면 문자열 index(stringIndex)의 이름을 보인다.
    public static void GetNameLayout(string type, JSONNode index, CustomText nameText, string stringIndex = null)
    {
        nameText.SetText("{0}", GetName(type, index != null ? index.Value : stringIndex ?? string.Empty));
    }
}
