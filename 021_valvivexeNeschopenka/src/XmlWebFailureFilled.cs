/*
 * Wraps a failure document as an unsuccessful result that needs no failure message filled in. When
 * /Result/Cssz/Exception/Message and its type attribute exist, the constructor sets that attribute
 * to this class's full name. Both ToXml overloads write the document's root element as it is,
 * ignoring elementName and the epnResult.
 */
using valvivex.eNeschopenka.logger;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    internal class XmlWebFailureFilled : IResult, IInterubleResult
    {
        protected State State;
        protected System.Xml.XmlDocument XmlDocFailure;

        public XmlWebFailureFilled(State state, System.Xml.XmlDocument xmlDocFailure)
        {
            State = state;
            XmlDocFailure = xmlDocFailure;
            var exceptionMessage = XmlDocFailure.SelectSingleNode("/Result/Cssz/Exception/Message");
            if (exceptionMessage != null)
            {
                var xmlAttributeCollection = (System.Xml.XmlAttribute)exceptionMessage.Attributes.GetNamedItem("type");
                if (xmlAttributeCollection != null)
                    xmlAttributeCollection.InnerText = GetType().FullName;
            }
        }

        public bool IsSuccessful => false;

        public bool NeedFillFailMessage => false;

        public void ToXml(string elementName, System.Xml.XmlWriter w, epnResult r)
        {
            ToXml(elementName, w);
        }

        public void ToXml(string elementName, System.Xml.XmlWriter w)
        {
            XmlDocFailure.DocumentElement.WriteTo(w);
        }
    }
}
