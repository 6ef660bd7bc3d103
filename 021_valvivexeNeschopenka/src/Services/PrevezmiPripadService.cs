/*
 * Takes over a case in up to three server calls, resuming from the step given in the request's
 * Sekvence element. Step one sends the HOL submission without ZmenaHospitalizace. Step two sends
 * it again without PrevzetiDoPece, but only when a ZmenaHospitalizace exists. Step three asks for
 * the case detail by CisloRozhodnuti and the user's Icpe. Each step overwrites xmlOut with the
 * server reply after setting its IdProtokolu to the step number, so the caller sees the last step
 * reached; PrevezmiVratPripad creates the service, runs Prevezmi and disposes it.
 */
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using System;
using System.Xml;
using System.Xml.Linq;

namespace valvivex.eNeschopenka.Services
{
    class PrevezmiPripadService : IDisposable
    {
        ComStarter starter { get; set; }

        string xmlTam { get; set; }
        string userXml { get; set; }

        public bool IsDisposed { get; private set; } = false;
        /// <summary>
        /// Last server reply or an exception document; read after Prevezmi.
        /// </summary>
        public string xmlOut { get; private set; }

        public PrevezmiPripadService(ComStarter starter, string xmlTam, string userXml)
        {
            this.starter = starter;
            this.xmlTam = xmlTam;
            this.userXml = userXml;
        }

        public void Dispose()
        {
            // Idempotent; it only drops the starter reference.
            if (IsDisposed)
                return;

            IsDisposed = true;
            this.starter = null;
        }

        public int Prevezmi()
        {
            int err = -1;
            xmlOut = "";
            XmlDocument vstupniXml = new XmlDocument();
            epnResult result;
            string v = null;
            try
            {
                vstupniXml.LoadXml(xmlTam);
                var sekvNode = vstupniXml.SelectSingleNode("PozadavekData/Sekvence");
                // A missing or non-numeric Sekvence leaves sekv at 0, so all steps run; e.g.
                // Sekvence 2 skips step one and starts at the ZmenaHospitalizace step.
                Int32.TryParse(sekvNode?.InnerText, out int sekv);
                var verzeZeServeru = new XmlDocument();
                XmlDocument podani = null;
                if (sekv < 2)
                {
                    // Step one: the request minus ZmenaHospitalizace and the Sekvence control
                    // element goes to PripravPodaniHolStr.
                    podani = XmlTool.RemoveElement(vstupniXml, "/PozadavekData/PodaniHol/ZmenaHospitalizace");
                    podani = XmlTool.RemoveElement(podani, "/PozadavekData/Sekvence");
                    err = starter.DPN.PripravPodaniHolStr(podani.OuterXml, userXml, out v);
                    verzeZeServeru.LoadXml(v);
                    // Marks the reply as protocol 1; the reply must contain
                    // Result/VALVIVEX/IdProtokolu, otherwise the null node throws and the catch
                    // below is taken.
                    verzeZeServeru.SelectSingleNode("Result/VALVIVEX/IdProtokolu").InnerText = "1";
                    xmlOut = verzeZeServeru.OuterXml;
                    result = new epnResult(verzeZeServeru);
                    // A non-zero code is returned as is; a zero code with a non-OK status becomes
                    // 500; either way the later steps are skipped.
                    if (err != 0 || result.Status != CsszResponseStatus.OK)
                        return err == 0 ? 500 : err;
                }
                if (sekv < 3)
                {
                    // Reloads the original request text before a different element is removed.
                    vstupniXml.LoadXml(xmlTam);
                    var zmenaHosp = vstupniXml.SelectSingleNode("/PozadavekData/PodaniHol/ZmenaHospitalizace");
                    // Without ZmenaHospitalizace this step sends nothing, and err keeps the value
                    // from step one, or -1 if step one was skipped.
                    if (zmenaHosp != null)
                    {
                        podani = XmlTool.RemoveElement(vstupniXml, "/PozadavekData/PodaniHol/PrevzetiDoPece");
                        podani = XmlTool.RemoveElement(podani, "/PozadavekData/Sekvence");
                        err = starter.DPN.PripravPodaniHolStr(podani.OuterXml, userXml, out v);
                        verzeZeServeru.LoadXml(v);
                        verzeZeServeru.SelectSingleNode("Result/VALVIVEX/IdProtokolu").InnerText = "2";
                        xmlOut = verzeZeServeru.OuterXml;
                        result = new epnResult(verzeZeServeru);
                        if (err != 0 || result.Status != CsszResponseStatus.OK)
                            return err == 0 ? 500 : err;
                    }
                }
                // With Sekvence 4 or more no step runs, and -1 is returned with an empty xmlOut.
                if (sekv < 4)
                {
                    var uzivatel = new XmlDocument();
                    uzivatel.LoadXml(userXml);
                    var pozadavekDetail = new XmlDocument();
                    // The detail request takes CisloRozhodnuti from the submission and Icpe from
                    // the user XML; if either node is missing, the catch below is taken.
                    pozadavekDetail.LoadXml(string.Format("<PozadavekData><CisloRozhodnuti>{0}</CisloRozhodnuti><Icpe>{1}</Icpe></PozadavekData>"
                        , vstupniXml.SelectSingleNode("/PozadavekData/PodaniHol/CisloRozhodnuti").InnerText
                        , uzivatel.SelectSingleNode("/Uzivatel/PZS/Icpe").InnerText));
                    // This code is returned without a status check, and the reply becomes xmlOut
                    // marked 3.
                    err = starter.DPN.VratDetailPripaduStr(pozadavekDetail.OuterXml, userXml, out v);
                    verzeZeServeru.LoadXml(v);
                    verzeZeServeru.SelectSingleNode("Result/VALVIVEX/IdProtokolu").InnerText = "3";
                    xmlOut = verzeZeServeru.OuterXml;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including missing nodes or unparsable XML, gives -101 and a Result
                // document holding only the exception message, replacing any earlier reply.
                err = -101; //CsszError.ERR_SERVICE_INTERNAL
                logger.Logger.Exception(ex, false);
                xmlOut = new XDocument(new XElement("Result", new XElement("exception", ex.Message))).ToString(SaveOptions.DisableFormatting);
            }
            return err;
        }

        /// <summary>
        /// Static entry: returnXml is set on both paths, and the using block disposes the service
        /// even when the call throws.
        /// </summary>
        internal static int PrevezmiVratPripad(ComStarter comStarter, string xmlTam, string userXml,
            out string returnXml)
        {
            int err = -1;
            try
            {
                using (var service = new PrevezmiPripadService(comStarter, xmlTam, userXml))
                {
                    err = service.Prevezmi();
                    returnXml = service.xmlOut;
                }
            }
            catch (Exception ex)
            {
                err = -101; //CsszError.ERR_SERVICE_INTERNAL
                logger.Logger.Exception(ex, false);
                returnXml = new XDocument(new XElement("Result", new XElement("exception", ex.Message))).ToString(SaveOptions.DisableFormatting);
            }
            return err;
        }
    }
}
