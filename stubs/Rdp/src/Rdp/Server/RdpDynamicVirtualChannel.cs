// Stand-in for the Remote Desktop dynamic virtual channel (DVC) that a module opens inside an RDP
// session (Windows wtsapi32 WTSVirtualChannelOpenEx). Linux has no RDP session and no virtual channels:
// Open always fails with RdpDvcException, so callers take their own "cannot connect" path.
using System;
using System.IO;

namespace VALVIVEX.Tools.Rdp.Server
{
    public class RdpDynamicVirtualChannel : IDisposable
    {
        /// <summary>HRESULT_FROM_WIN32(ERROR_NOT_SUPPORTED).</summary>
        public const int E_NOT_SUPPORTED = unchecked((int)0x80070032);

        private Stream _stream;

        /// <summary>
        /// Opens the named dynamic virtual channel. Not available on this platform.
        /// </summary>
        public void Open(string channelName)
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException(nameof(channelName));
            throw new RdpDvcException(
                string.Format("The Remote Desktop virtual channel '{0}' cannot be opened: virtual channels are not supported on this platform.", channelName),
                E_NOT_SUPPORTED);
        }

        /// <summary>
        /// The data stream of the open channel.
        /// </summary>
        public Stream GetStream()
        {
            if (_stream == null) throw new InvalidOperationException("The channel is not open.");
            return _stream;
        }

        public void Dispose()
        {
            _stream?.Dispose();
            _stream = null;
        }
    }
}
