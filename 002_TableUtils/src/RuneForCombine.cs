/*
 * Gathers combine data for one rune. A rune family is the set of rows that share both SlotType and
 * OptionType, and EvolveGrade is the grade within that family. The constructor loads every grade
 * of the family from the highest down to 1, then works out the combinable count from the grade
 * below the target and the owned count from the account's rune products.
 */
using SimpleJSON;
using System.Linq;

// Rune을 조합할때 필요한 정보들을 파싱
public class RuneForCombine : BaseForCombine
{
    /// <summary>
    /// These two values together pick the rows that belong to the target's family in both the LINQ
    /// query and GetIndex.
    /// </summary>
    string _slotType = string.Empty;
    string _optionType = string.Empty;

    public RuneForCombine(string targetIndex)
        : base("Rune", "RuneInfo", "RuneIndex", "/user/rune/combine")
    {
        _targetIndex = targetIndex;
        _targetGrade = JSONManager.GetSJObject(_tableName, true)[targetIndex]["EvolveGrade"].AsInt;
        _slotType = JSONManager.GetSJObject(_tableName, true)[targetIndex]["SlotType"].Value;
        _optionType = JSONManager.GetSJObject(_tableName, true)[targetIndex]["OptionType"].Value;

        JSONNode table = JSONManager.GetSJObject(_tableName, true);
        // The target's own row is in its family, so First does not run on an empty list.
        var maxEvolvementGrade = table.Childs
            .Where(j => j["SlotType"].Value == _slotType && j["OptionType"].Value == _optionType)
            .OrderByDescending(j => j["EvolveGrade"].AsInt)
            .ToList()
            .First()["EvolveGrade"].AsInt;

        GetSourceData(maxEvolvementGrade);
        // Counting starts one grade below the target, because the target is combined from that
        // grade.
        _ableMaxCount = GetAbleMaxCount(_targetGrade - 1);

        // If the account's rune products have no entry for the target, the owned count stays 0.
        _targetOwnedCount = 0;

        var products = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetRuneProductDictionary();
        if (products.ContainsKey(targetIndex))
        {
            _targetOwnedCount = products[targetIndex]["Count"].AsInt;
        }
    }

    /// <summary>
    /// Adds rows from the given grade down to 1, one recursive call per grade. Owned data is added
    /// only where the rune products contain the index. Dictionary.Add throws if a grade has already
    /// been added.
    /// </summary>
    public void GetSourceData(int grade)
    {
        if (grade <= 0)
        {
            return;
        }

        var index = GetIndex(grade);

        dicSourceInfo.Add(grade, JSONManager.GetSJObject(_tableName, true)[index]);

        var products = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetRuneProductDictionary();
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
    /// Returns the Index of the first row whose slot, option and grade all match, or an empty
    /// string when none matches.
    /// </summary>
    public string GetIndex(int grade)
    {
        JSONNode table = JSONManager.GetSJObject(_tableName, true);
        foreach (var index in table.Keys)
        {
            var j = table[index];
            if (j["SlotType"].Value == _slotType && j["OptionType"].Value == _optionType && j["EvolveGrade"].AsInt == grade)
            {
                return j["Index"].Value;
            }
        }

        return string.Empty;
    }
}
