using System;
using System.Runtime.InteropServices;
using System.Xml;
using valvivex.eNeschopenka.Services.CsszServiceClients;
using valvivex.eNeschopenka.Services.SoapServiceClients;

namespace valvivex.eNeschopenka
{
  /// <summary>
  ///   Třída zajišťuje vhodný konzumer a jeho stavbu pro odeslání požadavku na ČSSZ.
  /// </summary>
  /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="ConsumerFaktory"]/ClassDoc/*'/>
  [ComVisible(false)]
  public class ConsumerFaktory : IConsumerClient, IDisposable
  {
    private XmlNamespaceManager nsp;

    /// <summary>Vrací seřízený konzumer pro odeslání požadavku na ČSSZ, typu ISoapConsumerContract</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="ConsumerFaktory"]/ContractDoc/*'/>
    public ISoapConsumerContract Contract { get; private set; }

    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszXmlBuilder"]/IgnoreOfflineDoc/*'/>
    public bool IgnoreOffline { get; private set; }

    /// <summary>
    ///   Vrací nebo nastavuje neplatnosti, která má být poslána na ČSSZ.
    /// </summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="ConsumerFaktory"]/IrregulatiriesDoc/*'/>
    public string[] Irregulatiries { get; set; }

    #region standard set clazz

    /// <summary>Vrací jestli Dispose již běží</summary>
    public bool Disposing { get; private set; } = false;

    #endregion

    #region publisheble proper

    /// <summary>Vrací urn string</summary>
    public String Urn { get; private set; } = "";
    /// <summary>Vrací urn1 string</summary>
    public String Urn1 { get; private set; } = "";
    /// <summary>Vrací urn2 string</summary>
    public String Urn2 { get; private set; } = "";
    /// <summary>Vrací urn3 string</summary>
    public String Urn3 { get; private set; } = "";

    #endregion

    #region constructors

    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="ConsumerFaktory"]/CsszFunctionIDConstructorDoc/*'/>
    public ConsumerFaktory(CsszFunctionID csszFunctionId)
    {
      var soapConsumerContract = ConsumerManager.AllocationSoap(csszFunctionId, ComStarter.Core?.User?.SignXml ?? false);
      Contract = soapConsumerContract ?? throw new NotSupportedException("Služba není implementována.", new Exception($"Je požadována neznámá služba '{csszFunctionId}' pro odeslání na server ČSSZ."));
      SetVerzi(Contract);
    }

    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="ConsumerFaktory"]/SoapConsumerConstructorDoc/*'/>
    public ConsumerFaktory(ISoapConsumerContract Contract)
    {
      this.Contract = Contract;
      SetVerzi(this.Contract);
    }

    #endregion

    #region IDisposable

    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="ConsumerFaktory"]/DisposeDoc/*'/>
    public void Dispose()
    {
      if (Disposing)
        return;

      Disposing = true;

      Irregulatiries = null;
      nsp = null;
      Contract?.Dispose();
    }

    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszXmlBuilder"]/NsDoc/*'/>
    public XmlNamespaceManager Nsp(XmlNameTable nameTable)
    {
      if (nsp == null)
      {
        nsp = new XmlNamespaceManager(nameTable);
        nsp.AddNamespace("soapenv", "http://schemas.xmlsoap.org/soap/envelope/");
        nsp.AddNamespace("urn", Urn);
        nsp.AddNamespace("urn1", Urn1);
        nsp.AddNamespace("urn2", Urn2);
        nsp.AddNamespace("urn3", Urn3);
      }

      return nsp;
    }

    private void SetVerzi(ISoapConsumerContract contract)
    {
      Urn = "urn:cz:isvs:cssz:schemas:{0}:v" + contract.VerzeSoap;
      Urn1 = "urn:cz:isvs:cssz:schemas:IkreDpnMessages:v" + contract.VerzeSoap;
      Urn2 = "urn:cz:isvs:cssz:schemas:IkrMessageTypes:v" + contract.VerzeSoap;
      Urn3 = "urn:cz:isvs:cssz:schemas:IkreNpMessages:v" + contract.VerzeSoap;
    }

    #endregion
  }
}
