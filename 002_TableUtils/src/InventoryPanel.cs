using SimpleJSON;

// 보관함 화면. 목록의 한 칸(InventoryListItem)이 보여주는 물품 정보를 ProductData로 넘겨받는다.
public class InventoryPanel : MonoBehaviourSingleton<InventoryPanel>
{
    public class ProductData
    {
        public MyEnum.ProductType ProductType;
        public JSONNode InventoryData;
        public bool Protected;
        public bool Equipped;

        public ProductData(MyEnum.ProductType productType, JSONNode inventoryData)
        {
            ProductType = productType;
            InventoryData = inventoryData;
            Protected = inventoryData["Protected"].AsBool;
            Equipped = productType == MyEnum.ProductType.Equipment && MonoBehaviourSingleton<MyAccountInfo>.Instance.IsEquippedEquipment(inventoryData["Id"].Value);
        }
    }
}
