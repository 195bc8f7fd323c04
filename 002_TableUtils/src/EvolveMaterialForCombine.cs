/*
 * Gathers combine data for one evolve material. The constructor reads the target's type and grade
 * from the EvolveMaterialInfo table, loads every grade of that type from the highest down to 1,
 * then works out how many targets can be combined and how many the account owns.
 */
using SimpleJSON;
using System.Linq;

// EvolveMaterial을 조합할때 필요한 정보들을 파싱
public class EvolveMaterialForCombine : BaseForCombine
{
    string _evolveMaterialType = string.Empty;

    public EvolveMaterialForCombine(string targetIndex)
        : base("EvolveMaterial", "EvolveMaterialInfo", "EvolveMaterialIndex", "/user/evolve-material/combine")
    {
        _targetIndex = targetIndex;
        _evolveMaterialType = JSONManager.GetSJObject(_tableName, true)[targetIndex]["EvolveMaterialType"].Value;
        _targetGrade = JSONManager.GetSJObject(_tableName, true)[targetIndex]["EvolveMaterialGrade"].AsInt;
        JSONNode table = JSONManager.GetSJObject(_tableName, true);
        // First cannot fail here, because the target's own row matches its own type.
        var maxEvolvementGrade = table.Childs
            .Where(j => j["EvolveMaterialType"].Value == _evolveMaterialType)
            .OrderByDescending(j => j["EvolveMaterialGrade"].AsInt)
            .ToList()
            .First()["EvolveMaterialGrade"].AsInt;

        GetSourceData(maxEvolvementGrade);
        // Counting starts one grade below the target, because the target is combined from that
        // grade.
        _ableMaxCount = GetAbleMaxCount(_targetGrade - 1);

        // If the account's evolve-material products have no entry for the target, the owned count
        // stays 0.
        _targetOwnedCount = 0;

        var products = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetEvolveMaterialProducts();
        if (products.ContainsKey(targetIndex))
        {
            _targetOwnedCount = products[targetIndex]["Count"].AsInt;
        }
    }

    /// <summary>
    /// Recurses from the given grade down to 1. Dictionary.Add throws on a grade that is already
    /// present, so this runs once per instance. Owned data is added only for indexes found in the
    /// account products.
    /// </summary>
    public void GetSourceData(int grade)
    {
        if (grade <= 0)
        {
            return;
        }

        var index = GetIndex(grade);

        dicSourceInfo.Add(grade, JSONManager.GetSJObject(_tableName, true)[index]);

        var products = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetEvolveMaterialProducts();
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
    /// Returns the Index of the first row that matches both the type and the grade, or an empty
    /// string when no row matches.
    /// </summary>
    public string GetIndex(int grade)
    {
        JSONNode table = JSONManager.GetSJObject(_tableName, true);
        foreach (var index in table.Keys)
        {
            var j = table[index];
            if (j["EvolveMaterialType"].Value == _evolveMaterialType && j["EvolveMaterialGrade"].AsInt == grade)
            {
                return j["Index"].Value;
            }
        }

        return string.Empty;
    }
}
