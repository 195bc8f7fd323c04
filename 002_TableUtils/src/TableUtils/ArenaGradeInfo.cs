namespace TableUtils
{
    public class ArenaGradeInfo : TableInfoBase
    {
        public ArenaGradeInfo() : base("ArenaGradeInfo")
        {
        }
    }
}
