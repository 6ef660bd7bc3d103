using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace valvivex.eNeschopenka
{
  /// <summary>
  ///   Třída simulující datasource sestavené odpovědi ze serveru ČSSZ.
  /// </summary>
  /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszXmlReader"]/ClassDoc/*'/>
  [ComVisible(false)]
  public class CsszXmlReader : IDisposable
  {
    private XmlDocument xml;
    private XmlNamespaceManager ns;

    /// <summary>Vrací datasource v podobě implementace XmlDocument.</summary>
    public XmlDocument XmlDocument { get { return xml; } }

    /// <summary>Vrací jestli Dispose již běží</summary>
    public bool Disposing { get; private set; } = false;

    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszXmlReader"]/CsszXmlReaderDoc/*'/>
    public CsszXmlReader(string csszXml, CsszFunctionID functionID)
    {
      ConsumerFaktory consumer = new ConsumerFaktory(functionID);
      ns = new NamespaceManagerBuilder(consumer).NamespaceManager(null, consumer);
      xml = new XmlDocument(ns.NameTable);
      xml.LoadXml(csszXml);
    }

    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszXmlBuilder"]/DisposeDoc/*'/>
    public void Dispose()
    {
      if (Disposing)
        return;

      Disposing = true;

      xml?.RemoveAll();
      ns = null;
    }

    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszXmlReader"]/SslCertificateHashDoc/*'/>
    public string SslCertificateHash()
    {
      string result = null;

      // NA ZAČÁTKU BY TO MĚLO BÝT VE VŠECH SUCCESS RESPONSECH, FAILURE 404 TO NEMÁ
      var responses = xml.SelectSingleNode("/soapenv:Envelope/soapenv:Body", ns)?.FirstChild;
      if (responses != null)
      {
        var response = responses.FirstChild;

        try
        {
          response = response?.SelectSingleNode("urn1:KlientInfo/urn2:OrganizaceInfo/urn2:CisloCertifikatu", ns);
          if (response == null)
            return result;

          result = response.InnerText;

          CertStoreHelper helper = new CertStoreHelper();
          dto.CertificateInfo info = new dto.CertificateInfo { HashString = result.ToUpper() };
          X509Certificate2 cert = helper.GetCertificateFromStore(info);
          result = cert != null ? result : null;
        }
        finally
        {
          response = null;
        }
      }

      return result;
    }
  }
}
