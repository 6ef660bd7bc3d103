// Stand-in (see RdpDynamicVirtualChannel): the error of a Remote Desktop virtual channel call, with its HRESULT.
using System;
using System.Runtime.Serialization;

namespace VALVIVEX.Tools.Rdp.Server
{
    [Serializable]
    public class RdpDvcException : Exception
    {
        public RdpDvcException(string message, int hresult)
            : base(message)
        {
            HResult = hresult;
        }

        protected RdpDvcException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
