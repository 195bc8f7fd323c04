/*
 * Sums the combat power of up to ten enemy heroes, each evaluated with the same level, skill
 * level, promotion grade, evolve grade and equipment. The JSONArray overload turns the indices
 * into a string list and hands off to the list overload. For each hero, one skill level is made
 * per active skill, and the equipment nodes are wrapped as reactive properties before
 * HeroData.GetCombatPower is called.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UniRx;
using UnityEngine;

namespace TableUtils
{
    public class Common
    {
        public static int CalcEnemyCombatPower(int heroLevel, int heroSkillLevel, int promotionGrade, int evolveGrade, SimpleJSON.JSONArray enemyHeroIndices, SimpleJSON.JSONNode[] equipments)
        {
            return CalcEnemyCombatPower(heroLevel, heroSkillLevel, promotionGrade, evolveGrade, enemyHeroIndices.GetAsList().Select(v => v.Value).ToList(), equipments);
        }

        public static int CalcEnemyCombatPower(int heroLevel, int heroSkillLevel, int promotionGrade, int evolveGrade, List<string> enemyHeroIndices, SimpleJSON.JSONNode[] equipments)
        {
            var max = enemyHeroIndices.Count;
            // Only the first ten indices count: with 12 indices, max becomes 10 and heroes 0
            // through 9 are summed.
            if (max > 10)
            {
                max = 10;
            }

            var combatPower = 0;
            for (var i = 0; i < max; i++)
            {
                var heroIndex = enemyHeroIndices[i];
                var activeSkillCount = Tables.HeroInfo.GetActiveSkillCount(heroIndex);

                var heroSkillLevels = Util.CreateReactivePropertyArray(heroSkillLevel, activeSkillCount);
                ReactiveProperty<SimpleJSON.JSONNode>[] equipments_ = null;
                // When equipments is null, equipments_ stays null and null is passed on for that
                // hero.
                if (equipments != null)
                {
                    // A new wrapper array is built for each hero, so no hero's call shares its
                    // equipment properties with another's.
                    equipments_ = new ReactiveProperty<SimpleJSON.JSONNode>[equipments.Length];
                    for (var j = 0; j < equipments.Length; j++)
                    {
                        equipments_[j] = new ReactiveProperty<SimpleJSON.JSONNode>(equipments[j]);
                    }
                }

                combatPower += HeroData.GetCombatPower(
                    heroIndex,
                    heroLevel,
                    promotionGrade,
                    evolveGrade,
                    0,
                    equipments_,
                    heroSkillLevels
                );
            }

            return combatPower;
        }
    }
}
