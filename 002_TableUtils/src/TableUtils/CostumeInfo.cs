namespace TableUtils
{
    public class CostumeInfo : TableInfoBase
    {
        public CostumeInfo() : base("CostumeInfo")
        {
        }
    }
}
