namespace TableUtils
{
    public class GameConfigInfo : ConfigInfoBase
    {
        public GameConfigInfo() : base("GameConfigInfo")
        {
        }
    }
}
