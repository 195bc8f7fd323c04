/*
 * Passes its table name to TableInfoBase and adds no members.
 */
using UnityEngine;

namespace TableUtils
{
	public class SummonTicketInfo : TableInfoBase
	{
		public SummonTicketInfo()
			: base("SummonTicketInfo")
		{
		}
	}
}
