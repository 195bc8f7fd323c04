namespace TableUtils
{
    public class UserLevelShopPackageInfo : TableInfoBase
    {
        public UserLevelShopPackageInfo() : base("UserLevelShopPackageInfo")
        {
        }
    }
}
