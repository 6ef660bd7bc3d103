using System;
using System.Xml;
using valvivex.eNeschopenka.Services.SoapServiceClients;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Obsah zprávy a parametry pro volání WARu.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ParamsWriter : IParams, ISendingParams, IDisposable
    {

        #region interface implementation
        public CsszMessageCustom messageCustom { get; private set; }
        public XmlDocument MessageXml { get; private set; }
        public UserXml UserXml { get; private set; }

        public CsszFunctionID functionId => Consumer.ID;

        public IServerIDInitializeDoc InitializeXml { get; private set; }

        public ISoapConsumerContract Consumer { get; private set; }
        #endregion

        #region constructors

        /// <summary>
        /// Vstupní parametry služby transportu na WAR.
        /// </summary>
        /// <param name="messageXml">Fixní definice zprávy.</param>
        /// <param name="userXml">Zobecněné informace o uživateli a klientovi.</param>
        /// <param name="initializeXml">Inicializační parametry rozhraní apod.</param>
        public ParamsWriter(ISoapConsumerContract consumer, XmlDocument messageXml, UserXml userXml,
            IServerIDInitializeDoc initializeXml)
        {
            this.MessageXml = messageXml;
            this.InitializeXml = initializeXml;
            this.UserXml = userXml;
            this.Consumer = consumer;
        }

        /// <summary>
        /// Vstupní parametry služby transportu na WAR ze zprávy ČSSZ.
        /// </summary>
        /// <param name="consumer">Klient služby.</param>
        /// <param name="csszMessage">Zpráva.</param>
        /// <param name="userXml">Zobecněné informace o uživateli a klientovi.</param>
        /// <param name="initializeXml">Inicializační soubor pro parametry rozhraní.</param>
        public ParamsWriter(ISoapConsumerContract consumer, CsszMessageCustom csszMessage , UserXml userXml,
            IServerIDInitializeDoc initializeXml)
        {
            this.messageCustom = csszMessage;
            this.MessageXml = csszMessage.xmlCsszMessage.xmlMessage;
            this.InitializeXml = initializeXml;
            this.UserXml = userXml;
            this.Consumer = consumer;

        }
        #endregion

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Zapíše do XmlTextWriteru (objektu xml dokumentu).
        /// </summary>
        /// 
        /// <param name="elementName"></param>
        /// <param name="w"></param>
        public void ToXml(string elementName, XmlWriter w)
        {
            w.WriteStartElement(elementName);
            w.WriteStartElement("SoapHeader");
            w.WriteElementString("SOAPAction", functionId.ToString());
            w.WriteEndElement();

            //Zapiš Body-raw
            UserXml.ToXml("Body-raw", w);

            // zapiš zprávu
            if (MessageXml != null)
            {
                w.WriteStartElement("CsszMessageFactory");
                MessageXml.DocumentElement.WriteTo(w);
                w.WriteEndElement();
            }

            w.WriteEndElement();       
        }
    }
}
