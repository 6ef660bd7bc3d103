/*
 * The connection to a payment terminal (or its gateway) over TCP: "host:port"; each message is XML preceded by
 * its length (4 bytes, big-endian), as Helper reads and writes it. Device requests that the terminal sends before
 * its response are raised as events.
 */
using System;
using System.Net.Sockets;
using System.Text;
using VALVIVEX.Tools.Helpers;

namespace EPlatby.Communication
{
	internal class SocketChannel : ICommunicationChannel
	{
		private const int DEFAULT_READ_TIMEOUT = 180000;
		private Socket _socket;

		public event EventHandler<DataEventArgs> DeviceRequest;

		public void Open(string endpointAddress)
		{
			if (_socket != null)
				throw new InvalidOperationException("The channel is already open.");
			if (string.IsNullOrWhiteSpace(endpointAddress))
				throw new ArgumentNullException(nameof(endpointAddress));
			int colon = endpointAddress.LastIndexOf(':');
			if (colon <= 0 || !int.TryParse(endpointAddress.Substring(colon + 1), out int port))
				throw new ArgumentException(string.Format("The terminal address '{0}' is not in the form host:port.", endpointAddress), nameof(endpointAddress));
			var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = DEFAULT_READ_TIMEOUT };
			try
			{
				socket.Connect(endpointAddress.Substring(0, colon), port);
			}
			catch
			{
				socket.Dispose();
				throw;
			}
			_socket = socket;
		}

		public void SendRequest(byte[] request)
		{
			if (_socket == null)
				throw new InvalidOperationException("The channel is not open.");
			Helper.WriteMessageBytes(_socket, request);
		}

		public byte[] ReceiveResponse()
		{
			if (_socket == null)
				throw new InvalidOperationException("The channel is not open.");
			while (true)
			{
				byte[] message = Helper.ReadMessageBytes(_socket);
				if (!IsDeviceRequest(message))
					return message;
				DeviceRequest?.Invoke(this, new DataEventArgs(message));
			}
		}

		private static bool IsDeviceRequest(byte[] message)
		{
			string text = Helper.ConvertBytesToString(message);
			int start = text.IndexOf('<', text.StartsWith("<?", StringComparison.Ordinal) ? text.IndexOf("?>", StringComparison.Ordinal) : 0);
			return start >= 0 && string.CompareOrdinal(text, start + 1, "DeviceRequest", 0, "DeviceRequest".Length) == 0;
		}

		public void Close() => Dispose();

		public void Dispose()
		{
			_socket?.Dispose();
			_socket = null;
		}
	}
}
