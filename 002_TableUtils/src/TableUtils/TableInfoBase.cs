/*
 * Base for table wrappers: it fetches a named table once from JSONManager at construction and
 * serves row and field lookups from that cached node.
 */
namespace TableUtils
{
    public class TableInfoBase
    {
        protected string _tableName;
        protected SimpleJSON.JSONNode _table;

        /// <summary>
        /// Leaves the table null, so a subclass using this must set _table before any lookup.
        /// </summary>
        public TableInfoBase()
        {
            
        }
        public TableInfoBase(string tableName)
        {
            _tableName = tableName;
            _table = JSONManager.GetSJObject(_tableName, true);
        }

        public SimpleJSON.JSONNode GetTable()
        {
            return _table;
        }

        public SimpleJSON.JSONNode Get(string index)
        {
            return GetTable()[index];
        }

        /// <summary>
        /// Get(5) reads the same row as Get("5").
        /// </summary>
        public SimpleJSON.JSONNode Get(int index)
        {
            return GetTable()[index.ToString()];
        }

        public SimpleJSON.JSONNode Get(string index, string key)
        {
            return GetTable()[index][key];
        }

        public bool Containskey(string index)
        {
            return GetTable().ContainsKey(index);
        }
    }
}
