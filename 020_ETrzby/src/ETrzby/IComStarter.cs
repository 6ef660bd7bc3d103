using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace ETrzby
{
    /// <summary>COM interface of <see cref="ComStarter"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IComStarter
    {
        bool AutoResolveExceptions { get; set; }
        void Initialize(XmlElement initializeDoc);
        UserSettings Configuration { get; set; }
        void Login(string userId);
        void InitXml(VALVIVEX.Tools.ComTypes.IStream initParamsXml);
        void Init(InitParams initParams);
        string Test(string text);
        void SendTrzbaXmlChecked(int dlgOwnerHandle, VALVIVEX.Tools.ComTypes.IStream trzbaXml, VALVIVEX.Tools.ComTypes.IStream sendResultLiteXml);
        ISendResultLite SendTrzbaChecked(int dlgOwnerHandle, Trzba trzba);
        void EditConfiguration(int dlgOwnerHandle);
        void EditServerConfiguration(int dlgOwnerHandle);
        ITrzbaRecord[] LoadTrzbaRecords(TrzbaFilter filter);
        void LoadTrzbaRecordsXml(VALVIVEX.Tools.ComTypes.IStream filterXml/*IXMLDOMDocument*/, VALVIVEX.Tools.ComTypes.IStream trzbaRecordsXml/*IXMLDOMDocument*/);
        ITrzbaRecord[] LoadTrzbaRecordsByGuids(string[] guids);
        void LoadTrzbaRecordsByGuidsXml(VALVIVEX.Tools.ComTypes.IStream guidsXml/*IXMLDOMDocument*/, VALVIVEX.Tools.ComTypes.IStream trzbaRecordsXml/*IXMLDOMDocument*/);
        int LoadTrzbaRecordsCount(TrzbaFilter filter);
        void ShowTrzbaRecords(int dlgOwnerHandle, TrzbaFilter filter);
        void ShowTrzbaRecordsXml(int dlgOwnerHandle, VALVIVEX.Tools.ComTypes.IStream filterXml);
        void ShowTrzbaRecordDetails(int dlgOwnerHandle, string guid);
        void VerifyAllRecordsAreSent(int dlgOwnerHandle);
        string LoadTrzbaRecordsCountXml(VALVIVEX.Tools.ComTypes.IStream filterXml);
        void ShowTestForm(int dlgOwnerHandle, Trzba trzba);
        object CreateEPlatbyStarter(int dlgOwnerHandle);
        int GetServerContractVersion();
        DateTime GetEarliestCertificateExpirationTime(string eic, int id_jednotky, string id_pokl);
        IServerConfiguration GetServerConfiguration();
        string GetServerConfigurationAsXml();
        void GetServerConfigurationAsXmlToStream(VALVIVEX.Tools.ComTypes.IStream targetStream, int codePage);
        ICertificateRuleStatus GetCertificateRuleStatus(string eic, int id_jednotky, string id_pokl);
    }
}
