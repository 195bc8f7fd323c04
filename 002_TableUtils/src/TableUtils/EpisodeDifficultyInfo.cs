/*
 * Resolves an episode and a difficulty, given as a string or as an enum, to a row of the episode
 * difficulty table through EpisodeInfo. It then reads that row's ordered PVE game list, its point
 * image or its game count. Step-based lookups go from the episode to its PveGameIndices and on to
 * PveGameInfo for the battle position. The string-difficulty overloads convert through
 * ConstVar.EpisodeDifficultyTypes_ByString and then call the enum overloads.
 */
using SimpleJSON;

namespace TableUtils
{
    public class EpisodeDifficultyInfo : TableInfoBase
    {
        public EpisodeDifficultyInfo() : base("EpisodeDifficultyInfo")
        {
        }

        public JSONNode GetBy(string episodeIndex, string difficulty)
        {
            var episodeInfoIndex = Tables.EpisodeInfo.GetEpisodeDifficultyIndex(episodeIndex, difficulty);
            return Get(episodeInfoIndex);
        }

        public JSONNode GetBy(string episodeIndex, MyEnum.EpisodeDifficultyType difficulty)
        {
            var episodeInfoIndex = Tables.EpisodeInfo.GetEpisodeDifficultyIndex(episodeIndex, difficulty);
            return Get(episodeInfoIndex);
        }

        public string GetPveGameIndex(string episodeIndex, MyEnum.EpisodeDifficultyType episodeDifficultyType,
            int step)
        {
            // This goes through the shared Tables.EpisodeDifficultyInfo instance rather than this
            // object.
            var episodeDifficultyInfo = Tables.EpisodeDifficultyInfo.GetBy(episodeIndex, episodeDifficultyType);
            var pveGameIndices = episodeDifficultyInfo["PveGameIndices"].AsArray;
            // Step is 1-based: step 1 reads element 0, and the valid range runs from 1 to
            // GetMaxGameCount for the same episode and difficulty.
            var pveGameIndex = (string)pveGameIndices[step - 1];
            return pveGameIndex;
        }

        public MyEnum.BattlePositionType GetBattlePositionType(string episodeIndex, string episodeDifficultyType,
            int step)
        {
            // This indexes the dictionary directly, with no ContainsKey check, unlike the string
            // overload of GetPointImagePath.
            return GetBattlePositionType(episodeIndex, ConstVar.EpisodeDifficultyTypes_ByString[episodeDifficultyType],
                step);
        }

        public MyEnum.BattlePositionType GetBattlePositionType(string episodeIndex,
            MyEnum.EpisodeDifficultyType episodeDifficultyType, int step)
        {
            var battlePositionType =
                Tables.PveGameInfo.GetBattlePositionType(GetPveGameIndex(episodeIndex, episodeDifficultyType, step));
            return battlePositionType;
        }

        public string GetPointImagePath(string episodeIndex, string episodeDifficultyType)
        {
            // A difficulty string missing from the map yields an empty path, and no row is looked
            // up.
            if (ConstVar.EpisodeDifficultyTypes_ByString.ContainsKey(episodeDifficultyType))
            {
                return GetPointImagePath(episodeIndex, ConstVar.EpisodeDifficultyTypes_ByString[episodeDifficultyType]);
            }
            else
            {
                return string.Empty;
            }
        }

        public string GetPointImagePath(string episodeIndex, MyEnum.EpisodeDifficultyType episodeDifficultyType)
        {
            var episodeDifficultyInfo = Tables.EpisodeDifficultyInfo.GetBy(episodeIndex, episodeDifficultyType);
            var pointImage = episodeDifficultyInfo["PointImage"].Value;
            // The row holds only an image name; ResourceManager.GetEpisodeImagePath turns it into
            // the path that is returned.
            var imagePath = ResourceManager.GetEpisodeImagePath(pointImage);
            return imagePath;
        }

        public int GetMaxGameCount(string episodeIndex, string difficulty)
        {
            var episodeDifficultyInfo = Tables.EpisodeDifficultyInfo.GetBy(episodeIndex, difficulty);
            var pveGameIndices = episodeDifficultyInfo["PveGameIndices"].AsArray;

            // The number of PVE games is the highest step that GetPveGameIndex accepts for this
            // episode and difficulty.
            return pveGameIndices.Count;
        }
    }
}
