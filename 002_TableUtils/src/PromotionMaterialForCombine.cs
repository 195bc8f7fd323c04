/*
 * Gathers combine data for one promotion material. The constructor reads the target's grade and
 * type from the PromotionMaterialInfo table, loads every grade of that type from the highest down
 * to 1, then works out the combinable count and the owned count. This table uses a Grade column,
 * where the evolve table uses EvolveMaterialGrade.
 */
using SimpleJSON;
using System.Linq;

// PromotionMaterial을 조합할때 필요한 정보들을 파싱
public class PromotionMaterialForCombine : BaseForCombine
{
    string _promotionMaterialType = string.Empty;

    public PromotionMaterialForCombine(string targetIndex)
        : base("PromotionMaterial", "PromotionMaterialInfo", "PromotionMaterialIndex", "/user/promotion-material/combine")
    {
        _targetIndex = targetIndex;
        _targetGrade = JSONManager.GetSJObject(_tableName, true)[targetIndex]["Grade"].AsInt;
        _promotionMaterialType = JSONManager.GetSJObject(_tableName, true)[targetIndex]["PromotionMaterialType"].Value;
        JSONNode table = JSONManager.GetSJObject(_tableName, true);
        // The target's own row matches its type, so First always has at least one row to return.
        var maxEvolvementGrade = table.Childs
            .Where(j => j["PromotionMaterialType"].Value == _promotionMaterialType)
            .OrderByDescending(j => j["Grade"].AsInt)
            .ToList()
            .First()["Grade"].AsInt;

        
        GetSourceData(maxEvolvementGrade);
        // Counting starts one grade below the target, because the target is combined from that
        // grade.
        _ableMaxCount = GetAbleMaxCount(_targetGrade - 1);

        // If the account's promotion-material products have no entry for the target, the owned
        // count stays 0.
        _targetOwnedCount = 0;

        var products = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetPromotionMaterialProducts();
        if (products.ContainsKey(targetIndex))
        {
            _targetOwnedCount = products[targetIndex]["Count"].AsInt;
        }
    }

    /// <summary>
    /// Adds table rows from the given grade down to 1. Account data is added only where the
    /// products contain the index. A second call would repeat a key, and Dictionary.Add throws on a
    /// repeated key.
    /// </summary>
    public void GetSourceData(int grade)
    {
        if (grade <= 0)
        {
            return;
        }

        var index = GetIndex(grade);

        dicSourceInfo.Add(grade, JSONManager.GetSJObject(_tableName, true)[index]);

        var products = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetPromotionMaterialProducts();
        if (products.ContainsKey(index))
        {
            dicSourceData.Add(grade, products[index]);
        }

        if (grade > 1)
        {
            GetSourceData(grade - 1);
        }
    }

    /// <summary>
    /// Scans the table in key order and returns the first Index that matches both the type and the
    /// grade. It returns an empty string if no row matches.
    /// </summary>
    public string GetIndex(int grade)
    {
        JSONNode table = JSONManager.GetSJObject(_tableName, true);
        foreach (var index in table.Keys)
        {
            var j = table[index];
            if (j["PromotionMaterialType"].Value == _promotionMaterialType && j["Grade"].AsInt == grade)
            {
                return j["Index"].Value;
            }
        }

        return string.Empty;
    }
}
