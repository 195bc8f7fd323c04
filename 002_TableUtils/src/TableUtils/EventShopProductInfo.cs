/*
 * Builds an index at construction from each event shop to its product rows, in the order that the
 * table's keys are enumerated. It adds to the behaviour inherited from ShopProductInfo. Lookups go
 * either from a shop to its products or from one product back to its shop.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace TableUtils
{
    public class EventShopProductInfo : ShopProductInfo
    {
        /// <summary>
        /// Only the constructor fills this dictionary, and the lists in it are handed to callers
        /// directly rather than as copies.
        /// </summary>
        private Dictionary<string, List<JSONNode>> _EventShopProductInfos_ByEventShopIndex =
            new Dictionary<string, List<JSONNode>>();

        public EventShopProductInfo() : base("EventShopProductInfo")
        {
            var jEventShopProductInfoList = GetTable();
            foreach (var key in jEventShopProductInfoList.Keys)
            {
                var jEventShopProductInfo = jEventShopProductInfoList[key];
                var eventShopIndex = jEventShopProductInfo["EventShopIndex"].Value;
                List<JSONNode> eventShopProductInfos = null;
                if (_EventShopProductInfos_ByEventShopIndex.ContainsKey(eventShopIndex))
                {
                    eventShopProductInfos = _EventShopProductInfos_ByEventShopIndex[eventShopIndex];
                }
                else
                {
                    eventShopProductInfos = new List<JSONNode>();
                    _EventShopProductInfos_ByEventShopIndex.Add(eventShopIndex, eventShopProductInfos);
                }

                // Rows keep the table's key enumeration order within each shop's list; no sorting
                // is applied.
                eventShopProductInfos.Add(jEventShopProductInfo);
            }
        }

        public List<JSONNode> GetEventShopProductInfosBy(string eventShopIndex)
        {
            if (_EventShopProductInfos_ByEventShopIndex.ContainsKey(eventShopIndex))
            {
                return _EventShopProductInfos_ByEventShopIndex[eventShopIndex];
            }

            // A shop with no products gets the shared ConstVar.EmptyJsonList rather than null or a
            // new list, so callers should not add to what they receive.
            return ConstVar.EmptyJsonList;
        }

        public string GetEventShopIndex(string eventShopProductIndex)
        {
            // This is the reverse lookup: it reads the owning shop's index from a single product
            // row.
            var jEventShopProductInfo = Get(eventShopProductIndex);
            var eventShopIndex = jEventShopProductInfo["EventShopIndex"].Value;
            return eventShopIndex;
        }
    }
}
