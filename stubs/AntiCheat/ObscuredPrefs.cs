// Stands in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs (CodeStage.AntiCheat.Storage). The game
// only names the namespace (HeroBatchManageConfirmPopup, HeroBatchManageSelectPopup); values are
// stored as they are, through UnityEngine.PlayerPrefs.
using UnityEngine;

namespace CodeStage.AntiCheat.Storage
{
    public static class ObscuredPrefs
    {
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return PlayerPrefs.GetInt(key, defaultValue); }
    }
}
