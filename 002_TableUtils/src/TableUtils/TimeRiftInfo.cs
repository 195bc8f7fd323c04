/*
 * Builds a map from each time rift Act to the weekdays it is open on, using the table's OpenDays
 * numbers, during construction. InitOpenDays clears the map before refilling it, so calling it
 * again rebuilds the map from the table.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace TableUtils
{
    public class TimeRiftInfo : TableInfoBase
    {
        private Dictionary<string, List<DayOfWeek>> _openDays = new Dictionary<string, List<DayOfWeek>>();

        public TimeRiftInfo() : base("TimeRiftInfo")
        {
            InitOpenDays();
        }

        public void InitOpenDays()
        {
            var timeRiftInfos = GetTable();
            _openDays.Clear();
            foreach (var timeRiftInfo in timeRiftInfos.Childs)
            {
                List<DayOfWeek> openDays = new List<DayOfWeek>();
                foreach (JSONNode day in timeRiftInfo["OpenDays"].AsArray)
                {
                    // The numbers follow System.DayOfWeek, so 0 is Sunday and 3 is Wednesday.
                    openDays.Add((DayOfWeek) day.AsInt);
                }

                // Two rows with the same Act make Dictionary.Add throw.
                _openDays.Add(timeRiftInfo["Act"].Value, openDays);
            }
        }

        public List<DayOfWeek> GetOpenDays(string act)
        {
            // An unknown act throws KeyNotFoundException, and the list returned is the stored one
            // itself.
            return _openDays[act];
        }
    }
}
