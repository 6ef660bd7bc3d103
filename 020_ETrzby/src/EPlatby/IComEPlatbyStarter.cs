using System.Runtime.InteropServices;

namespace EPlatby
{
    /// <summary>COM interface of <see cref="ComEPlatbyStarter"/>.</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IComEPlatbyStarter
    {
        void Init(EPlatbyInitParams initParams);
        void InitXml(VALVIVEX.Tools.ComTypes.IStream initParamsXml);
        ICardPaymentResponse CardPayment(int dlgOwnerHandle, string endpointAddress, CardPaymentRequest request);
        void Print(int dlgOwnerHandle, string endpointAddress, PrintRequest request);
        IReconciliationResponse Reconciliation(int dlgOwnerHandle, string endpointAddress, bool withClosure);
        void CardPaymentXml(int dlgOwnerHandle, string endpointAddress, VALVIVEX.Tools.ComTypes.IStream requestXml, VALVIVEX.Tools.ComTypes.IStream responseXml);
        void PrintXml(int dlgOwnerHandle, string endpointAddress, VALVIVEX.Tools.ComTypes.IStream requestXml);
        void ReconciliationXml(int dlgOwnerHandle, string endpointAddress, bool withClosure, VALVIVEX.Tools.ComTypes.IStream responseXml);
    }
}
