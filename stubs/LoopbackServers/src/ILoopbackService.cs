// A stand-in for one remote service, served on 127.0.0.1.
namespace LoopbackServers
{
    public interface ILoopbackService
    {
        string Name { get; }
        int DefaultPort { get; }
        void Start(int port);
        void Stop();
    }
}
