/*
 * Binds the TutorialResourceInfo table name to TableInfoBase and adds no members of its own.
 */
using SimpleJSON;

namespace TableUtils
{
    public class TutorialResourceInfo : TableInfoBase
    {
        public TutorialResourceInfo() : base("TutorialResourceInfo")
        {
        }
    }
}
