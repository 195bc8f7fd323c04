/*
 * Looks up a custom reward row by its index and returns that row's Description text.
 */
namespace TableUtils
{
    public class CustomRewardInfo : TableInfoBase
    {
        public CustomRewardInfo() : base("CustomRewardInfo")
        {
        }

        public string GetDesc(string customRewardIndex)
        {
            return Get(customRewardIndex)["Description"].Value;
        }
    }
}
