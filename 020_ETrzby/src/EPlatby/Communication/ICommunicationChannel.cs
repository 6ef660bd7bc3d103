using System;
using VALVIVEX.Tools.Helpers;

namespace EPlatby.Communication
{
    /// <summary>
    /// A connection to the payment terminal: one request message out, one response message back; device requests
    /// (print, display) that the terminal sends meanwhile are raised as events.
    /// </summary>
    internal interface ICommunicationChannel : IDisposable
    {
        event EventHandler<DataEventArgs> DeviceRequest;

        void Open(string endpointAddress);

        void SendRequest(byte[] request);

        byte[] ReceiveResponse();

        void Close();
    }
}
