/*
 * Maps an episode row and a difficulty to the index of an episode difficulty row, using the
 * difficulty's enum value as a position in the row's EpisodeIndices array.
 */
using SimpleJSON;

namespace TableUtils
{
    public class EpisodeInfo : TableInfoBase
    {
        public EpisodeInfo() : base("EpisodeInfo")
        {
        }

        public string GetEpisodeDifficultyIndex(string index, string difficulty)
        {
            return GetEpisodeDifficultyIndex(index, ConstVar.EpisodeDifficultyTypes_ByString[difficulty]);
        }

        public string GetEpisodeDifficultyIndex(string index, MyEnum.EpisodeDifficultyType difficulty)
        {
            var episodeDifficultyIndices = Get(index)["EpisodeIndices"].AsArray;
            // The array order must follow the enum's numeric values: a difficulty whose value is 1
            // selects the second entry.
            return (string)episodeDifficultyIndices[(int)difficulty];
        }
    }
}
