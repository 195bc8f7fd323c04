// Stands in for Unity UI Extensions (UnityEngine.UI.Extensions). The game only names the namespace
// (SelectBoxIcon, TabButtonRaid, RaidStaminaInfo, RaidSummonConfirmPopup) and calls nothing in it.
namespace UnityEngine.UI.Extensions
{
    public static class UIExtensionsLibrary
    {
    }
}
