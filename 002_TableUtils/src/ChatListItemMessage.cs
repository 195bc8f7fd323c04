using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class ChatListItemMessage : MonoBehaviour
{
    public CustomText MessageText;

    public void InitPublicChat_Message(string msg)
    {
        MessageText.text = CustomText.translateText(msg);
    }

    public void InitPublicChat_GetHeroByComposite(JSONNode jData)
    {
        SetGetMessage("PublicChat_GetHeroByComposite", jData, "Hero", jData["HeroIndex"].Value);
    }

    public void InitPublicChat_GetHeroByEvolve(JSONNode jData)
    {
        SetGetMessage("PublicChat_GetHeroByEvolve", jData, "Hero", jData["HeroIndex"].Value);
    }

    public void InitPublicChat_GetHeroBySomeWhere(JSONNode jData)
    {
        SetGetMessage("PublicChat_GetHeroBySomeWhere", jData, "Hero", jData["HeroIndex"].Value);
    }

    public void InitPublicChat_GetHeroBySummon(JSONNode jData)
    {
        SetGetMessage("PublicChat_GetHeroBySummon", jData, "Hero", jData["HeroIndex"].Value);
    }

    public void InitPublicChat_GetEquipmentBySomeWhere(JSONNode jData)
    {
        SetGetMessage("PublicChat_GetEquipmentBySomeWhere", jData, "Equipment", jData["EquipmentIndex"].Value);
    }

    public void InitPublicChat_GetEquipmentByRandomEvolve(JSONNode jData)
    {
        SetGetMessage("PublicChat_GetEquipmentByRandomEvolve", jData, "Equipment", jData["EquipmentIndex"].Value);
    }

    public void InitPublicChat_GetEquipmentBySummon(JSONNode jData)
    {
        SetGetMessage("PublicChat_GetEquipmentBySummon", jData, "Equipment", jData["EquipmentIndex"].Value);
    }

    public void InitPublicChat_RollingNotice(string msg)
    {
        MessageText.text = msg;
    }

    public void InitPublicChat_ChannelJoinResult(string msg)
    {
        MessageText.text = CustomText.translateText(msg);
    }

    public void InitGuildChat_Message(string msg)
    {
        MessageText.text = msg;
    }

    // {0} 닉네임, {1} 등급을 붙인 영웅/장비 이름, {2} 진화 등급, {3} 얻은 곳
    private void SetGetMessage(string key, JSONNode jData, string type, string index)
    {
        string getFrom = jData.ContainsKey("GetFrom") ? Util.FormatTranslationString("GetBySomeWhere_" + jData["GetFrom"].Value) : string.Empty;
        MessageText.text = Util.FormatTranslationString(key, jData["Nickname"].Value, DynamicItemName.GetName(type, index), jData["EvolveGrade"].AsInt, getFrom);
    }
}
