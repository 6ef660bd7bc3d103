/*
 * Runs one complete CSSZ call. It looks up the consumer for the function, builds the user and
 * posts the prepared message through CsszSender. It then parses the answer into an epnResult and
 * updates the protocol entry created by CsszMessageFactory. A State value is advanced before each
 * step so that an unexpected exception can be reported as a GeneralFailure naming the step that
 * failed. When the token is cancelled, a CsszException becomes a CsszOfflineModeWriter result;
 * otherwise it reaches the caller.
 */
using valvivex.eNeschopenka.dto;
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Services;
using valvivex.eNeschopenka.Services.CsszServiceClients;
using valvivex.eNeschopenka.UI.Forms;
using valvivex.eNeschopenka.xmlSender;
using System;
using System.Net;
using System.Threading;
using System.Xml;

namespace valvivex.eNeschopenka
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class CsszTrans
    {
        public static IResult CsszTransCall(CancellationToken token, ParamsWriter input, out epnResult csszResult, out CsszException exception)
        {
            exception = null;
            var t = Logger.MethodAndTrace();
            IResult httpResult = null;

            // Updated before each step; its value at the time of an exception goes into
            // GeneralFailure.
            State state = State.Init;
            csszResult = new epnResult();
            XmlDocument csszResultResponseReadXmlDocument = null;
            try
            {
                #region AllocationService

                state = State.AllocationService;
                var communicator = Services.SoapServiceClients.ConsumerManager.AllocationSoap(input.functionId, false);
                // An unknown function id has no consumer. The CsszException thrown here goes to
                // the catch below and is rethrown unless the token is cancelled.
                if (communicator == null)
                {
                    CsszException ex = new CsszException(11002, $"Neočekávaný identifikátor funkce '{input.functionId}'.");
                    logger.Logger.Exception(ex);
                    throw ex;
                }
                #endregion

                #region ParsingUserXml
                state = State.ParsingUserXml;
                var user = new User(input.UserXml, communicator, input.InitializeXml);
                #endregion

                #region CreatingCsszMessage
                // Clearing the flag keeps a cancel from an earlier call from suppressing error
                // 10320 below.
                state = State.CreatingCsszMessage;
                // reset user cancel flag
                ComStarter.Core.CsszUserCancel = false;
                #endregion

                state = State.SendingData;
                // exception receives any send error; it may be overwritten below if saving the
                // protocol state fails.
                httpResult = CsszSender.PostData(token, input.messageCustom, user, input, out exception);

                #region ReadResponse
                state = State.ReadResponse;
                // Stays empty unless the response carries RawData; in that case it receives the
                // first child of RawData and is what ZapisOdpoved stores.
                XmlDocument binaryFormatResult = new XmlDocument();
                if (httpResult != null)
                {
                    // The response is turned into XML and parsed back into csszResult, which fills
                    // the CSSZ status fields used below.
                    csszResultResponseReadXmlDocument = CsszToolbox.ResponseToXmlDocument(httpResult, csszResult);
                    csszResult.LoadResult(csszResultResponseReadXmlDocument);

                    var rawData = XmlTool.SelectSingleNode(csszResultResponseReadXmlDocument, "Result/Output/RawData");
                    if (rawData != null)
                    {
                        rawData = rawData.FirstChild;
                        binaryFormatResult.LoadXml(rawData.OuterXml.ToString());
                    }

                    // A cancellation result gets status Cancel and state 100 instead of parsed
                    // values.
                    if (httpResult is CsszOfflineModeWriter)
                    {
                        csszResult.HttpStatusCssz = ResponseStatus.Cancel.ToString();
                        csszResult.HttpStatusCsszState = "100";
                    }

                    #endregion

                    #region ZalozeniProtokolu or Cancel
                    
                    state = State.ZalozeniProtokolu;
                    // idProtokol comes from CsszMessageFactory: -1 means registration failed, 0
                    // leaves no protocol to update, and any other value is an existing protocol.
                    if (input.messageCustom.idProtokol == -1)
                    {
                        Logger.Warning(new LoggerParams("CsszTrans.Protokol", "Podání nebylo založeno do knihy podání. Nedostupný server"));
                        csszResult.IdProtokolu = -1;
                        csszResult.StavProtokolu = "";

                        // With AutoShowExceptions on, a warning box is shown and processing
                        // continues. Otherwise error 12001 is thrown and, unless the token is
                        // cancelled, reaches the caller.
                        if (ComStarter.AutoShowExceptions)
                            InformationMessageBox.Show(null, "Podání nebylo založeno do knihy podání. VALVIVEX Server je nedostupný.", "Varování", 5);
                        else
                            throw new CsszException(12001, "Toto podání nebylo založeno do knihy podání.");
                    }
                    else if (input.messageCustom.idProtokol == 0)
                    {
                        csszResult.IdProtokolu = 0;
                        csszResult.StavProtokolu = "";
                    }
                    else
                    {
                        // The state starts as S, becomes O for application status OK or VAROVANI,
                        // and for CHYBA becomes F with code PREKROCEN_CAS or NENI_K_DISPOZICI and
                        // X with any other code.
                        csszResult.StavProtokolu = "S";
                        csszResult.IdProtokolu = input.messageCustom.idProtokol;
                        if (csszResult.AplikacniStatus == CsszResponseStatus.OK
                            || csszResult.AplikacniStatus == CsszResponseStatus.VAROVANI)
                        {
                            csszResult.StavProtokolu = "O";
                        }


                        #region Aktualizace protokolu

                        state = State.AktualizaceProtokolu;
                        using (WsServices service = new WsServices())
                        {
                            if (csszResult.AplikacniStatus == CsszResponseStatus.CHYBA)
                            {
                                csszResult.StavProtokolu = "F";
                                if (csszResult.VysledekKod != "PREKROCEN_CAS" && csszResult.VysledekKod != "NENI_K_DISPOZICI")
                                {
                                    csszResult.StavProtokolu = "X";
                                }
                            }
                            // An S state is not written; only the other states go to the server.
                            if (csszResult.StavProtokolu != "S")
                            {
                                service.ZapisOdpoved(ComStarter.Core.GetUrl(), input.messageCustom.idProtokol, csszResult, binaryFormatResult, csszResult.StavProtokolu);

                                // If saving fails, the state falls back to S and error 10320 is
                                // reported unless the user cancelled.
                                if (service.StatusCode != System.Net.HttpStatusCode.OK)
                                {
                                    csszResult.StavProtokolu = "S";
                                    if (!ComStarter.Core.CsszUserCancel)
                                    { exception = new CsszException(10320, "Nový stav protokolu se nepodařilo uložit."); }
                                }
                            }
                        }
                        #endregion
                    }

                    #endregion

                    // Only logging happens here; the result is returned unchanged.
                    if (!httpResult.IsSuccessful && httpResult.NeedFillFailMessage)
                    {
                        state = State.AnalyzeFailer;
                        Logger.Warning(new LoggerParams("CsszTrans", "Něco nedopadlo dobře..."),
                                                 new LoggerParams("IsSuccessful", httpResult.IsSuccessful.ToString()),
                                                 new LoggerParams("NeedFillFailMessage", httpResult.NeedFillFailMessage.ToString()));
                    }
                }




                Logger.ResultAndTrace(t);
                return httpResult;
            }
            catch (CsszException)
            {
                // A cancelled token turns any CsszException into an offline-mode result instead of
                // rethrowing it.
                if (token.IsCancellationRequested)
                {
                    Logger.ResultAndTrace(t);
                    return new CsszOfflineModeWriter(input);
                }
                throw;
            }
            catch (Exception e)
            {
                // With the token not cancelled, the result is a GeneralFailure built from the step
                // reached and the exception.
                httpResult = token.Canceled(()=> new CsszOfflineModeWriter(input))
                                  .Otherwise(()=>new GeneralFailure(state, input, e));

                Logger.ResultAndTrace(t);
                return httpResult;
            }
        }
    }
}
