using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using valvivex.eNeschopenka.Services.CsszServiceClients;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Sestavuje XmlNamespaceManager pro SOAP služby ČSSZ
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class NamespaceManagerBuilder : IDisposable
    {
        /// <summary>
        /// Znakovník jmenných prostorů
        /// </summary>
        public Dictionary<int, string> Namespaces = new Dictionary<int, string>();

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="consumer"></param>
        public NamespaceManagerBuilder(IConsumerClient consumer)
        {
            Namespaces.Add(9, @"http://schemas.xmlsoap.org/soap/envelope/");
            if (consumer != null)
            {
                Namespaces.Add(0, consumer.Urn);
                Namespaces.Add(1, consumer.Urn1);
                Namespaces.Add(2, consumer.Urn2);
                Namespaces.Add(3, consumer.Urn3);
            }
        }

        /// <summary>
        /// Destruktor
        /// </summary>
        public void Dispose()
        {
            Namespaces.Clear();
            Namespaces = null;
        }

        /// <summary>
        /// Nastaví znakovník jmenných prostorů
        /// </summary>
        /// <param name="nameTable">A NameTable to use. Use this to share common string
        ///             atomized values between different XmlNamespaceManagers.</param>
        /// <param name="consumer"></param>
        /// <returns>XmlNamespaceManager s nastaveným znakovníkem pro použití v XPath</returns>
        public XmlNamespaceManager NamespaceManager(XmlNameTable nameTable, IConsumerClient consumer)
        {
            var xmlNamespaceManager = new XmlNamespaceManager(nameTable ?? new NameTable());
            xmlNamespaceManager.AddNamespace(CsszNamespacesHelper.LowerName(CsszNamespaces.SOAPENV), GetNamespace(CsszNamespaces.SOAPENV));
            if (consumer != null)
            {
                xmlNamespaceManager.AddNamespace(@"", string.Format(consumer.Urn, consumer.Contract.NamespaceName));
                xmlNamespaceManager.AddNamespace(CsszNamespacesHelper.LowerName(CsszNamespaces.URN), string.Format(consumer.Urn, consumer.Contract.NamespaceName));
                xmlNamespaceManager.AddNamespace(CsszNamespacesHelper.LowerName(CsszNamespaces.URN1), consumer.Urn1);
                xmlNamespaceManager.AddNamespace(CsszNamespacesHelper.LowerName(CsszNamespaces.URN2), consumer.Urn2);
                xmlNamespaceManager.AddNamespace(CsszNamespacesHelper.LowerName(CsszNamespaces.URN3), consumer.Urn3);
            }
            return xmlNamespaceManager;
        }

        /// <summary>
        /// Vrátí adresu jmenného prostoru
        /// </summary>
        /// <param name="nsp">Value of CsszNamespaces type</param>
        /// <returns>Adresa jmenného prostoru</returns>
        private string GetNamespace(CsszNamespaces nsp)
        {
            string result;
            return Namespaces.TryGetValue(CsszNamespacesHelper.ToInt(nsp),out result) ? result : null;
        }
    }
}
