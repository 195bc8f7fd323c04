/*
 * Resolves a guild war spot to its type row through the Type field of GuildWarSpotInfo, and reads
 * a type's shield duration.
 */
using System;
using SimpleJSON;

namespace TableUtils
{
    public class GuildWarSpotTypeInfo : TableInfoBase
    {
        public GuildWarSpotTypeInfo() : base("GuildWarSpotTypeInfo")
        {
        }

        public JSONNode GetBySpotNumber(string spotNumber)
        {
            var guildWarSpotInfo = Tables.GuildWarSpotInfo.Get(spotNumber);
            var type = guildWarSpotInfo["Type"].Value;
            return Get(type);
        }

        public TimeSpan GetShieldDurationMinutes(string type)
        {
            // Returns a TimeSpan built from the stored minutes, so a value of 90 becomes one hour
            // and thirty minutes.
            return TimeSpan.FromMinutes(Get(type)["ShieldDurationMinutes"].AsDouble);
        }
    }
}
