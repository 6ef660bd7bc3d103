// Stand-in for the message framing used over the Remote Desktop virtual channel (see RdpTerminalProtocol).
namespace VALVIVEX.Tools.ValvivexTerminal
{
    public class MessageHeader
    {
        public MessageHeader(MessageType type, int length)
        {
            Type = type;
            Length = length;
        }

        public MessageType Type { get; }

        /// <summary>Number of data bytes that follow the header.</summary>
        public int Length { get; }
    }
}
