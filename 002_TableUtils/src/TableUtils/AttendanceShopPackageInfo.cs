/*
 * Reads rows of the attendance shop package table in two ways: it finds the Index of the row with
 * the highest Sequence, and it builds the cost text for a row, which comes from StoveHandler only
 * for Stove-type accounts.
 */
using System.Linq;
using SimpleJSON;

namespace TableUtils
{
    public class AttendanceShopPackageInfo : TableInfoBase
    {
	    public AttendanceShopPackageInfo() : base(MyEnum.Table.AttendanceShopPackageInfo.ToString())
	    {
	    }

		public string GetLastIndex()
        {
            // Stable sort: if rows tie on the top Sequence, the earlier row in table order wins.
            var list = GetTable().Childs.OrderByDescending(j => j["Sequence"].AsInt).ToList<JSONNode>();

            if (list.Count > 0)
            {
                return (string)list[0]["Index"];
            }
            else
            {
                return string.Empty;
            }
        }

        public string GetCostString(string AttendanceShopPackageIndex)
        {
            string str = string.Empty;
            JSONNode attendanceShopPackageInfo = Get(AttendanceShopPackageIndex);

            if (MyAuthInfo.IsStoveAccountType())
            {
                string itemID = attendanceShopPackageInfo["ITEM_ID_STOVE"].Value;
                str = StoveHandler.GetMarketItemCostString(itemID);
            }
            else
            {
                // Formatting zero gives "0".
                str = string.Format("{0:0.#####}", 0);
            }
            return str;
        }
    }
}
