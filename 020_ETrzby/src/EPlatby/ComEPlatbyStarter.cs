/*
 * The card-payment module's COM entry (created by ETrzby.ComStarter.CreateEPlatbyStarter): card payment, printing
 * on the terminal and reconciliation (batch closure) with a payment terminal, reached at an endpoint address
 * "host:port" (TCP) or "rdp://<channel>" (the Remote Desktop virtual channel). A refused request is shown to the
 * user and thrown as a user exception.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EPlatby.Communication;
using EPlatby.UI;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.UI.Common;

namespace EPlatby
{
    [ComVisible(true)]
    [Guid("3B1F6E0C-6A2D-4F43-9C7E-5D1A8B0E2F71")]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class ComEPlatbyStarter : IComEPlatbyStarter
    {
        private const string SUCCESS = "Success";
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(ComEPlatbyStarter).Name.ToLowerInvariant(), "Protokoluje rozhrani " + typeof(ComEPlatbyStarter), "1");

        public void Init(EPlatbyInitParams initParams)
        {
            EPlatbyModuleSettings.Initialize(initParams ?? throw new ArgumentNullException(nameof(initParams)));
        }

        public void InitXml(VALVIVEX.Tools.ComTypes.IStream initParamsXml)
        {
            var initParams = new EPlatbyInitParams();
            using (var input = new DataStreamFromComStream(initParamsXml))
                initParams.GetXmlPersistor().LoadFromStream(input);
            Init(initParams);
        }

        public ICardPaymentResponse CardPayment(int dlgOwnerHandle, string endpointAddress, CardPaymentRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            return Run(dlgOwnerHandle, () =>
            {
                var message = new CardServiceRequest
                {
                    RequestType = CardServiceRequestTypeEnum.CardPayment,
                    WorkstationID = Environment.MachineName,
                    RequestID = string.IsNullOrWhiteSpace(request.RequestID) ? NewRequestId() : request.RequestID,
                    POSData = new CardServiceRequestPOSData { POSTimeStamp = DateTime.Now, ClerkID = request.ClerkID, TransactionNumber = request.InvoiceNumber },
                    TotalAmount = new CardServiceRequestTotalAmount { Currency = request.Currency, Value = request.TotalAmount },
                };
                CardServiceResponse response = Exchange<CardServiceResponse>(endpointAddress, message);
                if (response.OverallResult != SUCCESS)
                    throw new CardServiceResponseUserException(response, endpointAddress);
                return new CardPaymentResponse(response);
            });
        }

        public void Print(int dlgOwnerHandle, string endpointAddress, PrintRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            Run<object>(dlgOwnerHandle, () =>
            {
                var message = new CardServiceRequest
                {
                    RequestType = CardServiceRequestTypeEnum.TicketReprint,
                    WorkstationID = Environment.MachineName,
                    RequestID = NewRequestId(),
                    POSData = new CardServiceRequestPOSData { POSTimeStamp = DateTime.Now },
                    Output = new CardServiceRequestOutput
                    {
                        OutDeviceTarget = DeviceRequestOutputOutDeviceTargetEnum.Printer.ToString(),
                        TextLines = request.Lines.ConvertAll(l => new Communication.TextLine { Value = l.Value }).ToArray(),
                    },
                };
                CardServiceResponse response = Exchange<CardServiceResponse>(endpointAddress, message);
                if (response.OverallResult != SUCCESS)
                    throw new CardServiceResponseUserException(response, endpointAddress);
                return null;
            });
        }

        public IReconciliationResponse Reconciliation(int dlgOwnerHandle, string endpointAddress, bool withClosure)
        {
            return Run(dlgOwnerHandle, () =>
            {
                var message = new ServiceRequest
                {
                    RequestType = withClosure ? ServiceRequestTypeEnum.ReconciliationWithClosure : ServiceRequestTypeEnum.Reconciliation,
                    WorkstationID = Environment.MachineName,
                    RequestID = NewRequestId(),
                    POSData = new ServiceRequestPOSData { POSTimeStamp = DateTime.Now },
                };
                ServiceResponse response = Exchange<ServiceResponse>(endpointAddress, message);
                if (response.OverallResult != SUCCESS)
                    throw new ServiceResponseUserException(response);
                var result = new ReconciliationResponse(response);
                ReconciliationResponseFrm.ShowDialog(WindowFromHandle(dlgOwnerHandle), result);
                return result;
            });
        }

        #region XML forms (the host hands the request and takes the response as XML streams)

        public void CardPaymentXml(int dlgOwnerHandle, string endpointAddress, VALVIVEX.Tools.ComTypes.IStream requestXml, VALVIVEX.Tools.ComTypes.IStream responseXml)
        {
            var request = new CardPaymentRequest();
            using (var input = new DataStreamFromComStream(requestXml))
                request.GetXmlPersistor().LoadFromStream(input);
            var response = (CardPaymentResponse)CardPayment(dlgOwnerHandle, endpointAddress, request);
            new XmlPersistor<CardPaymentResponse>(response).SaveToComStream(responseXml);
        }

        public void PrintXml(int dlgOwnerHandle, string endpointAddress, VALVIVEX.Tools.ComTypes.IStream requestXml)
        {
            var request = new PrintRequest();
            using (var input = new DataStreamFromComStream(requestXml))
                request.GetXmlPersistor().LoadFromStream(input);
            Print(dlgOwnerHandle, endpointAddress, request);
        }

        public void ReconciliationXml(int dlgOwnerHandle, string endpointAddress, bool withClosure, VALVIVEX.Tools.ComTypes.IStream responseXml)
        {
            var response = (ReconciliationResponse)Reconciliation(dlgOwnerHandle, endpointAddress, withClosure);
            new XmlPersistor<ReconciliationResponse>(response).SaveToComStream(responseXml);
        }

        #endregion

        private static string NewRequestId() => DateTime.Now.ToString("HHmmssfff", CultureInfo.InvariantCulture);

        private static ICommunicationChannel CreateChannel(string endpointAddress) =>
            endpointAddress != null && endpointAddress.StartsWith("rdp://", StringComparison.OrdinalIgnoreCase)
                ? (ICommunicationChannel)new RdpChannel()
                : new SocketChannel();

        /// <summary>Sends one request to the terminal and gives its response.</summary>
        private static T Exchange<T>(string endpointAddress, object request)
        {
            using (ICommunicationChannel channel = CreateChannel(endpointAddress))
            {
                channel.DeviceRequest += (s, e) => Trace.WriteLineIf(ssIntf.Enabled, "DeviceRequest|" + (e.Exception?.ToString() ?? Helper.ConvertBytesToString(e.Data)));
                channel.Open(endpointAddress);
                byte[] data = Helper.SerializeMessage(request);
                Trace.WriteLineIf(ssIntf.Enabled, "Request|" + Helper.ConvertBytesToString(data));
                channel.SendRequest(data);
                byte[] response = channel.ReceiveResponse();
                Trace.WriteLineIf(ssIntf.Enabled, "Response|" + Helper.ConvertBytesToString(response));
                return Helper.DeserializeMessage<T>(response);
            }
        }

        private static IWin32Window WindowFromHandle(int handle) =>
            handle == 0 ? null : (IWin32Window)Control.FromHandle(new IntPtr(handle)) ?? (IWin32Window)NativeWindow.FromHandle(new IntPtr(handle)) ?? new VALVIVEX.Tools.UI.CriticalError.WindowWrapper(new IntPtr(handle));

        private static T Run<T>(int dlgOwnerHandle, Func<T> job)
        {
            try
            {
                return job();
            }
            catch (Exception ex)
            {
                BaseFormTemplate<EPlatbyGuiParams>.ShowError(WindowFromHandle(dlgOwnerHandle), ex);
                throw;
            }
        }
    }
}
