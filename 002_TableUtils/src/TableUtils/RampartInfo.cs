/*
 * Counts its table's child rows on first request and caches that count, with -1 meaning not yet
 * counted.
 */
using SimpleJSON;
using System.Linq;

namespace TableUtils
{
	public class RampartInfo : TableInfoBase
	{
		private int _spotCount = -1;

		public RampartInfo()
			: base("RampartInfo")
		{
		}

		public int GetSpotCount()
		{
			if (_spotCount == -1)
			{
				_spotCount = GetTable().Childs.Count();
			}
			return _spotCount;
		}
	}
}
