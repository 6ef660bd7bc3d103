/*
 * The data of one ClickBox bubble (see IClickBoxBubbleParams). Its XML form is
 * <ClickBoxBubbleParams><CeleJmenoPacienta>..</CeleJmenoPacienta><CisloPojistence>..</CisloPojistence>
 *   <TypZpravy>..</TypZpravy><PocetZprav>2</PocetZprav><ErrorMessage>..</ErrorMessage></ClickBoxBubbleParams>.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.XML;

namespace VALVIVEX.Tools.UI.Bubble
{
    [ComVisible(true)]
    [Guid("8E4B5F60-AD77-4C3E-AF40-5B6C7D8E9F05")]
    [ClassInterface(ClassInterfaceType.None)]
    [Description("Reprezentuje parametre bubliny pre ClickBox.")]
    public class ClickBoxBubbleParams : IClickBoxBubbleParams
    {
        public string CeleJmenoPacienta { get; set; }

        public string CisloPojistence { get; set; }

        public string TypZpravy { get; set; }

        public int PocetZprav { get; set; }

        public string ErrorMessage { get; set; }

        public string ToXml() => GetXmlPersistor().ToXml();

        public void FillFromXml(string xml) => GetXmlPersistor().FromXml(xml);

        public IXmlPersist GetXmlPersistor() => new XmlPersistor<ClickBoxBubbleParams>(this);
    }
}
