using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace TableUtils
{
    public class RuneInfo : TableInfoBase
    {
        public RuneInfo() : base("RuneInfo")
        {
        }

        // 영웅을 재활용하면 돌려받는 (장착되어 있던) 룬들
        public List<JSONNode> GetRecycleRunes(HeroData heroData)
        {
            return heroData.Runes.Value.Childs
                .Where(rune => !string.IsNullOrEmpty(rune.Value) && Containskey(rune.Value))
                .Select(rune => Get(rune.Value))
                .ToList();
        }
    }
}
