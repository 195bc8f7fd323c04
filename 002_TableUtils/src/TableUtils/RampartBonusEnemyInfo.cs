namespace TableUtils
{
    public class RampartBonusEnemyInfo : TableInfoBase
    {
        public RampartBonusEnemyInfo() : base("RampartBonusEnemyInfo")
        {
        }
    }
}
