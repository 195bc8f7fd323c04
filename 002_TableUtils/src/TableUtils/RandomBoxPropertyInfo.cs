namespace TableUtils
{
    public class RandomBoxPropertyInfo : TableInfoBase
    {
        public RandomBoxPropertyInfo() : base("RandomBoxPropertyInfo")
        {
        }
    }
}
