/*
 * Loads localized text tables and select-box reward tables, and turns table rows into reward JSON
 * lists. The translation classes pick their source by system language and look keys up on demand,
 * returning an empty string when a key is missing. SelectBoxProductInfo groups product rows by
 * SelectBoxGroup when it is constructed. SelectBoxInfo reads those groups through Tables, so
 * Tables.SelectBoxProductInfo and Tables.HeroInfo must be usable before a SelectBoxInfo is built.
 * Reward wraps one property row and re-emits it under shorter key names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;

namespace TableUtils
{
	public class TranslationString : TableInfoBase
	{
		public TranslationString()
		{
			// The language setting is used as an index into the supported-language name table, so
			// a table name exists for each supported language.
			_tableName = "TranslationString_" + ConstVar.SupportSystemLanguages_AsString[SystemSetting.SystemLanguage];
			_table = JSONManager.GetSJObject(_tableName, true);
		}

		public string Get(string key)
		{
			// When the key is missing, the method logs a warning and returns string.Empty instead
			// of throwing, so callers get blank text.
			if (ContainsKey(key))
				return (string) GetTable()[key];

			Debug.LogWarning("TranslationString을 찾을 수 없습니다. : " + key);
			return string.Empty;
		}

		public string Get(string key, params object[] values)
		{
			// This overload does no lookup of its own; both the key lookup and the formatting are
			// handed to Util.FormatTranslationString.
			return Util.FormatTranslationString(key, values);
		}

		public bool ContainsKey(string key)
		{
			return GetTable().ContainsKey(key);
		}
	}


	public class TranslationStringPackage : TableInfoBase
	{
		public TranslationStringPackage()
		{
			// The resource name joins the language name and the world type, so each world has its
			// own package file per language.
			_tableName = "TranslationStringPackage_" + ConstVar.SupportSystemLanguages_AsString[SystemSetting.SystemLanguage] + "_" + HTTPNetworkManager.WorldType.ToString();
			TextAsset data = Resources.Load(_tableName, typeof(TextAsset)) as TextAsset;
			// A missing resource leaves an empty table, so every later Get for this package logs
			// an error and returns string.Empty.
			if (data == null)
			{
				_table = new JSONNode();
			}
			else
			{
				MemoryStream ms = new MemoryStream(data.bytes);
				_table = JSONNode.LoadFromStream(ms);
			}
		}

		public string Get(string key)
		{
			if (ContainsKey(key))
				return (string) GetTable()[key];

			// Unlike TranslationString, a missing key is logged as an error here rather than a
			// warning.
			Debug.LogError("TranslationStringPackage를 찾을 수 없습니다. : " + key);
			return string.Empty;
		}

		public bool ContainsKey(string key)
		{
			return GetTable().ContainsKey(key);
		}
	}

	public class Newbie2QuestDayRewardInfo : TableInfoBase
	{
		/// <summary>
		/// The cache is static and shared by all instances; -1 marks it as not yet computed.
		/// </summary>
		private static int _lastDay = -1;

		public Newbie2QuestDayRewardInfo() : base("Newbie2QuestDayRewardInfo")
		{
			// Building a new instance resets the shared cache, so the next GetLastDay call
			// computes the value again.
			_lastDay = -1;
		}

		public int GetLastDay()
		{
			if (_lastDay == -1)
			{
				_lastDay = Util.GetNewbieQuestLastDay(MyEnum.QuestType.Newbie2);
			}

			return _lastDay;
		}
	}
    public class Reward
    {
        public string Type
        {
            get { return _json["PropertyType"].Value; }
            // The setters are empty, so any assignment is discarded; the values always come from
            // the wrapped JSON.
            private set { }
        }

        public string Index
        {
            get { return _json["PropertyIndex"].Value; }
            private set { }
        }

        public int Count
        {
            get { return _json["PropertyCount"].AsInt; }
            private set { }
        }

        /// <summary>
        /// MinCount is stored on the object only and is not written to the JSON or to ToRewardJson.
        /// </summary>
        public int MinCount { get; set; }

        public Reward(JSONNode randomBoxPropertyInfo)
        {
            _json    = randomBoxPropertyInfo;
        }

        /// <summary>
        /// Builds a row with the same Property* keys that the other constructor expects, so both
        /// constructors read back through the same getters.
        /// </summary>
        public Reward(string type,string index, int count)
        {
            _json           = new JSONClass();
            _json["PropertyType"] = type;
            _json["PropertyIndex"] = index;
            _json["PropertyCount"].AsInt = count;
        }
                        
        private JSONNode _json;

        /// <summary>
        /// The PropertyType, PropertyIndex and PropertyCount keys are renamed to Type, Index and
        /// Count in a new object; the wrapped row is not changed.
        /// </summary>
        public JSONNode ToRewardJson()
        {
            JSONClass json   = new JSONClass();
            json["Type"]     = Type;
            json["Index"]    = Index;
            json["Count"].AsInt = Count;
            return json;
        }
    }
    public class SelectBoxInfo : TableInfoBase
    {
        /// <summary>
        /// Keyed by select box Index; each value holds the built reward entries, sorted when they
        /// are stored.
        /// </summary>
        private Dictionary<string, List<JSONNode>> _asRewards = new Dictionary<string, List<JSONNode>>();

        public SelectBoxInfo() : base("SelectBoxInfo")
        {
            InitAsRewards();
        }

        private void InitAsRewards()
        {
            _asRewards.Clear();
            
            GetTable().Childs.ToList().ForEach(info =>
            {
                List<JSONNode> rewardInfos = new List<JSONNode>();
                string selectBoxIndex = info["Index"].Value;

                // A row with no InterruptRewards takes its entries from its SelectBoxGroup
                // products. Otherwise the entries come from the interrupt definitions, and
                // SelectBoxGroup is not read.
                if (info["InterruptRewards"].Count == 0)
                {
                    string selectBoxGroupIndex = info["SelectBoxGroup"].Value;
                    // 선택권
                    if (!Tables.SelectBoxProductInfo.ContainKeySelectBoxGroup(selectBoxGroupIndex))
                    {
                        // A missing group is only logged, and an empty list is still stored for
                        // this select box.
                        Debug.LogError("SelectBoxGroupIndex 를 찾을 수 없습니다. : " + selectBoxGroupIndex);
                    }
                    else
                    {
                        List<JSONNode> selectBoxProductInfos = Tables.SelectBoxProductInfo.GetBySelectBoxGroup(selectBoxGroupIndex, false);
                        selectBoxProductInfos.ForEach(selectBoxProductInfo =>
                        {
                            JSONNode rewardInfo
                                = Util.GetAsRewardJson(selectBoxProductInfo["ProductType"].Value, selectBoxProductInfo["ProductIndex"].Value, selectBoxProductInfo["ProductCount"].AsInt);
                            rewardInfo["RecommendTag"].AsBool = selectBoxProductInfo["RecommendTag"].AsBool;
                            rewardInfo["Selectable"].AsBool   = selectBoxProductInfo["Selectable"].AsBool;
                            rewardInfos.Add(rewardInfo);
                        });
                    }
                }
                else
                {
                    // interrupt에 해당하는 정보를 찾아 항목을 만들어야 함
                    info["InterruptRewards"].AsArray.GetAsList().ForEach(interruptReward =>
                    {
                        // Only the "Hero" type is handled; interrupt entries of any other type add
                        // nothing.
                        switch (interruptReward["Type"].Value)
                        {
                            case "Hero": 
                                
                                JSONNode filterInfo = interruptReward["Filter"];
                                // Type은 List 방식으로 선택 가능하다
                                List<string> unselectableRewardTypes = interruptReward.ContainsKey("UnselectableRewardType")
                                                                    ? interruptReward["UnselectableRewardType"].AsArray.GetAsList().Select(v => v.Value).ToList()
                                                                    : new List<string>();

                                List<JSONNode> heroInfos = Tables.HeroInfo.GetTable().Childs.ToList();

                                foreach (var info2 in filterInfo.AsObject.GetAsDictionary())
                                {
                                    string filterType = info2.Key;
                                    JSONArray values = info2.Value.AsArray;

                                    switch (filterType)
                                    {
                                        case "RewardType": 
                                            // Heroes whose type appears in UnselectableRewardType
                                            // are kept even when the filter leaves that type out,
                                            // so they can still be shown as disabled. For example,
                                            // filter ["A"] with unselectable ["B"] keeps heroes of
                                            // both types.
                                            heroInfos = heroInfos.Where(heroInfo => values.GetAsList().Select(v => v.Value).Contains(heroInfo["RewardType"].Value) 
                                                                                          || unselectableRewardTypes.Contains(heroInfo["RewardType"].Value)
                                            ).ToList();
                                            break;

                                        // Filter keys other than RewardType and Rarity, such as
                                        // EvolveGrade, do not narrow the hero list here.
                                        case "Rarity": heroInfos = heroInfos.Where(heroInfo => values.GetAsList().Select(v => v.Value).Contains(heroInfo["Rarity"].Value) == true).ToList(); break;
                                    }
                                }
                                
                                // Each remaining hero gets one entry per EvolveGrade in the
                                // filter, so 3 heroes with grades [1,2] produce 6 entries, each
                                // with a count of 0.
                                heroInfos.ForEach(heroInfo =>
                                {
                                    // 전체를 다 보여주도록 (선택할 수 없는 타입은 비활성화만)
                                    filterInfo["EvolveGrade"].AsArray.GetAsList().ForEach(evolveGrade =>
                                    {
                                        string heroIndex      = HeroData.GetHeroEvolveIndex(heroInfo["Index"].Value, evolveGrade.AsInt);
                                        JSONNode rewardInfo   = Util.GetAsRewardJson(interruptReward["Type"].Value, heroIndex, 0);
                                        
                                        JSONNode recommentTag = rewardInfo["RecommendTag"];
                                        // The recommendation test uses the base hero Index, so
                                        // every evolve grade of a recommended hero is tagged.
                                        recommentTag.AsBool = (interruptReward.ContainsKey("RecommendIndices") && interruptReward["RecommendIndices"].AsArray.GetAsList().Select(v => v.Value).Contains(heroInfo["Index"].Value));
                                        rewardInfo["Selectable"].AsBool = unselectableRewardTypes.Contains(heroInfo["RewardType"].Value) ? false : true;
                                        rewardInfos.Add(rewardInfo);
                                    });
                                });

                                break;
                        }
                    });
                }

                // Recommended entries come first, because true sorts above false when descending;
                // ties are ordered by the Index string.
                rewardInfos = rewardInfos
                            .OrderByDescending(info2 => info2["RecommendTag"].AsBool)
                            .ThenBy(info2            => info2["Index"].Value).ToList();

                // Dictionary.Add throws if two rows share the same Index.
                _asRewards.Add(selectBoxIndex, rewardInfos);
            });
        }

        public List<JSONNode> GetAsRewards(string selectBoxIndex, bool includeSelectableOnly)
        {
            if (includeSelectableOnly == false)
                return _asRewards[selectBoxIndex];
            
            return _asRewards[selectBoxIndex].Where(info => info["Selectable"].AsBool == true).ToList();
        }

        public List<JSONNode> GetExceptedAsRewards(string selectBoxIndex)
        {
            // Returns a new list holding only the entries marked as not selectable, which are the
            // ones shown disabled.
            return _asRewards[selectBoxIndex].Where(info => info["Selectable"].AsBool == false).ToList();
        }
    }
    
    public class SelectBoxProductInfo : TableInfoBase
    {

        /// <summary>
        /// Rows keep their table order within each group; a row that has no SelectBoxGroup value is
        /// grouped under an empty key.
        /// </summary>
        public Dictionary<string, List<JSONNode>> _BySelectBoxGroup = new Dictionary<string, List<JSONNode>>();

        public SelectBoxProductInfo() : base("SelectBoxProductInfo")
        {
            InitBySelectBoxGroup();
        }

        private void InitBySelectBoxGroup()
        {
            _BySelectBoxGroup.Clear();
            JSONNode json = GetTable();

            json.Childs.ToList().ForEach(info =>
            {
                string selectBoxGroup = info["SelectBoxGroup"].Value;

                if (!_BySelectBoxGroup.ContainsKey(selectBoxGroup))
                {
                    _BySelectBoxGroup[selectBoxGroup] = new List<JSONNode>();
                }

                _BySelectBoxGroup[selectBoxGroup].Add(info);
            });
        }

        public List<JSONNode> GetBySelectBoxGroup(string selectBoxGroupIndex, bool includeSelectableOnly)
        {
            // As in SelectBoxInfo, this returns the stored list itself. An unknown group throws,
            // so call ContainKeySelectBoxGroup first when the group may be absent.
            if (includeSelectableOnly == false)
                return _BySelectBoxGroup[selectBoxGroupIndex];
            
            return _BySelectBoxGroup[selectBoxGroupIndex].Where(info => info["Selectable"].AsBool == true).ToList();
        }

        public bool ContainKeySelectBoxGroup(string selectBoxGroupIndex)
        {
            return _BySelectBoxGroup.ContainsKey(selectBoxGroupIndex);
        }
    }
}
