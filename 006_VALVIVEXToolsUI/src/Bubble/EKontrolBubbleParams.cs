/*
 * The data of one eKontrol bubble (see IEKontrolBubbleParams). Its XML form is
 * <EKontrolBubbleParams><CeleJmenoPacienta>...</CeleJmenoPacienta>...
 *   <Registrace><PolozkaOdbornosti><KodOdb>014</KodOdb><ICP>..</ICP><NazevICP>..</NazevICP>
 *   <DatumRegistrace>2020-01-31T00:00:00</DatumRegistrace></PolozkaOdbornosti></Registrace>...</EKontrolBubbleParams>.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.XML;

namespace VALVIVEX.Tools.UI.Bubble
{
    [ComVisible(true)]
    [Guid("7D3A4E5F-9C66-4B2D-9E3F-4A5B6C7D8E04")]
    [ClassInterface(ClassInterfaceType.None)]
    [Description("Reprezentuje parametre bubliny pre eKontrol.")]
    public class EKontrolBubbleParams : IEKontrolBubbleParams
    {
        private readonly PolozkaOdbornostiCollection _registrace = new PolozkaOdbornostiCollection();

        public string CeleJmenoPacienta { get; set; }

        public string CisloPojistence { get; set; }

        public string KodPojistovny { get; set; }

        public string DruhPojisteni { get; set; }

        [XmlIgnore]
        public IPolozkaOdbornostiCollection Registrace => _registrace;

        /// <summary>
        /// The registrations as the XML form carries them.
        /// </summary>
        [XmlArray("Registrace")]
        [XmlArrayItem("PolozkaOdbornosti")]
        [ComVisible(false)]
        public PolozkaOdbornosti[] RegistraceItems
        {
            get => _registrace.Items.ToArray();
            set
            {
                _registrace.Items.Clear();
                if (value != null)
                    _registrace.Items.AddRange(value);
            }
        }

        public string ErrorMessage { get; set; }

        public string WarningMessage { get; set; }

        public string SuccessMessage { get; set; }

        public string ToXml() => GetXmlPersistor().ToXml();

        public void FillFromXml(string xml) => GetXmlPersistor().FromXml(xml);

        public IXmlPersist GetXmlPersistor() => new XmlPersistor<EKontrolBubbleParams>(this);
    }
}
