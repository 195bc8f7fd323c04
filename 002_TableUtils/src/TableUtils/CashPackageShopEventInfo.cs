/*
 * Passes its table name to TableInfoBase and adds no members.
 */
namespace TableUtils
{
	public class CashPackageShopEventInfo : TableInfoBase
	{
		public CashPackageShopEventInfo()
			: base("CashPackageShopEventInfo")
		{
		}
	}
}
