namespace valvivex.eNeschopenka {
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Xml.Xsl;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("086F2567-59F2-467A-A199-9566669C96F5")]
    [ComVisible(true)]
    public class eNeschopenkaSender : ComStarter {

        #region Obsolete interface

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratAdresuPojistenceXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratAdresuPojistenceXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratAdresuPojistenceXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratAdresuPojistenceXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratAdresuPojistenceStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratAdresuPojistenceStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratAdresuPojistenceStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratAdresuPojistenceStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratZamestnavatelePojistenceXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratZamestnavatelePojistenceXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratZamestnavatelePojistenceXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratZamestnavatelePojistenceXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratZamestnavatelePojistenceStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratZamestnavatelePojistenceStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratZamestnavatelePojistenceStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratZamestnavatelePojistenceStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniRdpn1Xml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniRdpn1Xml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniRdpn1Xml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.PripravPodaniRdpn1Xml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniRdpn1Str" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniRdpn1Str.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniRdpn1Str(string xmlTam, string userXml, out string returnXml) {
            return DPN.PripravPodaniRdpn1Str(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniRdpn3Xml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniRdpn3Xml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniRdpn3Xml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.PripravPodaniRdpn3Xml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniRdpn3Str" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniRdpn3Str.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniRdpn3Str(string xmlTam, string userXml, out string returnXml) {
            return DPN.PripravPodaniRdpn3Str(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniPtdpnXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniPtdpnXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniPtdpnXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.PripravPodaniPtdpnXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniPtdpnStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniPtdpnStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniPtdpnStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.PripravPodaniPtdpnStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniHolXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniHolXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniHolXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.PripravPodaniHolXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniHolStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniHolStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniHolStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.PripravPodaniHolStr(xmlTam, userXml, out returnXml);
        }


        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniZolusuXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniZolusuXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniZolusuXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.PripravPodaniZolusuXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniZolusuStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniZolusuStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniZolusuStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.PripravPodaniZolusuStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniZolusouXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniZolusouXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniZolusouXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.PripravPodaniZolusouXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniZolusouStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniZolusouStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniZolusouStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.PripravPodaniZolusouStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniZpnpusXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniZpnpusXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniZpnpusXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.PripravPodaniZpnpusXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniZpnpusStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniZpnpusStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniZpnpusStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.PripravPodaniZpnpusStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniZuspvyXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniZuspvyXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniZuspvyXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.PripravPodaniZuspvyXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PripravPodaniZuspvyStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PripravPodaniZuspvyStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PripravPodaniZuspvyStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.PripravPodaniZuspvyStr(xmlTam, userXml, out returnXml);
        }


        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniRdpn1Xml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniRdpn1Xml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniRdpn1Xml(IStream xmlTam, IStream userXml, IStream returnXml) {
            DPN.ValidatePodaniRdpn1Xml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniRdpn1Str" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniRdpn1Str.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniRdpn1Str(string xmlTam, string userXml, out string returnXml) {
            DPN.ValidatePodaniRdpn1Str(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniRdpn3Xml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniRdpn3Xml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniRdpn3Xml(IStream xmlTam, IStream userXml, IStream returnXml) {
            DPN.ValidatePodaniRdpn3Xml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniRdpn3Str" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniRdpn3Str.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniRdpn3Str(string xmlTam, string userXml, out string returnXml) {
            DPN.ValidatePodaniRdpn3Str(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniPtdpnXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniPtdpnXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniPtdpnXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            DPN.ValidatePodaniPtdpnXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniPtdpnStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniPtdpnStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniPtdpnStr(string xmlTam, string userXml, out string returnXml) {
            DPN.ValidatePodaniPtdpnStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniHolXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniHolXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniHolXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            DPN.ValidatePodaniHolXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniHolStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniHolStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniHolStr(string xmlTam, string userXml, out string returnXml) {
            DPN.ValidatePodaniHolStr(xmlTam, userXml, out returnXml);
        }


        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniZolusuXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniZolusuXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniZolusuXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            DPN.ValidatePodaniZolusuXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniZolusuStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniZolusuStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniZolusuStr(string xmlTam, string userXml, out string returnXml) {
            DPN.ValidatePodaniZolusuStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniZolusouXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniZolusouXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniZolusouXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            DPN.ValidatePodaniZolusouXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniZolusouStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniZolusouStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniZolusouStr(string xmlTam, string userXml, out string returnXml) {
            DPN.ValidatePodaniZolusouStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniZpnpusXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniZpnpusXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniZpnpusXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            DPN.ValidatePodaniZpnpusXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniZpnpusStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniZpnpusStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniZpnpusStr(string xmlTam, string userXml, out string returnXml) {
            DPN.ValidatePodaniZpnpusStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniZuspvyXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniZuspvyXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniZuspvyXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            DPN.ValidatePodaniZuspvyXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ValidatePodaniZuspvyStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ValidatePodaniZuspvyStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ValidatePodaniZuspvyStr(string xmlTam, string userXml, out string returnXml) {
            DPN.ValidatePodaniZuspvyStr(xmlTam, userXml, out returnXml);
        }


        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratPripadyDleIcpeXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratPripadyDleIcpeXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratPripadyDleIcpeXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratPripadyDleIcpeXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratPripadyDleIcpeStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratPripadyDleIcpeStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratPripadyDleIcpeStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratPripadyDleIcpeStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratPripadyDleRcXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratPripadyDleRcXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratPripadyDleRcXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratPripadyDleRcXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratPripadyDleRcStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratPripadyDleRcStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratPripadyDleRcStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratPripadyDleRcStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratPripadDleCislaRozhodnutiXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratPripadDleCislaRozhodnutiXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratPripadDleCislaRozhodnutiXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratPripadDleCislaRozhodnutiXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratPripadDleCislaRozhodnutiStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratPripadDleCislaRozhodnutiStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratPripadDleCislaRozhodnutiStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratPripadDleCislaRozhodnutiStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratCiziPripadyDleRcXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratCiziPripadyDleRcXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratCiziPripadyDleRcXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratCiziPripadyDleRcXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratCiziPripadyDleRcStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratCiziPripadyDleRcStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratCiziPripadyDleRcStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratCiziPripadyDleRcStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratCiziPripadDleCislaRozhodnutiXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratCiziPripadDleCislaRozhodnutiXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratCiziPripadDleCislaRozhodnutiXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratCiziPripadDleCislaRozhodnutiXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratCiziPripadDleCislaRozhodnutiStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratCiziPripadDleCislaRozhodnutiStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratCiziPripadDleCislaRozhodnutiStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratCiziPripadDleCislaRozhodnutiStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratDetailPripaduXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratDetailPripaduXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratDetailPripaduXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratDetailPripaduXml(xmlTam, userXml, returnXml);
        }
        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratDetailPripaduStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratDetailPripaduStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratDetailPripaduStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratDetailPripaduStr(xmlTam, userXml, out returnXml);
        }


        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratPodaniDleIcpeXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratPodaniDleIcpeXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratPodaniDleIcpeXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratPodaniDleIcpeXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratPodaniDleIcpeStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratPodaniDleIcpeStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratPodaniDleIcpeStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratPodaniDleIcpeStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratPodaniPripaduXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratPodaniPripaduXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratPodaniPripaduXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratPodaniPripaduXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratPodaniPripaduStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratPodaniPripaduStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratPodaniPripaduStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratPodaniPripaduStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratPodaniDleRcXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratPodaniDleRcXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratPodaniDleRcXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratPodaniDleRcXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratPodaniDleRcStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratPodaniDleRcStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratPodaniDleRcStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratPodaniDleRcStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratDetailPodaniXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratDetailPodaniXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratDetailPodaniXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratDetailPodaniXml(xmlTam, userXml, returnXml);
        }
        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratDetailPodaniStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratDetailPodaniStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratDetailPodaniStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratDetailPodaniStr(xmlTam, userXml, out returnXml);
        }


        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PotvrdNotifikaceXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PotvrdNotifikaceXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PotvrdNotifikaceXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.PotvrdNotifikaceXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.PotvrdNotifikaceStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.PotvrdNotifikaceStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PotvrdNotifikaceStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.PotvrdNotifikaceStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratNotifikaceXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratNotifikaceXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratNotifikaceXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratNotifikaceXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratNotifikaceStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratNotifikaceStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratNotifikaceStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratNotifikaceStr(xmlTam, userXml, out returnXml);
        }


        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VytvorIcpeXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VytvorIcpeXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VytvorIcpeXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VytvorIcpeXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VytvorIcpeStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VytvorIcpeStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VytvorIcpeStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VytvorIcpeStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratIcpeXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratIcpeXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratIcpeXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratIcpeXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratIcpeStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratIcpeStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratIcpeStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratIcpeStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ZneplatniIcpeXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ZneplatniIcpeXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int ZneplatniIcpeXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.ZneplatniIcpeXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.ZneplatniIcpeStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.ZneplatniIcpeStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int ZneplatniIcpeStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.ZneplatniIcpeStr(xmlTam, userXml, out returnXml);
        }


        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.TestServiceXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.TestServiceXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int TestServiceXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.TestServiceXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.TestServiceStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.TestServiceStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int TestServiceStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.TestServiceStr(xmlTam, userXml, out returnXml);
        }


        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratNeukonceneDpnDleCislaRozhodnutiXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratNeukonceneDpnDleCislaRozhodnutiXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratNeukonceneDpnDleCislaRozhodnutiXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratNeukonceneDpnDleCislaRozhodnutiXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratNeukonceneDpnDleCislaRozhodnutiStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratNeukonceneDpnDleCislaRozhodnutiStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratNeukonceneDpnDleCislaRozhodnutiStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratNeukonceneDpnDleCislaRozhodnutiStr(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratNeukonceneDpnDleRcXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratNeukonceneDpnDleRcXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratNeukonceneDpnDleRcXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return DPN.VratNeukonceneDpnDleRcXml(xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="DPN.VratNeukonceneDpnDleRcStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda DPN.VratNeukonceneDpnDleRcStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VratNeukonceneDpnDleRcStr(string xmlTam, string userXml, out string returnXml) {
            return DPN.VratNeukonceneDpnDleRcStr(xmlTam, userXml, out returnXml);
        }


        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.SestavPripadXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.SestavPripadXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int SestavPripadXml(string cisloRozhodnuti, string icpe, IStream userXml, IStream returnXml, bool useDetailPripadu = true) {
            return VALVIVEX.SestavPripadXml(cisloRozhodnuti, icpe, userXml, returnXml, useDetailPripadu);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.SestavPripadStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.SestavPripadStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int SestavPripadStr(string cisloRozhodnuti, string icpe, string userXml, out string returnXml, bool useDetailPripadu = true) {
            return VALVIVEX.SestavPripadStr(cisloRozhodnuti, icpe, userXml, out returnXml, useDetailPripadu);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.PrevezmiVratPripad" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.PrevezmiVratPripad.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PrevezmiVratPripad(string xmlTam, string userXml, out string returnXml) {
            return VALVIVEX.PrevezmiVratPripad(xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.SetDefaultValvivexServerTimeout" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.SetDefaultValvivexServerTimeout.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetDefaultValvivexServerTimeout(int miliseconds) {
            VALVIVEX.SetDefaultValvivexServerTimeout(miliseconds);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.GetDefaultValvivexServerTimeout" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.GetDefaultValvivexServerTimeout.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GetDefaultValvivexServerTimeout() {
            return VALVIVEX.GetDefaultValvivexServerTimeout();
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.VratSeznamPodaniXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.VratSeznamPodaniXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void VratSeznamPodaniXml(IStream xmlFiltr, IStream xmlSeznam) {
            VALVIVEX.VratSeznamPodaniXml(xmlFiltr, xmlSeznam);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.VratSeznamPodaniStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.VratSeznamPodaniStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void VratSeznamPodaniStr(string xmlFiltr, out string xmlSeznam) {
            VALVIVEX.VratSeznamPodaniStr(xmlFiltr, out xmlSeznam);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.ZablokujPodani" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.ZablokujPodani.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ZablokujPodani(int idpodani) {
            VALVIVEX.ZablokujPodani(idpodani);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.PocetNeodeslanychXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.PocetNeodeslanychXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PocetNeodeslanychXml(IStream xmlPocty) {
            VALVIVEX.PocetNeodeslanychXml(xmlPocty);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.PocetNeodeslanychStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.PocetNeodeslanychStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PocetNeodeslanychStr(out string xmlPocty) {
            VALVIVEX.PocetNeodeslanychStr(out xmlPocty);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.ZobrazNeodeslaneXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.ZobrazNeodeslaneXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ZobrazNeodeslaneXml(IStream filtr, IStream xmlUser = null) {
            VALVIVEX.ZobrazNeodeslaneXml(filtr, xmlUser);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.ZobrazNeodeslaneStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.ZobrazNeodeslaneStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ZobrazNeodeslaneStr(string filtr, string xmlUser = null) {
            VALVIVEX.ZobrazNeodeslaneStr(filtr, xmlUser);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.VratStavPodaniXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.VratStavPodaniXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void VratStavPodaniXml(int idProtokolu, IStream xmlDetailPodani) {
            VALVIVEX.VratStavPodaniXml(idProtokolu, xmlDetailPodani);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.VratStavPodaniStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.VratStavPodaniStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void VratStavPodaniStr(int idProtokolu, out string xmlDetailPodani) {
            VALVIVEX.VratStavPodaniStr(idProtokolu, out xmlDetailPodani);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.StartQueueXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.StartQueueXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void StartQueueXml(int timeoutInMinute, IStream xmlUser) {
            VALVIVEX.StartQueueXml(timeoutInMinute, xmlUser);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.StartQueueStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.StartQueueStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void StartQueueStr(int timeoutInMinute, string xmlUser) {
            VALVIVEX.StartQueueStr(timeoutInMinute, xmlUser);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.StopQueue" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.StopQueue.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void StopQueue() {
            VALVIVEX.StopQueue();
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.GetCsszOffline" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.GetCsszOffline.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetCsszOffline() {
            return VALVIVEX.GetCsszOffline();
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.GetValvivexOffline" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.GetValvivexOffline.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetValvivexOffline() {
            return VALVIVEX.GetValvivexOffline();
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.SetValvivexOffline" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.SetValvivexOffline.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetValvivexOffline(bool status) {
            VALVIVEX.SetValvivexOffline(status);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.InfoXsdVersion" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.InfoXsdVersion.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string InfoXsdVersion() {
            return VALVIVEX.InfoXsdVersion();
        }


        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.SelectCertificateFromServerStore" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.SelectCertificateFromServerStore.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SelectCertificateFromServerStore(int dlgOwner, IStream pMessageXml, IStream pReturnXml, string caption = null) {
            VALVIVEX.SelectCertificateFromServerStore(dlgOwner, pMessageXml, pReturnXml, caption);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="VALVIVEX.SelectPersonalCertificateFromLocalStore" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda VALVIVEX.SelectPersonalCertificateFromLocalStore.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SelectPersonalCertificateFromLocalStore(int dlgOwner, IStream pMessageXml, IStream pReturnXml, string caption = null) {
            VALVIVEX.SelectPersonalCertificateFromLocalStore(dlgOwner, pMessageXml, pReturnXml, caption);
        }


        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="BIS.BisExportXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda BIS.BisExportXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int BisExportXml(IStream xmlUser) {
            return BIS.BisExportXml(xmlUser);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="BIS.BisExportStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda BIS.BisExportStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int BisExportStr(string userXml) {
            return BIS.BisExportStr(userXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="BIS.BisImportXml" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda BIS.BisImportXml.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int BisImportXml(IStream userXml) {
            return BIS.BisImportXml(userXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="BIS.BisImportStr" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda BIS.BisImportStr.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int BisImportStr(string userXml) {
            return BIS.BisImportStr(userXml);
        }

        /// <summary>
        /// Obsolete
        /// <para>Tato metoda je zastaralá. Nahrazuje ji metoda <see cref="BIS.SetSetBisMode" /> </para>
        /// </summary>
        [ComVisible(true)]
        [Obsolete("Tato metoda je zastaralá. Nahrazuje ji metoda BIS.SetSetBisMode.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetSetBisMode() {
            BIS.SetSetBisMode();
        }

        #endregion

    }
}
