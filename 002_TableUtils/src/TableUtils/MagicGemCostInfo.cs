namespace TableUtils
{
    public class MagicGemCostInfo : TableInfoBase
    {
        public MagicGemCostInfo() : base("MagicGemCostInfo")
        {
        }

        public int GetCost(string magicGemCostIndex)
        {
            return Get(magicGemCostIndex)["MagicGemCost"].AsInt;
        }
    }
}
