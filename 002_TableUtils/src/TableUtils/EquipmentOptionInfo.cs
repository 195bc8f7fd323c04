using SimpleJSON;

namespace TableUtils
{
    public class EquipmentOptionInfo : TableInfoBase
    {
        public EquipmentOptionInfo() : base("EquipmentOptionInfo")
        {
        }

        // 장비에 붙은 옵션(EquipmentOptionInfo 인덱스 목록) 중 가장 높은 Order
        public int GetHighestEquipmentOptionOrder(JSONArray options)
        {
            int highestOrder = 0;
            foreach (var option in options.Childs)
            {
                int order = Get(option.Value)["Order"].AsInt;
                if (order > highestOrder)
                {
                    highestOrder = order;
                }
            }

            return highestOrder;
        }
    }
}
