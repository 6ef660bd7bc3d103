/*
 * Exposes DPN operations to a COM client by forwarding each call to a CsszCaller with a fixed
 * CsszFunctionID. Most operations come in two forms: the Xml form takes three IStream objects
 * (request, user data, output), and the Str form takes two strings and returns the result through
 * an out string. Both forms return the int code from CsszCaller.CallFunction unchanged. Validation
 * calls go through the shared ComStarter's own CsszCaller rather than the one this class creates.
 * The two Xml notification methods first ask starter.VALVIVEX.IsBis whether to use BISNotifikace
 * instead. Dispose releases the owned caller and clears the starter reference, so every call that
 * reaches through starter must come before Dispose.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

using valvivex.eNeschopenka.logger;

namespace valvivex.eNeschopenka.DPN {
    /// <summary>
    /// Zde jsou všechny funkce, které jdou přímo volat ze Spisolu, resp. jsou aplikovatelné jen na DPN. 
    /// /// </summary>
    /// 
    [ComVisible(false)]
    [GuidAttribute("3FB9FE84-19EE-4685-B87C-2632FDB44E74")]
    public class DPNStarter : IDisposable {
        /// <summary>
        /// The ComStarter passed to the constructor. It supplies the shared CsszCaller for the
        /// Validate methods and VALVIVEX for the IsBis check. Dispose sets it to null but does not
        /// dispose it, so its owner stays responsible for it.
        /// </summary>
        ComStarter starter { get; set; }
        /// <summary>
        /// A CsszCaller that this instance creates and disposes itself. All Priprav, Vrat, Vytvor,
        /// Zneplatni, Potvrd and Test calls go through it.
        /// </summary>
        CsszCaller csszCaller { get; set; }
        /// <summary>
        /// Set to true by the first Dispose call and never reset, so later Dispose calls return at
        /// once and csszCaller is disposed only once.
        /// </summary>
        public bool Disposing { get; private set; }

        /// <summary>
        /// The starter must be assigned before the CsszCaller is built, because the caller's
        /// constructor receives this.starter. Passing a null starter is not checked here.
        /// </summary>
        public DPNStarter(ComStarter starter) {
            Logger.Method();
            this.starter = starter;
            this.csszCaller = new CsszCaller(this.starter);
        }

        /// <summary>
        /// Dispose can be called more than once. Only the first call disposes csszCaller and drops
        /// the starter reference, and the Logger.Result entry is written only on that path.
        /// </summary>
        public void Dispose() {
            if (this.Disposing) return;
            this.Disposing = true;

            // Only the caller created in the constructor is disposed here. starter.CsszCaller
            // belongs to the starter and is left alone.
            this.csszCaller.Dispose();
            this.starter = null;

            Logger.Result();
        }

        #region Jen testové funkce

        /// <summary>
        /// Xml form: the three IStream arguments go straight to CallFunction. The int it returns is
        /// the only status the COM caller gets, and any result is written into returnXml.
        /// </summary>
        [ComVisible(true)]
        public int VratAdresuPojistenceXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratAdresuPojistence, xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Str form of the same function ID. The result comes back in the out string instead of a
        /// stream.
        /// </summary>
        [ComVisible(true)]
        public int VratAdresuPojistenceStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratAdresuPojistence, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int VratZamestnavatelePojistenceXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratZamestnavatelePojistence, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VratZamestnavatelePojistenceStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratZamestnavatelePojistence, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniRdpn1Xml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniRdpn1, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniRdpn1Str(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniRdpn1, xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Uses starter.CsszCaller.ValidujDataProOdeslani rather than this.csszCaller, with the
        /// same ID as the matching Priprav method, so the same submission data is checked without
        /// being prepared. The method returns void, so any outcome is seen only through returnXml
        /// or an exception.
        /// </summary>
        [ComVisible(true)]
        public void ValidatePodaniRdpn1Xml(IStream xmlTam, IStream userXml, IStream returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniRdpn1, xmlTam, userXml, returnXml);
        }

        /// <summary>
        /// Str counterpart of the validation above. Any output comes back through the out string.
        /// </summary>
        [ComVisible(true)]
        public void ValidatePodaniRdpn1Str(string xmlTam, string userXml, out string returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniRdpn1, xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// The Rdpn3, Ptdpn, Hol, Zolusu, Zolusou, Zpnpus and Zuspvy groups below repeat the Rdpn1
        /// pattern: Priprav goes through this.csszCaller and returns a code, and Validate goes
        /// through starter.CsszCaller and returns nothing.
        /// </summary>
        [ComVisible(true)]
        public int PripravPodaniRdpn3Xml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniRdpn3, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniRdpn3Str(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniRdpn3, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniRdpn3Xml(IStream xmlTam, IStream userXml, IStream returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniRdpn3, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniRdpn3Str(string xmlTam, string userXml, out string returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniRdpn3, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniPtdpnXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniPtdpn, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniPtdpnStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniPtdpn, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniPtdpnXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniPtdpn, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniPtdpnStr(string xmlTam, string userXml, out string returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniPtdpn, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniHolXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniHol, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniHolStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniHol, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniHolXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniHol, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniHolStr(string xmlTam, string userXml, out string returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniHol, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniZolusuXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniZolusu, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniZolusuStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniZolusu, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniZolusuXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniZolusu, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniZolusuStr(string xmlTam, string userXml, out string returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniZolusu, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniZolusouXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniZolusou, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniZolusouStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniZolusou, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniZolusouXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniZolusou, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniZolusouStr(string xmlTam, string userXml, out string returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniZolusou, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniZpnpusXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniZpnpus, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniZpnpusStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniZpnpus, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniZpnpusXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniZpnpus, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniZpnpusStr(string xmlTam, string userXml, out string returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniZpnpus, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniZuspvyXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniZuspvy, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int PripravPodaniZuspvyStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPripravPodaniZuspvy, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniZuspvyXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniZuspvy, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public void ValidatePodaniZuspvyStr(string xmlTam, string userXml, out string returnXml) {
            this.starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreDpnPripravPodaniZuspvy, xmlTam, userXml, out returnXml);
        }

        #endregion Jen testové funkce

        /// <summary>
        /// Lookup operations follow, each a Xml/Str pair that forwards a single function ID to
        /// this.csszCaller with no handling of its own.
        /// </summary>
        [ComVisible(true)]
        public int VratPripadyDleIcpeXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPripadyDleIcpe, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VratPripadyDleIcpeStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPripadyDleIcpe, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int VratPripadyDleRcXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPripadyDleRc, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VratPripadyDleRcStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPripadyDleRc, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int VratCiziPripadyDleRcXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratCiziPripadyDleRc, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VratCiziPripadyDleRcStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratCiziPripadyDleRc, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int VratPripadDleCislaRozhodnutiXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPripadDleCislaRozhodnuti, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VratPripadDleCislaRozhodnutiStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPripadDleCislaRozhodnuti, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int VratCiziPripadDleCislaRozhodnutiXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratCiziPripadDleCislaRozhodnuti, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VratCiziPripadDleCislaRozhodnutiStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratCiziPripadDleCislaRozhodnuti, xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Expression-bodied members behave exactly like the block-bodied forwards above.
        /// </summary>
        [ComVisible(true)]
        public int VratDetailPripaduXml(IStream xmlTam, IStream userXml, IStream returnXml)
            => this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratDetailPripadu, xmlTam, userXml, returnXml);

        [ComVisible(true)]
        public int VratDetailPripaduStr(string xmlTam, string userXml, out string returnXml)
            => this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratDetailPripadu, xmlTam, userXml, out returnXml);

        /// <summary>
        /// Managed-only overload, kept hidden from COM. It hands a CancellationTokenSource to
        /// CallFunction together with the same function ID as the COM-visible VratDetailPripaduStr.
        /// </summary>
        [ComVisible(false)]
        public int VratDetailPripaduStr(string xmlTam, string userXml, out string returnXml, CancellationTokenSource token)
            => this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratDetailPripadu, xmlTam, userXml, out returnXml, token);


        [ComVisible(true)]
        public int VratPodaniDleIcpeXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPodaniDleIcpe, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VratPodaniDleIcpeStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPodaniDleIcpe, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int VratPodaniPripaduXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPodaniPripadu, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VratPodaniPripaduStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPodaniPripadu, xmlTam, userXml, out returnXml);
        }
        /// <summary>
        /// This overload has no ComVisible attribute of its own, so the class-level
        /// ComVisible(false) applies to it. Like the overload for VratDetailPripaduStr above, it
        /// hands the CancellationTokenSource on to CallFunction.
        /// </summary>
        public int VratPodaniPripaduStr(string xmlTam, string userXml, out string returnXml, CancellationTokenSource token) => this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPodaniPripadu, xmlTam, userXml, out returnXml, token);

        [ComVisible(true)]
        public int VratPodaniDleRcXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPodaniDleRc, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VratPodaniDleRcStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratPodaniDleRc, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int VratDetailPodaniXml(IStream xmlTam, IStream userXml, IStream returnXml)
             => this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratDetailPodani, xmlTam, userXml, returnXml);


        [ComVisible(true)]
        public int VratDetailPodaniStr(string xmlTam, string userXml, out string returnXml)
             => this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratDetailPodani, xmlTam, userXml, out returnXml);

        /// <summary>
        /// Managed overload of VratDetailPodaniStr that hands a CancellationTokenSource on to
        /// CallFunction. Like the other token overloads, it is not exposed to COM.
        /// </summary>
        [ComVisible(false)]
        public int VratDetailPodaniStr(string xmlTam, string userXml, out string returnXml, CancellationTokenSource token)
             => this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratDetailPodani, xmlTam, userXml, out returnXml, token);




        /// <summary>
        /// Unlike the other Xml forwards, this method picks its backend at run time. If IsBis is
        /// false, it calls this.csszCaller. Otherwise it uses a new BISNotifikace for each call and
        /// turns exceptions into int codes, so the COM caller sees a code instead of an exception.
        /// </summary>
        [ComVisible(true)]
        public int VratNotifikaceXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            int rc;
            // userXml is passed by ref, so IsBis may replace the stream it refers to. Both
            // branches then use whatever userXml holds after the call. The check sits outside the
            // try block, so an exception thrown by IsBis is not converted to a code.
            if (!starter.VALVIVEX.IsBis(ref userXml)) {
                rc = csszCaller.CallFunction(CsszFunctionID.IkreDpnVratNotifikace, xmlTam, userXml, returnXml);
            } else {
                try {
                    var notif = new BISNotifikace();
                    // NactiNoveNotifikace gets the same three streams as the CsszCaller path
                    // would. Its int result becomes the method result.
                    rc = notif.NactiNoveNotifikace(xmlTam, userXml, returnXml);
                } catch (ExternalException) { rc = 10300;
                } catch (CsszException ex) {
                    // A CsszException already carries its own code, so that code is returned as it
                    // is.
                    rc = ex.ErrorCode;
                } catch (Exception ex) {
                    // Any other exception is mapped to the same 10300 code as ExternalException.
                    rc = 10300;
                    // Unlike the ExternalException clause, this case is also passed to
                    // CsszException.FailException with the message and a stack trace that includes
                    // file information. The method still returns rc afterwards instead of
                    // rethrowing.
                    CsszException.FailException(ex, rc, ex.Message, new StackTrace(true));
                }
            }
            return rc;
        }

        /// <summary>
        /// The Str form has no IsBis branch and always goes to this.csszCaller, so for a BIS user
        /// it can behave differently from VratNotifikaceXml.
        /// </summary>
        [ComVisible(true)]
        public int VratNotifikaceStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratNotifikace, xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// Same routing and exception mapping as VratNotifikaceXml, but the BIS branch calls
        /// SavePotvrdNotifikace with the three streams.
        /// </summary>
        [ComVisible(true)]
        public int PotvrdNotifikaceXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            int rc;
            // As in VratNotifikaceXml, userXml may be swapped by IsBis before either branch reads
            // it.
            if (!starter.VALVIVEX.IsBis(ref userXml)) {
                rc = csszCaller.CallFunction(CsszFunctionID.IkreDpnPotvrdNotifikace, xmlTam, userXml, returnXml);
            } else {
                try {
                    var notif = new BISNotifikace();
                    rc = notif.SavePotvrdNotifikace(xmlTam, userXml, returnXml);
                } catch (ExternalException) { rc = 10300;
                } catch (CsszException ex) {
                    // The CsszException's own ErrorCode becomes the result.
                    rc = ex.ErrorCode;
                } catch (Exception ex) {
                    // Unexpected exceptions get the same 10300 code as ExternalException.
                    rc = 10300;
                    // The failure is reported through FailException with the exception, code,
                    // message and a stack trace, and the method then returns normally with rc.
                    CsszException.FailException(ex, rc, ex.Message, new StackTrace(true));
                }
            }
            return rc;
        }

        /// <summary>
        /// The Str form always forwards to this.csszCaller. It skips the IsBis check that the Xml
        /// form makes.
        /// </summary>
        [ComVisible(true)]
        public int PotvrdNotifikaceStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnPotvrdNotifikace, xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// The Icpe operations (create, read, invalidate) are plain Xml/Str forwards to
        /// this.csszCaller with one function ID each.
        /// </summary>
        [ComVisible(true)]
        public int VytvorIcpeXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVytvorIcpe, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VytvorIcpeStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVytvorIcpe, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int VratIcpeXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratIcpe, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VratIcpeStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratIcpe, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int ZneplatniIcpeXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnZneplatniIcpe, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int ZneplatniIcpeStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnZneplatniIcpe, xmlTam, userXml, out returnXml);
        }

        /// <summary>
        /// The test-service pair forwards IkreDpnTestService the same way. Its return code is
        /// passed back unchanged.
        /// </summary>
        [ComVisible(true)]
        public int TestServiceXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnTestService, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int TestServiceStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnTestService, xmlTam, userXml, out returnXml);
        }


        /// <summary>
        /// The last pairs query unfinished DPN cases by decision number or by Rc, again as straight
        /// forwards to this.csszCaller.
        /// </summary>
        [ComVisible(true)]
        public int VratNeukonceneDpnDleCislaRozhodnutiXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratNeukonceneDpnDleCislaRozhodnuti, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VratNeukonceneDpnDleCislaRozhodnutiStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratNeukonceneDpnDleCislaRozhodnuti, xmlTam, userXml, out returnXml);
        }

        [ComVisible(true)]
        public int VratNeukonceneDpnDleRcXml(IStream xmlTam, IStream userXml, IStream returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratNeukonceneDpnDleRc, xmlTam, userXml, returnXml);
        }

        [ComVisible(true)]
        public int VratNeukonceneDpnDleRcStr(string xmlTam, string userXml, out string returnXml) {
            return this.csszCaller.CallFunction(CsszFunctionID.IkreDpnVratNeukonceneDpnDleRc, xmlTam, userXml, out returnXml);
        }
    }
}
