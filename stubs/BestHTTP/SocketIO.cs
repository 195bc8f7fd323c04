// Stand-in for BestHTTP.SocketIO. The game only imports the namespace (WorldWaitingPopup says `using BestHTTP.SocketIO;`)
// and calls nothing in it; there is no socket server here, and this stand-in opens no socket.
namespace BestHTTP.SocketIO
{
    public sealed class SocketManager
    {
    }
}
