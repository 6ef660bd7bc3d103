/*
 * Prints one record at a time on a WPF print dialog that the caller supplies. PrintOneProtokol
 * resolves the record's contract, sizes a one-page FixedDocument from the contract's printer
 * defaults and reloads the record's XML from the service. It then feeds that XML, with the
 * justification appended, into the contract's print control through its "DataPn" data provider and
 * sends the page to the printer. It returns false when data is missing or an exception is caught,
 * and true after printing or when the record's state skips printing.
 */
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Services;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Tools.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;

namespace valvivex.eNeschopenka.UI.Forms
{
  [ComVisible(false)]
  public class FormPrint: IDisposable
  {
    /// <summary>
    /// Must be set before PrintOneProtokol, which reads its PrintQueue and changes its PrintTicket
    /// orientation for each record.
    /// </summary>
    public PrintDialog printDialog { get; set; }

    public bool Disposing
    { get; private set; }

    public FormPrint()
    {
      Logger.Method();
    }

    public void Dispose()
    {
      // A second Dispose does nothing; after the first one, printDialog is null.
      if (Disposing)
        return;
      Disposing = true;
      printDialog = null;
      Logger.Result();
    }

    public bool PrintOneProtokol( Protokol protokol, string zduvodneni, bool reprint = false) {

      DateTime dtLogger = Logger.Method(new LoggerParams("protokol.idprotokol", protokol.IdProtokol.ToString()));
      var ret = true;
      try {

        // The contract is looked up by TypPodani only when missing and is stored on the record, so
        // later calls for the same object reuse it.
        if (protokol.Contract == null) {
          protokol.Contract = ConsumerManager.AllocationSoapByShortName(protokol.TypPodani, false);
        }

        //velikost protokolu
        var pageSize = PageSizeHelper.PageSizeBySizeName(printDialog.PrintQueue,
          protokol.Contract.PrinterDefault.PageMediaSizeName);
        var page = new FixedDocument();
        // The page size comes from the contract's media name resolved against the selected queue,
        // then is passed through the contract's PageSize to get the final dimensions.
        page.DocumentPaginator.PageSize = protokol.Contract.PrinterDefault.PageSize(pageSize.Width, pageSize.Height);

        //otočka velikosti
        printDialog.PrintTicket.PageOrientation = protokol.Contract.PrinterDefault.ContractOrientation;

        PageContent pageContent = new PageContent();
        FixedPage fixedPage = new FixedPage() {
          Width = page.DocumentPaginator.PageSize.Width,
          Height = page.DocumentPaginator.PageSize.Height
        };

        // Nacteni aktualniho protokolu do objektu protokol.
        using (var ws = new WsServices(1000 * 15)) {
          // A current copy of the record is fetched; a null result returns false without logging a
          // result or printing.
          var protocol = ws.DejPodani(protokol.IdProtokol, true, false);
          if (protocol == null)
            return false;
          protokol.AddXml(protocol);
        }

        var ctrProtokolu = protokol.Contract.PresentationControl.PrintControl;

        String data = protokol.Contract.PresentationControl.DataXPath;
        var nameProtForPrint = protokol.Contract.ProtokolName;

        // An empty data XPath returns false. After the XML is loaded, records in states "S", "F",
        // "X" or "P" return true without printing unless reprint is set.
        if (Tool.IsNullOrEmpty(data))
          return false;
        //náhradní a doporučené protokoly se netisknou automaticky        
        if (new string[] { "S", "F", "X", "P"}.Contains(protokol.Stav) && !reprint)
          return true;

        // Namespaces are stripped so that unprefixed XPath expressions match; ModifiedData may
        // rewrite both the document and the XPath passed by ref.
        var xmlDoc = XmlTool.RemoveAllNamespaces(protokol.AisXml);
        xmlDoc = protokol.Contract.PresentationControl.ModifiedData(xmlDoc, ref data);
        // The justification becomes a "zduvodneni" element appended as the last child of the root,
        // next to the record data.
        xmlDoc = AddElement(xmlDoc, "zduvodneni", zduvodneni);

        // Zobrazí data z xml souboru v okně
        var dataPreflightPn = (XmlDataProvider)ctrProtokolu.TryFindResource("DataPn");
        // DeferRefresh makes the provider refresh once when the block ends, and synchronous
        // loading makes the data present before the page is measured and printed.
        using (dataPreflightPn.DeferRefresh()) {
          dataPreflightPn.Document = xmlDoc;
          dataPreflightPn.IsAsynchronous = false;
          dataPreflightPn.XPath = data;
        }

        fixedPage.Children.Add(ctrProtokolu);
        // Measuring against the page size lays out the bound control before the paginator hands
        // the page to the printer.
        fixedPage.Measure(page.DocumentPaginator.PageSize);
        ((IAddChild)pageContent).AddChild(fixedPage);
        page.Pages.Add(pageContent);
        // The job description comes from the contract's printer defaults.
        printDialog.PrintDocument(page.DocumentPaginator, protokol.Contract.PrinterDefault.PrinterJobDescription );
        xmlDoc = null;
      }
      catch (Exception ex) {
        // An exception results in false and is reported under code 11010 with the record id.
        ret = false;
        var iStack = new StackTrace();

        var iBugMessage = $"Tisk náhradního protokolu '{protokol.IdProtokol}' se nezdařil";
        CsszException.FailException(ex, 11010, iBugMessage, iStack);
      }
      // Reached after a print or a caught exception; the early returns above skip this log.
      Logger.Result(dtLogger, new LoggerParams("ProtokolId", protokol.IdProtokol.ToString()));
      return ret;
    }

    /// <summary>
    /// Changes the given document in place and returns the same instance; the text goes under the
    /// root's LastChild, which is the element just appended.
    /// </summary>
    private XmlDocument AddElement(XmlDocument sourceXml, string nameElement, string valueElement) {
      //create new element
      XmlElement elem = sourceXml.CreateElement(nameElement);
      //create new text node for the element
      XmlText text = sourceXml.CreateTextNode(valueElement);

      //add element to xml
      sourceXml.DocumentElement.AppendChild(elem);

      //add text to element
      sourceXml.DocumentElement.LastChild.AppendChild(text);

      return sourceXml; 
    }
  }
}
