/*
 * Exchanges notification records between callers and a WsServices backend. The stream-based
 * methods read a request whose PozadavekData/Icpe gives the identifier passed to the backend
 * calls. They then either mark the listed NotifikaceId values with state "A" or fetch state "N"
 * records, and SestavXmlProAis wraps the reply in a Result envelope that is written to the output
 * stream. Export collects "E" and "A" ids and moves each "A" to "E", Import stores base64-encoded
 * notifications after stripping their icpe element, and Confirm sets the listed ids to "P". Each
 * backend-calling method opens and disposes its own WsServices instance, and the class keeps no
 * state between calls.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace valvivex.eNeschopenka {
    [ComVisible(false)]
    public class BISNotifikace : IDisposable {
        /// <summary>
        /// Construction succeeds only when BISHelper.TestMode returns true for this instance;
        /// otherwise an ExternalException is thrown and no object is produced.
        /// </summary>
        public BISNotifikace() {
            if(!BISHelper.TestMode(this)) {
                throw new ExternalException();
            }
        }

        public void Dispose() {
        }

        /// <summary>
        /// Returns 0 on success and reports every failure as an exception. A backend rejection does
        /// not count as a failure: it is reported inside the XML written to returnXml, with status
        /// CHYBA.
        /// </summary>
        public Int32 SavePotvrdNotifikace(IStream xmlTam, IStream xmlUser, IStream returnXml) {
            if(xmlTam == null) {
                throw new CsszException(10015, $"Argument '{nameof(SavePotvrdNotifikace)}.{nameof(xmlTam)}' is required.");
            }

            if(xmlUser == null) {
                throw new CsszException(new System.ArgumentNullException($"{nameof(SavePotvrdNotifikace)}.{nameof(xmlUser)}", new System.Exception($"Parametr '{nameof(SavePotvrdNotifikace)}.{nameof(xmlUser)}' je povinný.")), CsszErrors.AppErrorArgumentIsNull);
            }

            if(returnXml == null) {
                throw new CsszException(new System.ArgumentNullException($"{nameof(SavePotvrdNotifikace)}.{nameof(returnXml)}", new System.Exception($"Parametr '{nameof(SavePotvrdNotifikace)}.{nameof(returnXml)}' je povinný.")), CsszErrors.AppErrorArgumentIsNull);
            }

            String xmlUserStr = StreamConventor.ToStr(xmlUser);
            String xmlTamStr = StreamConventor.ToStr(xmlTam);

            // Stays true unless the backend rejects an id; it drives every OK/CHYBA choice in the
            // reply.
            Boolean isSuccesSaveVALVIVEXServer = true;

            XmlDocument xmlDocument = new XmlDocument();
            String icpe;
            try {
                xmlDocument.LoadXml(xmlTamStr);
                // The path is relative to the document, so the root element must be PozadavekData;
                // a missing Icpe node and empty text both count as missing.
                icpe = xmlDocument.SelectSingleNode("PozadavekData/Icpe")?.InnerText;

                if(String.IsNullOrEmpty(icpe)) {
                    throw new CsszException(CsszErrors.AppErrorMissingIcpe, $"({nameof(SavePotvrdNotifikace)}) Nepodařilo se načíst Ičpe.");
                }
            } catch(Exception exc) {
                throw new CsszException(exc, CsszErrors.AppErrorXmlReader, $"({nameof(SavePotvrdNotifikace)}) Nepodařilo se načíst {nameof(xmlTam)}. [" + exc.Message + "]");
            }

            try {
                using(var wsServices = new WsServices()) {
                    // Each NotifikaceId child of the root is sent with state "A", and the first
                    // rejection stops the loop. Example: for ids 7, 8 and 9 with 8 rejected, 7
                    // stays updated, 9 is never sent and the flag ends false.
                    foreach(XmlNode node in xmlDocument.DocumentElement.SelectNodes("NotifikaceId")) {
                        if(!wsServices.UpravNotifikace(node.InnerText, icpe, "xml", "A")) {
                            isSuccesSaveVALVIVEXServer = false;
                            break;
                        }
                    }
                }

                StreamConventor.ToIStream(SavePotvrdNotifikaceOdpoved(xmlUserStr, xmlTamStr, isSuccesSaveVALVIVEXServer), returnXml);
            } catch(ExternalException) {
                throw;
            } catch(Exception exc) {
                throw new CsszException(exc, CsszErrors.VALVIVEXCommunicationFailed, "Nepodařilo se uložit notifikace na VALVIVEX Server");
            }

            return 0;
        }

        public Int32 NactiNoveNotifikace(IStream xmlTam, IStream xmlUser, IStream returnXml) {
            // Builds the IkreDpnVratNotifikace reply skeleton: a header with the current UTC time
            // and fresh GUIDs for the request, response and record number, OK statuses, and an
            // OdpovedData holding only the record count. The caller appends the notifications
            // afterwards.
            XDocument CreateXml(Int32 pocetZaznamu) {
                XDocument xDoc = new XDocument();
                try {
                    xDoc.Add(new XElement("IkreDpnVratNotifikaceOdpoved",
                                  new XElement("OdpovedHlavicka",
                                      new XElement("KodSluzby", "IkreDpnVratNotifikace"),
                                      new XElement("OdpovedInfo",
                                          new XElement("Cas", DateTime.Now.ToUniversalTime()),
                                          new XElement("Status",
                                              new XElement("VysledekKod", "OK")),
                                          new XElement("PozadavekId", Guid.NewGuid()),
                                          new XElement("OdpovedId", Guid.NewGuid())
                                      ),
                                      new XElement("JednotneEvidencniCislo", Guid.NewGuid())
                                  ),
                                  new XElement("AplikacniStatus",
                                      new XElement("VysledekKod", "OK")
                                  ),
                                  new XElement("OdpovedData",
                                      new XElement("CelkovyPocetZaznamu", pocetZaznamu.ToString()))
                                              ));
                } catch(Exception exc) {
                    throw new CsszException(exc, CsszErrors.AppErrorBuildXmlResponse, "Nepodařilo se sestavit Xml služby IkreDpnVratNotifikaceOdpoved [" + exc.Message + "].");
                }
                return xDoc;
            }
            if(xmlTam == null) {
                throw new CsszException(10015, $"Argument ''{nameof(NactiNoveNotifikace)}.{nameof(xmlTam)}' is requeired.");
            }

            if(xmlUser == null) {
                throw new CsszException(10015, $"Argument '{nameof(NactiNoveNotifikace)}.{nameof(xmlUser)}' is requeired.");
            }

            if(returnXml == null) {
                throw new CsszException(10015, $"Argument '{nameof(NactiNoveNotifikace)}.{nameof(returnXml)}' is requeired.");
            }
            string stremXmlTam = StreamConventor.ToStr(xmlTam);
            string stremXmlUser = StreamConventor.ToStr(xmlUser);

            string icpe = string.Empty;
            // XmlNotifikace throws on malformed text instead of returning null, so a parse error
            // leaves this method as an XmlException rather than a CsszException.
            XmlDocument xdNoficikace = XmlNotifikace(stremXmlTam);
            if(xdNoficikace != null) {
                icpe = xdNoficikace.SelectSingleNode("PozadavekData/Icpe")?.InnerText;
                if(string.IsNullOrEmpty(icpe)) {
                    throw new CsszException(CsszErrors.AppErrorMissingIcpe, $"{nameof(NactiNoveNotifikace)}. Nelze načíst použité Ičpe.");
                }
            } else {
                throw new CsszException(CsszErrors.AppErrorMissingIcpe, $"{nameof(NactiNoveNotifikace)}. Nelze načíst použité Ičpe.");
            }

            XElement noveNotifkace = null;
            using(var wsServices = new WsServices()) {
                // State "N" with an empty id requests the new notifications for this Icpe. The
                // result is read as a JSON token whose "notifikace" array holds objects with an
                // "xml" string.
                var value = wsServices.DejNotifikace("", icpe, "N");

                try {
                    if(value != null && value.SelectToken("notifikace") != null) {
                        // OdpovedData stays attached to its generated document, which is why its
                        // Parent can later serve as the whole reply. Example: a two-item array
                        // writes CelkovyPocetZaznamu 2 and then appends both notification roots
                        // after it.
                        noveNotifkace = CreateXml(value.SelectToken("notifikace").Count()).Root.Element("OdpovedData");
                        foreach(var item in value.SelectToken("notifikace")) {
                            XmlDocument xml = new XmlDocument();
                            // Each "xml" string is parsed before being turned into an XElement, so
                            // one malformed entry throws and ends the whole call.
                            xml.LoadXml(item.SelectToken("xml").ToString());
                            var xn = xml.DocumentElement;
                            noveNotifkace.Add(XElement.Parse(xn.OuterXml));
                        }
                    }
                } finally {
                    value = null;
                }
            }
            // A null response or a missing "notifikace" token leaves this null and raises
            // AppErrorResponseIsEmpty; an empty array still produces a reply with a count of 0.
            if(noveNotifkace != null) {
                // The envelope is always marked successful here, and its SOAPAction becomes
                // IkreDpnVratNotifikace, read from the body's KodSluzby.
                StreamConventor.ToIStream(SestavXmlProAis(stremXmlUser, stremXmlTam, true, noveNotifkace.Parent), returnXml);
            } else {
                throw new CsszException(CsszErrors.AppErrorResponseIsEmpty, $"{nameof(NactiNoveNotifikace)}. Odpověď pro klienta je prázdná.");
            }

            return 0;
        }

        /// <summary>
        /// Lists the ids in state "E" first and those in state "A" after them, moving each "A" id
        /// to "E" on the backend as it is listed. Example: one "E" id and two "A" ids give three
        /// NotifikaceId elements and two updates. With no ids at all the method returns an empty
        /// string.
        /// </summary>
        public String ExportPotvzenychNotifikace(String icpe) {
            if(string.IsNullOrEmpty(icpe)) {
                throw new CsszException(10015, $"Argument 'ExportPotvrzenychNotifikace.{nameof(icpe)}' is requeired.");
            }

            XDocument doc = new XDocument(new XElement("PozadavekData",
                new XElement("Icpe", icpe)));

            Int32 countXml = 0;
            using(var wsServices = new WsServices()) {
                var value = doc.Root;
                try {
                    var oknotifikace = wsServices.DejNotifikace("", icpe, "E");
                    if(oknotifikace != null && oknotifikace.SelectToken("notifikace") != null) {
                        foreach(var item in oknotifikace.SelectToken("notifikace")) {
                            value.Add(new XElement("NotifikaceId", (item["notifikaceid"])?.ToString()));
                            ++countXml;
                        }
                    }
                    var novenotifikace = wsServices.DejNotifikace("", icpe, "A");
                    if(novenotifikace != null && novenotifikace.SelectToken("notifikace") != null) {
                        foreach(var item in novenotifikace.SelectToken("notifikace")) {
                            value.Add(new XElement("NotifikaceId", ((item["notifikaceid"]))?.ToString()));
                            wsServices.UpravNotifikace(((item["notifikaceid"]))?.ToString(), icpe, "", "E");
                            ++countXml;
                        }
                    }

                } catch(CsszException) {
                    // CsszException passes through as it is; any other exception is wrapped with
                    // the Unknown code.
                    throw;
                } catch(Exception exc) {
                    throw new CsszException(exc, CsszErrors.Unknown);
                }
            }

            // The Replace strips only an XML declaration written exactly in this form, which
            // leaves the bare PozadavekData markup.
            return countXml > 0 ?
                XmlTool.ToXmlDocument(doc, true).OuterXml.ToString().Replace(@"<?xml version=""1.0"" encoding=""UTF-8""?>", "") :
                "";
        }

        /// <summary>
        /// Returns true only when every notification in both lists was stored. A rejection clears
        /// the matching flag and the loop carries on, while any exception stops the run and
        /// propagates once the service has been disposed.
        /// </summary>
        public Boolean Import(Json json) {
            if(json == null) {
                throw new CsszException(10015, $"Argument '{nameof(Import)}.{nameof(json)}' is requeired.");
            }

            bool bk = true;
            bool bkNP = true;
            string notifikaceid, icpe, xmlNotifikaces;
            var wss = new WsServices();
            try {
                foreach(var notifikace in json.SelectToken("NoveNotifikace")) {
                    // Each entry is a base64 string holding one notification XML whose root is
                    // Notifikace; the id is read before Icpe rewrites the text.
                    xmlNotifikaces = Base64.Decode(notifikace.ToString());
                    notifikaceid = XmlNotifikace(xmlNotifikaces).SelectSingleNode("Notifikace/NotifikaceId").InnerText;
                    // Icpe returns the value of the root's icpe child and, through ref, replaces
                    // the text with the same XML minus that element, so the stored XML no longer
                    // contains it.
                    icpe = Icpe(ref xmlNotifikaces);
                    wss.DejNotifikace(notifikaceid, icpe, "");
                    if(!wss.ZalozNotifikaci(notifikaceid, icpe, xmlNotifikaces)) {
                        bk = false;
                    }
                }
                foreach(var notifikace in json.SelectToken("NoveNotifikaceNp")) {
                    xmlNotifikaces = Base64.Decode(notifikace.ToString());
                    // Handled the same way as the first list, except that these roots are
                    // NotifikaceNp and a rejection clears bkNP instead.
                    notifikaceid = XmlNotifikace(xmlNotifikaces).SelectSingleNode("NotifikaceNp/NotifikaceId").InnerText;
                    icpe = Icpe(ref xmlNotifikaces);
                    wss.DejNotifikace(notifikaceid, icpe, "");
                    if(!wss.ZalozNotifikaci(notifikaceid, icpe, xmlNotifikaces)) {
                        bkNP = false;
                    }
                }
            } finally {
                wss?.Dispose();
            }
            return (bk && bkNP);
        }

        /// <summary>
        /// Returns true when the PotvrzeneNotifikace token is absent or decodes to empty text.
        /// Otherwise each listed id is set to state "P", and any rejection makes the result false
        /// without stopping the remaining ids.
        /// </summary>
        public Boolean Confirm(Json json) {
            if(json == null) {
                throw new CsszException(10015, $"Argument '{nameof(Confirm)}.{nameof(json)}' is requeired.");
            }

            Boolean result = true;

            if(json.SelectToken("PotvrzeneNotifikace") != null) {
                var wss = new WsServices();
                try {
                    string xmlConfirm = Base64.Decode(json.SelectToken("PotvrzeneNotifikace").ToString());

                    if(!string.IsNullOrEmpty(xmlConfirm)) {
                        XmlDocument xDoc = new XmlDocument();
                        xDoc.LoadXml(xmlConfirm);

                        // Icpe is null when the node is missing, and it is passed to the backend
                        // as it is.
                        string icpe = xDoc.SelectSingleNode("PozadavekData/Icpe")?.InnerText;
                        var xmlNodeList = xDoc.SelectNodes("PozadavekData/NotifikaceId");

                        if(xmlNodeList != null) {
                            foreach(XmlNode node in xmlNodeList) {
                                if(!wss.UpravNotifikace(node.InnerText, icpe, "", "P")) {
                                    result = false;
                                }
                            }
                        }
                    }
                } finally {
                    wss?.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the IkreDpnPotvrdNotifikace reply. Cas uses local time, unlike the UTC time in
        /// NactiNoveNotifikace. On failure both status codes become CHYBA; on success the
        /// ChybaSubKod entry is null, which LINQ to XML ignores, so no element is written.
        /// </summary>
        private String SavePotvrdNotifikaceOdpoved(String xmlUser, String xmlTam, Boolean isSuccesSaveVALVIVEXServer) {
            return SestavXmlProAis(xmlUser, xmlTam, isSuccesSaveVALVIVEXServer,
            new XElement("IkreDpnPotvrdNotifikaceOdpoved",
            new XElement("OdpovedHlavicka",
            new XElement("KodSluzby", "IkreDpnPotvrdNotifikace"),
            new XElement("OdpovedInfo",
            new XElement("Cas", System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff")),
            new XElement("Status",
            new XElement("VysledekKod", isSuccesSaveVALVIVEXServer ? "OK" : "CHYBA"),
            !isSuccesSaveVALVIVEXServer ? new XElement("ChybaSubKod", "Potvrzení notifikací se nepodařilo uložit na VALVIVEX Server.") : null
            )
            )
            ),
            new XElement("AplikacniStatus",
            new XElement("VysledekKod", isSuccesSaveVALVIVEXServer ? "OK" : "CHYBA")
            )
            ));
        }

        /// <summary>
        /// Wraps a reply body in the Result envelope: fixed zero protocol and offline flags, CSSZ
        /// status blocks that mirror the success flag, the user and request strings as escaped text
        /// under Input, and the body itself under Output/RawData. SOAPAction comes from the body's
        /// OdpovedHlavicka/KodSluzby and is empty when that element is absent.
        /// </summary>
        private String SestavXmlProAis(String xmlUser, String xmlTam, Boolean isSuccesSaveVALVIVEXServer, XElement body) {
            XDocument xDocumentRequest = new XDocument();
            try {
                xDocumentRequest.Add(new XElement("Result",
                             new XElement("VALVIVEX",
                                 new XElement("IdProtokolu", "0"),
                                     new XElement("OfflineMod", "0")
                                     ),
                             new XElement("CSSZ",
                                 new XElement("HttpStatusCode", "Success"),
                                             new XElement("Result",
                                    new XElement("Status", isSuccesSaveVALVIVEXServer ? "OK" : "CHYBA"),
                                    !isSuccesSaveVALVIVEXServer ? new XElement("SubKod", "Potvrzení notifikací se nepodařilo uložit na VALVIVEX Server.") : null
                                 ),
                                 new XElement("AplikacniStatus",
                                     new XElement("Status", isSuccesSaveVALVIVEXServer ? "OK" : "CHYBA"),
                                     !isSuccesSaveVALVIVEXServer ? new XElement("SubKod", "Potvrzení notifikací se nepodařilo uložit na VALVIVEX Server.") : null,
                                     !isSuccesSaveVALVIVEXServer ? new XElement("POPIS", "Potvrzení notifikací se nepodařilo uložit na VALVIVEX Server.") : null
                                 )
                             ),
                             new XElement("Input",
                                 new XElement("SoapHeader",
                                     new XElement("SOAPAction", (String)body.Element("OdpovedHlavicka")?.Element("KodSluzby"))),
                                 new XElement("Body-raw", xmlUser),
                                 new XElement("CsszMessageFactory", xmlTam)
                             ),
                             new XElement("Output",
                                        new XAttribute("ContentType", "text/xml;charset=utf-8"),
                                        new XElement("RawData", body))));
            } catch(Exception exc) {
                throw new CsszException(exc, CsszErrors.AppErrorXmlBuilder);
            }

            return XmlTool.ToXmlDocument(xDocumentRequest, true).OuterXml.ToString();
        }

        /// <summary>
        /// LoadXml throws on malformed input, so this method never returns null.
        /// </summary>
        private XmlDocument XmlNotifikace(String notifikace) {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(notifikace);
            return doc;
        }

        /// <summary>
        /// Returns the text of the root's lowercase icpe child, or "" when it is absent. On success
        /// it also overwrites xmlNotifikace with the XML after XmlTool.RemoveElement at /root/icpe.
        /// Any failure, including a parse error, becomes AppErrorXmlReader.
        /// </summary>
        private String Icpe(ref String xmlNotifikace) {
            String ret = "";
            try {
                var doc = XmlNotifikace(xmlNotifikace);
                if(doc.DocumentElement.SelectSingleNode("icpe") != null) {
                    ret = doc.DocumentElement.SelectSingleNode("icpe").InnerText;
                }
                doc = XmlTool.RemoveElement(doc, "/" + doc.DocumentElement.Name + "/icpe");
                xmlNotifikace = doc.OuterXml.ToString();
            } catch(Exception exc) {
                throw new CsszException(exc, CsszErrors.AppErrorXmlReader);
            }
            return ret;
        }
    }
}
