// Stands in for the Lean assets (namespace Lean: LeanPool/LeanTouch). The game only names the
// namespace (`using Lean;` in HeroBatchExtractPopup) and calls nothing in it.
namespace Lean
{
    public static class LeanAssets
    {
    }
}
