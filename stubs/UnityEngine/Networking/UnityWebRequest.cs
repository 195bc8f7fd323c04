// Stand-in for UnityEngine.Networking: the game only imports the namespace (its HTTP work is done by BestHTTP).
namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
