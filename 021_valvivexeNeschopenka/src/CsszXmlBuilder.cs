/*
 * Builds the request document for ČSSZ from the user's header and an application message. BuildXml
 * gets a namespace manager for the consumer and keeps it in nsp. It then creates a root element in
 * the urn namespace, named by the contract, declaring the four urn prefixes and the interface
 * version. Under that root it adds the header and, when the contract asks for it, the data part.
 * PozadavekDataToXElement gives every element of that data part a namespace according to the
 * contract's irregularity rules. The built document stays in xml until Dispose clears both
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using System.Xml.XPath;
using valvivex.eNeschopenka.Services.CsszServiceClients;
using valvivex.eNeschopenka.UI.Tools;
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.UI.Tools.Xml;

namespace valvivex.eNeschopenka
{
  /// <summary>
  ///   Třída sestaví datovou strukturu xml požadavku pro odeslání na server ČSSZ.
  /// </summary>
  /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszXmlBuilder"]/ClassDoc/*'/>
  [ComVisible(false)]
  public class CsszXmlBuilder : IDisposable
  {
    /// <summary>Vrací xml</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszXmlBuilder"]/XmlDoc/*'/>
    public XDocument xml { get; private set; }

    /// <summary>Vrací XmlNamespaceManager</summary>
    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszXmlBuilder"]/NspDoc/*'/>
    public XmlNamespaceManager nsp { get; private set; }

    /// <summary>Vrací jestli Dispose již běží</summary>
    public bool Disposing { get; private set; } = false;

    /// <include file='..\..\docs\Lib\Documentation.xml' path='doc/members[@name="CsszXmlBuilder"]/DisposeDoc/*'/>
    public void Dispose()
    {
      if (Disposing)
        return;

      Disposing = true;

      nsp = null;
      xml = null;
    }

    /// <summary>Vrací xml strukturu pro odeslání na ČSSZ</summary>
    /// <param name="user">Instance uživatelské třídy s informacemi o uživateli</param>
    /// <param name="consumer">Instance konzumeru s informacemi o odesílané službě</param>
    /// <param name="appZprava">Xml struktura zprávy, která se do soapu posílá</param>
    public XDocument BuildXml(User user, IConsumerClient consumer, XmlDocument appZprava)
    {
      Logger.Method();

      try
      {
        NamespaceManagerBuilder builder = new NamespaceManagerBuilder(consumer);
        nsp = builder.NamespaceManager(null, consumer);

        // LINQ to XML ignores null content, so with PutZprava false the request holds only the
        // header. The XElement copy constructor adds copies of the produced header and data
        // elements.
        XDocument x = new XDocument(
          new XElement(XmlHelper.XLookupNamespace(nsp, CsszNamespacesHelper.LowerName(CsszNamespaces.URN)) + consumer.Contract.RootElementName,
            new XAttribute(XmlHelper.Xmlns(nsp, CsszNamespacesHelper.LowerName(CsszNamespaces.URN)), XmlHelper.XLookupNamespace(nsp, CsszNamespacesHelper.LowerName(CsszNamespaces.URN))),
            new XAttribute(XmlHelper.Xmlns(nsp, CsszNamespacesHelper.LowerName(CsszNamespaces.URN1)), XmlHelper.XLookupNamespace(nsp, CsszNamespacesHelper.LowerName(CsszNamespaces.URN1))),
            new XAttribute(XmlHelper.Xmlns(nsp, CsszNamespacesHelper.LowerName(CsszNamespaces.URN2)), XmlHelper.XLookupNamespace(nsp, CsszNamespacesHelper.LowerName(CsszNamespaces.URN2))),
            new XAttribute(XmlHelper.Xmlns(nsp, CsszNamespacesHelper.LowerName(CsszNamespaces.URN3)), XmlHelper.XLookupNamespace(nsp, CsszNamespacesHelper.LowerName(CsszNamespaces.URN3))),
            new XAttribute("verzeSluzby", consumer.Contract.VerzeRozhrani),
            new XElement(user.PozadavekHlavicka.ToXElement(consumer.Contract.VerzeRozhrani)),
            consumer.Contract.PutZprava ? new XElement(PozadavekDataToXElement(appZprava, nsp, consumer)) : null
          )
        );
        xml = x;
      }
      catch (CsszException) { throw; }
      catch (Exception ex)
      {
        Logger.Exception(ex, false);
        throw ComStarter.AutoShowExceptions ? new CsszException(ex, CsszErrors.AppErrorXmlBuilder) : ex;
      }

      Logger.Result();
      return xml;
    }

    // VŠECHNO SE TVOŘÍ TADY - JSON -> ELEMENT A PAK ELEMENT -> JSON
    private XElement PozadavekDataToXElement(XmlDocument zprava, XmlNamespaceManager xns, IConsumerClient consumer)
    {
      // Elements accepted by XmlHelper.RootOrFirstChild get the urn namespace. Every element not
      // matched by an irregularity gets the contract's default service namespace, looked up by its
      // lowercased prefix.
      XNamespace urnNamespace = (XNamespace)xns.LookupNamespace("urn");
      XNamespace urn3Namespace = (XNamespace)xns.LookupNamespace(CsszNamespacesHelper.LowerName(consumer.Contract.DefaultServiceNamespace));
      Dictionary<XElement, XNamespace> elementList = new Dictionary<XElement, XNamespace>();

      // Maps every element below the given ones to the irregularity's namespace, recursing down
      // the subtree unless OnlyRoot is set. An element already mapped keeps its first namespace,
      // because the dictionary compares elements by reference.
      void AddElementsToList(IEnumerable<XElement> elementsList, XmlNspIrregularity nepr)
      {
        foreach (var element in elementsList.Elements())
        {
          if (!elementList.ContainsKey(element))
            elementList.Add(element, nepr.nsp);
          if (!nepr.OnlyRoot)
            AddElementsToList(new[] { element }, nepr);
        }
      }

      XDocument doc = new XDocument();
      try
      {
        // The message is wrapped in a root element without a namespace so that the final XPath can
        // start at "root". The four prefixes are declared on that wrapper.
        doc.Add(new XElement("root",
          new XAttribute(XmlHelper.Xmlns(xns, CsszNamespacesHelper.LowerName(CsszNamespaces.URN)), XmlHelper.XLookupNamespace(xns, CsszNamespacesHelper.LowerName(CsszNamespaces.URN))),
          new XAttribute(XmlHelper.Xmlns(xns, CsszNamespacesHelper.LowerName(CsszNamespaces.URN1)), XmlHelper.XLookupNamespace(xns, CsszNamespacesHelper.LowerName(CsszNamespaces.URN1))),
          new XAttribute(XmlHelper.Xmlns(xns, CsszNamespacesHelper.LowerName(CsszNamespaces.URN2)), XmlHelper.XLookupNamespace(xns, CsszNamespacesHelper.LowerName(CsszNamespaces.URN2))),
          new XAttribute(XmlHelper.Xmlns(xns, CsszNamespacesHelper.LowerName(CsszNamespaces.URN3)), XmlHelper.XLookupNamespace(xns, CsszNamespacesHelper.LowerName(CsszNamespaces.URN3))),
          XmlTool.ToXDocument(zprava).Root
        ));

        if (consumer.Contract.Irregularities?.Length > 0)
        {
          foreach (string irreg in consumer.Contract.Irregularities)
          {
            XmlNspIrregularity nepr = XmlNspIrregularity.Parse(xns, irreg);
            // With OnlyRoot, only the first match is taken and only that element is mapped.
            // Otherwise all matches and their whole subtrees are mapped, and irregularities
            // earlier in the array take precedence.
            var elements = !nepr.OnlyRoot ? doc.XPathSelectElements(nepr.XPath) :
              new List<XElement> { doc.XPathSelectElement(nepr.XPath) };
            foreach (XElement el in elements)
            {
              if (el != null)
              {
                if (!elementList.ContainsKey(el))
                  elementList.Add(el, nepr.nsp);
                if (!nepr.OnlyRoot)
                  AddElementsToList(doc.XPathSelectElements(nepr.XPath), nepr);
              }
            }
          }
        }

        // Renaming order is: XmlHelper.RootOrFirstChild first, then a mapped namespace, then the
        // default one. Renaming keeps element identity, so the dictionary lookups still match.
        foreach (XElement element in doc.Root.Descendants())
        {
          element.Name = XmlHelper.RootOrFirstChild(doc, element, consumer)
            ? urnNamespace + element.Name.LocalName
            : XmlHelper.Contains(elementList, element, out XNamespace elNamespace)
              ? elNamespace + element.Name.LocalName
              : urn3Namespace + element.Name.LocalName;
        }
      }
      catch (Exception ex)
      {
        // Failures go to FailException with code 11001 and a stack trace that includes file
        // information. The returned wrapper is thrown here, and BuildXml rethrows it unchanged.
        throw CsszException.FailException(ex, 11001, ex.Message, new StackTrace(true));
      }

      // The signature-verification child is returned when present; otherwise the whole
      // PozadavekData element is returned.
      return doc.XPathSelectElement("root/urn:PozadavekData/urn:OveritPodpis", xns)
        ?? doc.XPathSelectElement("root/urn:PozadavekData", xns);
    }
  }
}
