/*
 * Holds the table names and per-grade data shared by the rune, promotion-material and
 * evolve-material combine helpers, and works out how many items of a grade can be made. Subclass
 * constructors fill dicSourceInfo and dicSourceData by grade before they call GetAbleMaxCount,
 * which reads only those two dictionaries.
 */
using SimpleJSON;
using System.Collections.Generic;

// Rune, PromotionMaterial, EvolveMaterial이 동일하게 가지고 있는 모든 정보
public class BaseForCombine
{
    public enum MaterialType
    {
        Promotion,
        Evolvement,
        Rune,
    }

    public string _tableName { get; private set; }
    public string _productType { get; private set; }
    public string _parameterNameOfIndex { get; private set; }
    public string _url { get; private set; }

    // 조합 가능한 최대 갯수
    public int _ableMaxCount { get; protected set; }
    // 대상의 보유 갯수
    public int _targetOwnedCount { get; protected set; }
    // 대상의 기본 정보
    public string _targetIndex { get; protected set; }
    // 대상의 등급
    public int _targetGrade { get; protected set; }

    // 소모 재료의 기본 정보
    public Dictionary<int, JSONNode> dicSourceInfo { get; protected set; }
    // 소모 재료의 보유 데이터
    public Dictionary<int, JSONNode> dicSourceData { get; protected set; }

    /// <summary>
    /// Both dictionaries start empty, and subclasses fill them.
    /// </summary>
    public BaseForCombine(string productType, string tableName, string parameterNameOfIndex, string url)
    {
        dicSourceInfo = new Dictionary<int, JSONNode>();
        dicSourceData = new Dictionary<int, JSONNode>();

        _productType = productType;
        _tableName = tableName;
        _parameterNameOfIndex = parameterNameOfIndex;
        _url = url;
    }

    /// <summary>
    /// Owned items of this grade count, and so do the items that can be made from the grade below
    /// (found by recursion); CountForCombine is the number needed per combine, and integer division
    /// drops any remainder. Example with a need of 3: owning 7 at grade 1 gives 2, and owning 1 at
    /// grade 2 gives (1+2)/3 = 1.
    /// </summary>
    public int GetAbleMaxCount(int grade)
    {
        JSONNode table = JSONManager.GetSJObject(_tableName, true);
        var sourceHavingCount = 0;
        var needCountForCombine = 0;

        if (dicSourceData.ContainsKey(grade))
        {
            sourceHavingCount = dicSourceData[grade]["Count"].AsInt;
        }

        if (dicSourceInfo.ContainsKey(grade))
        {
            needCountForCombine = dicSourceInfo[grade]["CountForCombine"].AsInt;
        }

        // A grade with no CountForCombine, or a value of 0, returns 0 and ends the recursion, so
        // the grades below it then add nothing.
        if (needCountForCombine > 0)
        {
            if (grade > 1)
            {
                return (sourceHavingCount + GetAbleMaxCount(grade - 1)) / needCountForCombine;
            }

            return sourceHavingCount / needCountForCombine;
        }

        return 0;
    }
}
