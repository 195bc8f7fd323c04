using System.Linq;
using SimpleJSON;

namespace TableUtils
{
    public class MasterSkillInfo : TableInfoBase
    {
        public MasterSkillInfo() : base("MasterSkillInfo")
        {
        }

        // 같은 Group 에서 Level 이 하나 높은 마스터 스킬 (최고 레벨이면 null)
        public JSONNode GetNextLevelMasterSkillInfo(string masterSkillIndex)
        {
            var jMasterSkillInfo = Get(masterSkillIndex);
            return GetTable().Childs.FirstOrDefault(j => j["Group"].Value == jMasterSkillInfo["Group"].Value
                                                         && j["Level"].AsInt == jMasterSkillInfo["Level"].AsInt + 1);
        }
    }
}
