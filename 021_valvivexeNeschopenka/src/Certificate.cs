/*
 * Lets the user pick a certificate in a dialog owned by the window handle dlgOwner and returns the
 * choice as XML. Each public method builds a certificate repository from a ValvivexContainer and
 * hands it to SelectCertificateFromRepository. The server variant gets its repository through
 * ICertificateRepositoryFactory with the ModulCore; the local variants create a local repository
 * under a fixed name. SelectCertificateFromRepository shows the selector, writes the result into a
 * memory stream and loads those bytes into the DOMDocument behind pReturnXml. Every method is
 * bracketed by Logger.Method and Logger.Result.
 */
using valvivex.eNeschopenka.logger;
using valvivex.lib;
using valvivex.lib.Certificates;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;
using NETMSXML2;


namespace valvivex.eNeschopenka {
  /// <summary>
  /// Certificate je interní třída
  /// </summary>
  [ComVisible(false)]
  internal class Certificate {
    public  void SelectCertificateFromServerStore(int dlgOwner, IStream pMessageXml, IStream pReturnXml, ModulCore core, string caption = null) {
      Logger.Method(new LoggerParams("dlgOwner", dlgOwner.ToString()));
      try {
        var s = new ValvivexContainer();
        var factory = s.Resolve<ICertificateRepositoryFactory>();
        // core must also implement ICertificateRepositoryFactoryCore, otherwise this cast throws
        // InvalidCastException, which the catch block passes to Logger.Exception like any other
        // failure.
        var r = factory.Create(dlgOwner, (ICertificateRepositoryFactoryCore)core);
        SelectCertificateFromRepository(dlgOwner, pMessageXml, pReturnXml, r, caption);
      } catch (Exception e) {
        Logger.Exception(e, true);
      }
      Logger.Result();
    }

    public void SelectPersonalCertificateFromLocalStore(int dlgOwner, IStream pMessageXml, IStream pReturnXml, string caption = null) {
      Logger.Method(new LoggerParams("dlgOwner", dlgOwner.ToString()),
                    new LoggerParams("caption", caption) );
      try {
        var s = new ValvivexContainer();
        // The two local-store methods differ only in the repository name passed here.
        var r = s.Resolve<ICertificateRepositoryFactory2>().CreateLocalCertificateRepository(dlgOwner, "SuklPersonalQulifiedCertificate");
        SelectCertificateFromRepository(dlgOwner, pMessageXml, pReturnXml, r, caption);
      } catch (Exception e) {
        Logger.Exception(e, true);
      }
      Logger.Result();
    }

    public void SelectCsszCertificateFromLocalStore(int dlgOwner, IStream pMessageXml, IStream pReturnXml, string caption = null) {
      Logger.Method();
      try {
        var s = new ValvivexContainer();
        var r = s.Resolve<ICertificateRepositoryFactory2>().CreateLocalCertificateRepository(dlgOwner, "SuklCertificate"); 
        SelectCertificateFromRepository(dlgOwner, pMessageXml, pReturnXml, r, caption);
      } catch (Exception e) {
        Logger.Exception(e, true);
      }
      Logger.Result();
    }

    private void SelectCertificateFromRepository(int dlgOwner, IStream pMessageXml, IStream pReturnXml,
                                                 ICertificateRepository certificateRepository,
                                                 string caption) {
      Logger.Method();
      var s = new ValvivexContainer();
      using (Stream stream = new MemoryStream()) {
        var certificateUI = s.Resolve<IValvivexCertificateUI2>();
        var certificateSelector = certificateUI.CreateCertificateSelector();
        // When no certificate comes back, the result XML still has its root element but no
        // SelectedCertificate child.
        var selectedCert = certificateUI.SelectCertificateFromRepository(new IntPtr(dlgOwner), null, certificateSelector,
                                                                         certificateRepository, caption );
        // The writer has its own using block so that disposing it flushes the closing tags into
        // the stream before ToArray reads it. The text is written as UTF-8 without a byte order
        // mark.
        using (XmlWriter xmlWriter = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false) })) {

          xmlWriter.WriteStartElement("SelectCertificateFromServerStoreResult");
          if (selectedCert != null) {
            xmlWriter.WriteStartElement("SelectedCertificate");
            xmlWriter.WriteElementString("EnhancedKeyUsage", selectedCert.EnhancedKeyUsage);
            xmlWriter.WriteElementString("FriendlyName", selectedCert.FriendlyName);
            xmlWriter.WriteElementString("HasPrivateKey", XmlConvert.ToString(selectedCert.HasPrivateKey));
            xmlWriter.WriteElementString("Issuer", selectedCert.Issuer);
            xmlWriter.WriteElementString("KeyUsage", selectedCert.KeyUsage);
            // Validity dates use the round-trip "o" format, and HasPrivateKey is written by
            // XmlConvert as "true" or "false".
            xmlWriter.WriteElementString("NotAfter", selectedCert.NotAfter.ToString("o"));
            xmlWriter.WriteElementString("NotBefore", selectedCert.NotBefore.ToString("o"));
            xmlWriter.WriteElementString("SerialNumber", selectedCert.SerialNumber);
            xmlWriter.WriteElementString("Subject", selectedCert.Subject);
            xmlWriter.WriteElementString("Thumbprint", selectedCert.Thumbprint);
            xmlWriter.WriteEndElement();
          }
          xmlWriter.WriteEndElement();
        }
        stream.Flush();
        // With a null pReturnXml the dialog still runs, but its result is discarded. A non-null
        // pReturnXml must really be a DOMDocument, because the cast below throws otherwise.
        if(pReturnXml != null) { 
          var doc = (DOMDocument)pReturnXml;
          var arr = ((MemoryStream)stream).ToArray();
          // A false return from load becomes a COMException, which ends in the calling public
          // method's catch block.
          if (!doc.load(arr)) {
            throw new COMException("Nepodařilo se načíst návratové XML, ZavolejCsszFunkcion.");
          }
        }
      }
      Logger.Result();
    }

  }

}
