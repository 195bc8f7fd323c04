// Stands in for HOTween (Holoville.HOTween, tweening library). The game only names the namespace
// (`using Holoville.HOTween;` in HeroRatingInfoSet, HeroStateLine, HeroSlot) and calls nothing in it.
namespace Holoville.HOTween
{
    public static class HOTween
    {
    }
}
