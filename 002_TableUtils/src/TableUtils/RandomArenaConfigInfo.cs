namespace TableUtils
{
    public class RandomArenaConfigInfo : ConfigInfoBase
    {
        public RandomArenaConfigInfo() : base("RandomArenaConfigInfo")
        {
        }
    }
}
