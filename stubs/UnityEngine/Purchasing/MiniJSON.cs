// Stand-in for UnityEngine.Purchasing.MiniJSON: the game only imports the namespace (its JSON work is done by SimpleJSON).
namespace UnityEngine.Purchasing.MiniJSON
{
    public static class Json { }
}
