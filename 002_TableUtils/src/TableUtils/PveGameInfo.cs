using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace TableUtils
{
    public class PveGameInfo : TableInfoBase
    {
        private Dictionary<string, int> _finalCombatPowers = new Dictionary<string, int>();

        public PveGameInfo() : base("PveGameInfo")
        {
        }

        // 적 영웅이 5명보다 많으면 7 vs 7 전투
        public MyEnum.BattlePositionType GetBattlePositionType(string pveGameIndex)
        {
            return Get(pveGameIndex)["EnemyHeroes"].Count > 5 ? MyEnum.BattlePositionType._7vs7 : MyEnum.BattlePositionType._5vs5;
        }

        public string GetRepresentativeEnemyHeroIndex(string pveGameIndex)
        {
            return Get(pveGameIndex)["EnemyHeroes"][0]["Index"].Value;
        }

        // 적 영웅들의 전투력 합
        public int GetFinalCombatPower(string pveGameIndex)
        {
            if (!_finalCombatPowers.ContainsKey(pveGameIndex))
            {
                var jPveGameInfo = Get(pveGameIndex);
                var enemyHeroIndices = jPveGameInfo["EnemyHeroes"].Childs.Select(j => j["Index"].Value).ToList();
                _finalCombatPowers.Add(pveGameIndex, Common.CalcEnemyCombatPower(
                    jPveGameInfo["EnemyHeroLevel"].AsInt,
                    jPveGameInfo["EnemySkillLevel"].AsInt,
                    jPveGameInfo["EnemyPromotionGrade"].AsInt,
                    jPveGameInfo["EnemyEvolveGrade"].AsInt,
                    enemyHeroIndices,
                    null));
            }

            return _finalCombatPowers[pveGameIndex];
        }

        // 영웅/팀스킬 편성을 저장하는 그룹 (pve 게임이 아니면 빈 문자열)
        public string GetGroupNameForHeroesAndTeamSkills(string pveGameIndex)
        {
            if (string.IsNullOrEmpty(pveGameIndex) || !Containskey(pveGameIndex))
            {
                return string.Empty;
            }

            return Get(pveGameIndex)["GroupNameForHeroesAndTeamSkills"].Value;
        }
    }
}
