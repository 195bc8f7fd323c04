/*
 * Wraps the TeamSkillInfo table, offering lookup by key, the rows sorted by Sequence, and a
 * default pick of the first three sorted rows as a list or a backtick-joined string. Each derived
 * result is computed on first request and then cached.
 */
using System.Collections.Generic;
using System.Linq;

namespace TableUtils
{
	public class TeamSkillInfo : TableInfoBase
	{
		/// <summary>
		/// Static, so all instances share the sorted rows, built on first request.
		/// </summary>
		private static List<SimpleJSON.JSONNode> _TeamSkillInfoTableOrdered;
		public string _preSelectedTeamSkillIndicesToString;
		public List<string> _PreSelectedTeamSkillIndices;

		public TeamSkillInfo() : base("TeamSkillInfo")
		{

		}
		
		public List<SimpleJSON.JSONNode> GetTableOrderedSequence()
		{
			if (_TeamSkillInfoTableOrdered == null)
			{
				_TeamSkillInfoTableOrdered = new List<SimpleJSON.JSONNode>();
				_TeamSkillInfoTableOrdered = GetTable().Childs.OrderBy((SimpleJSON.JSONNode child) =>
				{
					return child["Sequence"].AsInt;
				}).ToList();
			}
			return _TeamSkillInfoTableOrdered;
		}

		public string GetSkillIndexByTeamSkillIndex(string teamSkillIndex)
		{
			return Get(teamSkillIndex)["SkillIndex"].Value;
		}

		/// <summary>
		/// E.g. rows with Index A, B, C in Sequence order give "A`B`C"; the table needs at least
		/// three rows.
		/// </summary>
		public string GetPreSelectedTeamSkillIndicesToString()
		{
			if(string.IsNullOrEmpty(_preSelectedTeamSkillIndicesToString))
			{
				var tableOrdered = GetTableOrderedSequence();
                for (int i = 0; i < 3; ++i)
                {
                    // The separator goes only between entries, not before the first.
                    if (!string.IsNullOrEmpty(_preSelectedTeamSkillIndicesToString))
                    {
                        _preSelectedTeamSkillIndicesToString += '`';
                    }
                    _preSelectedTeamSkillIndicesToString += tableOrdered[i]["Index"].Value;
                }
			}
			return _preSelectedTeamSkillIndicesToString;
		}

		public List<string> GetPreSelectedTeamSkillIndices()
		{
			if(_PreSelectedTeamSkillIndices == null)
			{
				_PreSelectedTeamSkillIndices = new List<string>();
				var tableOrdered = GetTableOrderedSequence();
                for (int i = 0; i < 3; ++i)
                {
                    _PreSelectedTeamSkillIndices.Add(tableOrdered[i]["Index"].Value);
                }
			}
			return _PreSelectedTeamSkillIndices;
		}
		
		public SimpleJSON.JSONNode Get(string key)
		{
			return GetTable()[key];
		}
	}
}
