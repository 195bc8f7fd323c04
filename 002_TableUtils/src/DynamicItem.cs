using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class DynamicItem : MonoBehaviourSingleton<DynamicItem>
{
    private const string UIPrefabPath = "Prefabs/UI/";

    T Create<T>(GameObject container) where T : Component
    {
        return Instantiate(Resources.Load<GameObject>(UIPrefabPath + typeof(T).Name), container.transform).GetComponent<T>();
    }

    public GameObject CreateIcon(string productType, GameObject container, bool enableClickTooltip, MyEnum.RareEffectType rareEffectType, string productIndex, int count = 0, string id = "")
    {
        // 조각, 파편, 선택 상자는 제 아이콘을 쓴다
        switch (productType)
        {
            case "Piece":
                PieceIcon pieceIcon = Create<PieceIcon>(container);
                pieceIcon.EnableClickTooltip = enableClickTooltip;
                pieceIcon.Init(productIndex);
                return pieceIcon.gameObject;
            case "Shard":
                ShardIcon shardIcon = Create<ShardIcon>(container);
                shardIcon.EnableClickTooltip = enableClickTooltip;
                shardIcon.Init(productIndex);
                return shardIcon.gameObject;
            case "SelectBox":
                SelectBoxIcon selectBoxIcon = Create<SelectBoxIcon>(container);
                selectBoxIcon.EnableClickTooltip = enableClickTooltip;
                selectBoxIcon.Init(productIndex);
                return selectBoxIcon.gameObject;
        }

        // the product's own icon (its image) that a PropertyIcon holds
        GameObject icon = new GameObject(productType + "Icon");
        icon.transform.SetParent(container.transform, false);
        string imageName = string.IsNullOrEmpty(productIndex) && TableUtils.Tables.PropertyInfo.Containskey(productType)
            ? TableUtils.Tables.PropertyInfo.Get(productType)["ImageName"].Value   // a currency: its property's image
            : productType + "_" + productIndex;
        icon.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Property/" + imageName);
        return icon;
    }

    public void InitIcon(string productType, GameObject iconObject, bool enableClickTooltip, bool showRareEffect, string productIndex, int count, string id)
    {
        iconObject.GetComponentInChildren<PropertyIcon>().Init(productType, productIndex, count, showRareEffect ? MyEnum.RareEffectType.Default : MyEnum.RareEffectType.Never);
    }

    // param: { productIndex }
    public GameObject GetIcon(string productType, GameObject container, bool enableClickTooltip, MyEnum.RareEffectType rareEffectType, object[] param)
    {
        return CreateIcon(productType, container, enableClickTooltip, rareEffectType, (string)param[0]);
    }

    public HeroIcon GetHeroIcon(HeroData heroData, GameObject container, bool enableClickTooltip)
    {
        HeroIcon heroIcon = Create<HeroIcon>(container);
        heroIcon.EnableClickTooltip = enableClickTooltip;
        heroIcon.Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILEP, false, false);
        return heroIcon;
    }

    public GodIcon GetGodIcon(string godHeroIndex, string costumeIndex, Transform container, bool enableClickTooltip)
    {
        GodIcon godIcon = Create<GodIcon>(container.gameObject);
        godIcon.Init(godHeroIndex, costumeIndex);
        return godIcon;
    }

    public GameObject GetMasterSkillIcon(string masterSkillIndex, GameObject container)
    {
        return CreateIcon("MasterSkill", container, true, MyEnum.RareEffectType.Never, masterSkillIndex);
    }

    public string GetName(string productType, JSONNode productIndex, bool withRarity = true)
    {
        return DynamicItemName.GetName(productType, productIndex == null ? string.Empty : productIndex.Value, withRarity);
    }

    public Sprite GetCostSprite(string currencyType)
    {
        JSONNode jProperty = JSONManager.GetSJObject("PropertyInfo", true)[currencyType];
        return Resources.Load<Sprite>("Textures/Property/" + jProperty["ImageName"].Value);
    }
}
