/*
 * Typed readers over JSON tables, plus three small table classes. ConfigInfoBase reads each key's
 * "Value" field and converts it. CampaignInfo counts and caches a stage's game list.
 * ReservedGameTimeInfo picks a timing row by comparing a power ratio against thresholds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace TableUtils
{
    public class ConfigInfoBase : TableInfoBase

    {
        public ConfigInfoBase(string tableName) : base(tableName)
        {
        }

        private JSONNode GetValue(string key)
        {
            return GetTable()[key]["Value"];
        }

        // 값을 가져옴
        public string GetStr(string key)
        {
            return GetValue(key).Value;
        }
        
        public JSONArray GetArray(string key)
        {
            return JsonUtil.ParseArray(GetStr(key));
        }

        public int GetInt(string key)
        {
            return GetValue(key).AsInt;
        }

        public float GetFloat(string key)
        {
            return GetValue(key).AsFloat;
        }

        public double GetDouble(string key)
        {
            return GetValue(key).AsDouble;
        }

        /// <summary>
        /// Any nonzero integer counts as true, e.g. 1 or 2, while 0 is false.
        /// </summary>
        public bool GetBool(string key)
        {
            return GetValue(key).AsInt != 0;
        }
        
        public JSONNode GetJson(string key)
        {
            return JsonUtil.ParseJson(GetValue(key).Value);
        }
    }
    public class CampaignInfo : TableInfoBase
    {
        /// <summary>
        /// Only indexes that were found get cached, so unknown stages are checked again on every
        /// call.
        /// </summary>
        private Dictionary<string, int> _maxGameCounts = new Dictionary<string, int>();

        public CampaignInfo() : base("CampaignInfo")
        {
            
        }
        
        public int GetMaxGameCount(MyEnum.CampaignDifficulty campaignDifficulty, int act)
        {
            // The enum name and the act are joined by an underscore, e.g. Normal with act 3 gives
            // "Normal_3".
            string index = $"{campaignDifficulty}_{act}";
            
            if (_maxGameCounts.ContainsKey(index))
            {
                return _maxGameCounts[index];
            }
            else if (Containskey(index))
            {
                int value = Get(index)["PveGameIndices"].Count;
                _maxGameCounts.Add(index, value);
                return value;
            }
            return 0; // 정의 되지 않은 스테이지!
        }
    }
    public class ReservedGameTimeInfo : TableInfoBase
    {
		public ReservedGameTimeInfo() : base(MyEnum.Table.ReservedGameTimeInfo.ToString())
		{
			
		}
		
		public int GetSecondsPerPlay(float myCombatPower, float ememyCombatPower)
		{
			// An enemy power of 0 gives Infinity, which matches the first row, or NaN when both
			// are 0, which matches none and returns -1.
			float rate = myCombatPower / ememyCombatPower;
			
			// Index is compared as text, so "9" sorts ahead of "10". The first row whose threshold
			// is at or below the rate wins.
			foreach (var j in GetTable().Childs.OrderByDescending(j => j["Index"].Value))
			{
				if (rate >= j["CombatPowerRateGreaterOrEqual"].AsFloat)
				{
					return j["ReservedGameTimeSeconds"].AsInt;
				}
			}
			return -1;
		}
    }
    
    public class ProbabilityInfo : TableInfoBase
    {
        public ProbabilityInfo() : base("ProbabilityInfo")
        {
        }
    }
  
}
