// Stands in for Spine.Unity (Spine skeletal animation runtime). The game only names the namespace
// (`using Spine.Unity;` in SelectBoxIcon) and calls nothing in it.
namespace Spine.Unity
{
    public static class SpineRuntime
    {
    }
}
