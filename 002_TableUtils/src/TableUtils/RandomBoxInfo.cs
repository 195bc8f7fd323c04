namespace TableUtils
{
    public class RandomBoxInfo : TableInfoBase
    {
        public RandomBoxInfo() : base("RandomBoxInfo")
        {
        }
    }
}
