namespace TableUtils
{
    public class CastleGradeInfo : TableInfoBase
    {
        public CastleGradeInfo() : base("CastleGradeInfo")
        {
        }
    }
}
