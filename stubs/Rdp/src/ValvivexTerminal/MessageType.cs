// Stand-in for the message framing used over the Remote Desktop virtual channel (see RdpTerminalProtocol).
namespace VALVIVEX.Tools.ValvivexTerminal
{
    public enum MessageType
    {
        /// <summary>Data of a request or response of the module.</summary>
        NormalData = 1,
        /// <summary>A request that the device on the other side starts.</summary>
        DeviceRequest = 2,
    }
}
