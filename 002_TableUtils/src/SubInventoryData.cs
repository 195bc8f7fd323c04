/*
 * Holds one sub-inventory's items as a list of JSON nodes. Reset replaces the whole list,
 * OnChangedData applies incremental updates matched on "Id", and Add attaches the local stat table
 * row to equipment items that carry "Index".
 */
using System.Collections.Generic;
using SimpleJSON;
using MyEnum;

public class SubInventoryData
{
    public System.Collections.Generic.List<JSONNode> listData = new System.Collections.Generic.List<JSONNode>();

    SubInventoryType SubInventoryType;

    public SubInventoryData(SubInventoryType subInventoryType, JSONArray jArray)
    {
        SubInventoryType = subInventoryType;

        Reset(jArray);
    }

    public void Reset(JSONArray jArray)
    {
        listData.Clear();

        foreach (JSONNode jArrayData in jArray)
        {
            Add(jArrayData);
        }
    }

    public void OnChangedData(JSONArray jArray)
    {
        foreach (JSONNode jNode in jArray)
        {
            // A positive Count means the item is upserted; zero or less means it is removed.
            var count = jNode["Count"].AsInt;
            int index = listData.FindIndex((JSONNode j) =>
            {
                return (j["Id"].Value == jNode["Id"].Value);
            });

            if (0 < count)
            {
                Add(jNode);
                if (0 <= index)
                {
                    // This replaces the old entry in place with the newly appended one. For
                    // example, [A,B,C] updated with B' becomes [A,B,C,B'], then [A,B',C].
                    listData[index] = listData[listData.Count - 1];
                    listData.RemoveAt(listData.Count - 1);
                }
            }
            else
            {
                //삭제
                if (0 <= index)
                {
                    listData.RemoveAt(index);
                }
            }
        }
    }

    void Add(JSONNode jData)
    {
        // 장비는 로컬에 저장된 테이블 값을 추가해줍니다.
        if (SubInventoryType == SubInventoryType.Equipment && jData.ContainsKey("Index") == true)
        {
            jData["EquipmentStatInfo"] = TableUtils.Tables.EquipmentStatInfo.GetByEquipmentIndex(jData["Index"].Value);
        }

        listData.Add(jData);
    }
}
