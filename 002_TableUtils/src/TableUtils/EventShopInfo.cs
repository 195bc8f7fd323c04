/*
 * Binds the EventShopInfo table name to TableInfoBase and adds no members of its own.
 */
using SimpleJSON;

namespace TableUtils
{
    public class EventShopInfo : TableInfoBase
    {
        public EventShopInfo() : base("EventShopInfo")
        {
        }
    }
}
