/*
 * Reads per-game-mode settings from the game room table: battle position, hero slot count, enemy
 * position count, and whether an alarm should show. Most lookups find the row through
 * ConstVar.GameModesAsString, using the mode's numeric value. IsAlarmOn instead keys the row by
 * the enum's name.
 */
using System;
using System.Linq;
using SimpleJSON;

namespace TableUtils
{
    public class GameRoomInfo : TableInfoBase
    {
        public GameRoomInfo() : base("GameRoomInfo")
        {
        }

        public JSONNode GetBy(MyEnum.GAME_MODE gameMode)
        {
            string gameRoomInfoIndex = ConstVar.GameModesAsString[(int) gameMode];
            return Get(gameRoomInfoIndex);
        }

        public bool IsAlarmOn(MyEnum.GAME_MODE gameMode,
            MyEnum.GameRoomInfoAlarmConditionType gameRoomInfoAlarmConditionType)
        {
            // Each array entry must name a NoticeConditionType, or Enum.Parse throws. Any stops at
            // the first condition that Util.CheckNoticeCondition accepts, and an empty array gives
            // false.
            return Get(gameMode.ToString())[gameRoomInfoAlarmConditionType.ToString()].AsArray.GetAsList().Any(
                conditions =>
                {
                    MyEnum.NoticeConditionType noticeConditionType =
                        (MyEnum.NoticeConditionType) Enum.Parse(typeof(MyEnum.NoticeConditionType), conditions);
                    return Util.CheckNoticeCondition(noticeConditionType);
                });
        }

        public MyEnum.BattlePositionType GetBattlePositionType(MyEnum.GAME_MODE gameMode)
        {
            var gameRoomInfo = GetBy(gameMode);
            return ConstVar.BattlePositionTypes_ByString[gameRoomInfo["BattlePosition"].Value];
        }

        public int GetHeroSlotCount(MyEnum.GAME_MODE gameMode)
        {
            var gameRoomInfo = GetBy(gameMode);
            // The slot count sits in the nested StageInfo object, not at the top level of the row.
            return gameRoomInfo["StageInfo"]["HeroSlotCount"].AsInt;
        }

        public int GetEnemyPositionCountBy(MyEnum.GAME_MODE gameMode)
        {
            return GetBy(gameMode)["EnemyPositionCount"].AsInt;
        }
    }
}
