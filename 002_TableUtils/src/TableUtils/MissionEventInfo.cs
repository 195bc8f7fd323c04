namespace TableUtils
{
    public class MissionEventInfo : TableInfoBase
    {
        public MissionEventInfo() : base("MissionEventInfo") { }
    }
}
