using VALVIVEX.Tools.ValvivexTerminal;
using VALVIVEX.Tools.Exceptions;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.Rdp.Server;
using ETrzby.Properties;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace EPlatby.Communication
{
	internal class RdpChannel : ICommunicationChannel, IDisposable
	{
		private const string DEFAULT_PREFIX = "rdp://";
		private const string DEFAULT_CHANNEL_NAME = "opitunnel";
		/// <summary>
		/// In milliseconds: 180000 gives ReceiveResponse three minutes to wait for a reply.
		/// </summary>
		private const int DEFAULT_READ_TIMEOUT = 180000;
		private RdpDynamicVirtualChannel _channel;
		private ManualResetEvent _dataReadEvent;
		/// <summary>
		/// Written only by the reader task and read by ReceiveResponse; it holds just the latest
		/// response or read error.
		/// </summary>
		private DataEventArgs _readData;

		public void Dispose()
		{
			_channel?.Dispose();
			_channel = null;
			_dataReadEvent?.Dispose();
			_dataReadEvent = null;
		}
		public void Close() => Dispose();

		public event EventHandler<DataEventArgs> DeviceRequest;

		protected virtual void OnDeviceRequest(DataEventArgs e)
		{
			EventHandler<DataEventArgs> handler = DeviceRequest;
			handler?.Invoke(this, e);
		}

		public void Open(string endpointAddress)
		{
			// A second Open before Dispose is refused, so the running channel and its reader are
			// never replaced.
			if (_channel != null)
				throw new InvalidOperationException("The channel is already open.");

			// Virtual channels exist only inside a Remote Desktop session, so a local session is
			// rejected with a user-facing message.
			if (!SystemInformation.TerminalServerSession)
				throw new UserException(Resources.EP_RDP_CONNECTING_NO_TERMINAL_SESSION);

			string err = ValidateEndpoint(endpointAddress, out string channelName);
			if (!string.IsNullOrWhiteSpace(err))
				throw new UserException(
					string.Format(
						Resources
							.EP_OPITUNNEL_CONNECTION_FAILED_AT_0, endpointAddress) + " " + err);

			if (string.IsNullOrEmpty(channelName))
				channelName = DEFAULT_CHANNEL_NAME;

			PrintLog("RDP DVC channel connecting...");
			_channel = new RdpDynamicVirtualChannel();
			try
			{
				_channel.Open(channelName);
			}
			catch (RdpDvcException ex) when (ex.HResult == unchecked((int)0x8007001F))
			{
				// Only this HResult is turned into a user-facing message naming the channel; other
				// channel errors propagate unchanged.
				Dispose();
				throw new UserException(
					string.Format(Resources.EP_CANNOT_CONNECT_RDP_CHANNEL_0, channelName));
			}
			catch
			{
				Dispose();
				throw;
			}
			PrintLog("RDP DVC channel connected...");
			// The event is created before the reader starts, so the reader always has an event to
			// signal.
			_dataReadEvent = new ManualResetEvent(false);
			StartReading(_channel.GetStream());
		}

		public void SendRequest(byte[] request)
		{
			if (request == null)
				throw new ArgumentNullException(nameof(request));
			if (_channel == null)
				throw new InvalidOperationException("The channel is not open.");

			PrintLog("Raw request writing...");
			Stream stream = _channel.GetStream();
			// Frames the payload as normal data for the terminal protocol. Flushing then pushes it
			// onto the channel at once.
			RdpTerminalProtocol.WriteNormalData(stream, request);
			stream.Flush();
			PrintLog("Raw request written.");
		}

		public byte[] ReceiveResponse()
		{
			if (_channel == null)
				throw new InvalidOperationException("The channel is not open.");

			PrintLog("Raw response reading...");
			bool isSignaled;
            try
            {
				// Blocks for up to the read timeout until the reader signals a response or an
				// error.
				isSignaled = _dataReadEvent.WaitOne(DEFAULT_READ_TIMEOUT);
			}
            catch (AbandonedMutexException)
            {
				isSignaled = false;
			}
			// Resetting consumes the signal, so the next call waits for new data.
			if (isSignaled)
				_dataReadEvent.Reset();
            else
				throw new TimeoutException("Timeout expired receiving response.");

			// A UserException is rethrown as it is, which keeps its user message; any other read
			// error is wrapped in an AggregateException.
			if (_readData.Exception is UserException ex)
				throw ex;
			if (_readData.Exception != null)
				throw new AggregateException(_readData.Exception);
			return _readData.Data;
		}

		public static string ValidateEndpoint(string endpoint) => ValidateEndpoint(endpoint, out _);

		private static string ValidateEndpoint(string endpoint, out string channelName)
		{
			channelName = null;
			if (endpoint != null && (endpoint = endpoint.Trim()) != string.Empty &&
				endpoint.StartsWith(DEFAULT_PREFIX))
			{
				channelName = endpoint.Substring(DEFAULT_PREFIX.Length);
				return null;
			}

			// Returns null for a valid endpoint. Otherwise it returns a localized text naming the
			// bad endpoint and the required prefix.
			return
				string.Format(Resources.EP_INVALID_RDP_ENDPOINT_0, endpoint)
				+ " "
				+ string.Format(
					Resources.EP_RDP_ENDPOINT_MUST_START_PREFIX_0,
					DEFAULT_PREFIX);
		}

		private static void PrintLog(string msg) => System.Diagnostics.Trace.WriteLine(msg);

		private void StartReading(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));

			// Reading runs on a thread-pool task, so Open returns while the loop keeps reading the
			// stream.
			Task task =
				new Task(
					() =>
					{
						Read(stream);
					});
			task.Start();
		}

		private void Read(Stream stream)
		{
			// The loop ends once Dispose clears _channel, whether Dispose is called from outside
			// or from the handlers below.
			while (_channel != null)
			{
				try
				{
					MessageHeader header = RdpTerminalProtocol.ReadHeader(stream);
					byte[] data = StreamHelper.ReadExactBytes(stream, header.Length);
					// Device requests are raised on this reader thread and never wake
					// ReceiveResponse.
					if (header.Type == MessageType.DeviceRequest)
						OnDeviceRequest(new DataEventArgs(data));
					else
					{
						// Replacing the slot also clears any stored error, so a later failure is
						// again reported instead of closing the channel.
						_readData = new DataEventArgs(data);
						_dataReadEvent.Set();
					}
				}
				catch (EndOfStreamException)
				{
					PrintLog("Disposing because the stream was closed...");
					// The other end closed the stream, so the channel is released and the loop
					// exits.
					Dispose();
				}
				catch (Exception ex)
				{
					PrintLog(ex.ToString());
					// A second error while the first is still stored closes the channel. A first
					// error is stored and signalled to the waiting caller.
					if (_readData?.Exception != null)
					{
						PrintLog("Disposing because of multiple errors during read...");
						Dispose();
					}
					else
					{
						_readData = new DataEventArgs(ex);
						// The null check covers a Dispose that may already have cleared the event.
						_dataReadEvent?.Set();
					}
				}
			}
		}
	}
}
