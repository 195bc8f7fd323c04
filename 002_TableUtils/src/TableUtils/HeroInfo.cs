using SimpleJSON;

namespace TableUtils
{
    public class HeroInfo : TableInfoBase
    {
        public HeroInfo() : base("HeroInfo")
        {
        }

        public int GetActiveSkillCount(string heroIndex)
        {
            return Get(heroIndex)["ActiveSkillIndices"].Count;
        }

        public JSONNode GetByHeroEvolveIndex(string heroEvolveIndex)
        {
            return Get(Tables.HeroEvolveInfo.Get(heroEvolveIndex)["HeroIndex"].Value);
        }
    }
}
