using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.Tools.Helpers;
using valvivex.eNeschopenka.UI.Tools.Xml;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Xml;
using static valvivex.eNeschopenka.logger.Logger;

namespace valvivex.eNeschopenka
{

    /// <summary>
    /// třída obsluhující volání funcí z modulu <see cref="ComStarter" />.
    /// </summary>
    [ComVisible(false)]
    class CsszCaller : IDisposable
    {
        /// <summary>
        /// If true - calling <see cref="System.IDisposable.Dispose"/> has no result.
        /// </summary>
        public bool Disposing
        {
            get; private set;
        }
        /// <summary>
        /// Instance <see cref="ComStarter"/>, pro kterou byla třída vytvořena.
        /// </summary>
        /// <value>
        /// This value may be null.
        /// </value>
        ComStarter starter
        {
            get; set;
        }
        /// <summary>
        /// Version of the XSD validation.
        /// </summary>
        public string XsdValidationVersion
        {
            get; set;
        } = "1.15.0";
        /// <summary>
        /// Vytvoří instanci třídy.
        /// </summary>
        /// <param name="inner">instance registrované třídy <see cref="ComStarter"/>.</param>
        public CsszCaller(ComStarter inner)
        {
            Logger.Method();
            starter = inner;
        }

        /// <summary>
        /// Uvolní vnitřní objekt <seealso cref="ComStarter"/>
        /// </summary>
        public void Dispose()
        {
            if (Disposing)
                return;
            Disposing = true;
            starter = null;
            Logger.Result();
        }

        /// <summary>
        /// Volá funkci ze služby <see cref="ISoapConsumerContract"/>.
        /// </summary>
        /// <param name="functionId">Zadaná funkce.</param>
        /// <param name="pMessageXml">
        /// XML NOVEEP.
        /// </param>
        /// <param name="pUserXml">
        /// Soubor s přístupovými údaji nebo s daty zaměstnavatele.
        /// </param>
        /// <param name="pReturnXml">Výstupní XML.</param>
        /// <param name="dlgOwner">
        /// Handle vlastníka okna dialogu eNeschopenky.
        /// </param>
        /// <returns>
        /// Návratové kódy:
        /// «  0  »  Proběhlo vše  v  pořádku.
        /// « else » Kód chyby.
        /// </returns>
        public int CallFunction(CsszFunctionID functionId, IStream pMessageXml, IStream pUserXml, IStream pReturnXml, int dlgOwner = 0)
        {
            CancellationTokenSource token = new CancellationTokenSource();
            int result = -1;
            try
            {
                result = CallFunction(functionId, pMessageXml, pUserXml, pReturnXml, token, dlgOwner);
            }
            catch (Exception ex)
            {
                using (var exceptionWriter = new ExceptionWriter(ex))
                {
                    exceptionWriter.ToIStream(pReturnXml);
                    result = exceptionWriter.ErrorCode;
                }
            }
            return result;
        }
        /// <summary>
        /// Volá funkci ze služby <see cref="ISoapConsumerContract"/>.
        /// </summary>
        /// <param name="functionId">
        /// Zadaná funkce.
        /// </param>
        /// <param name="pMessageXml">
        /// XML NOVEEP.
        /// </param>
        /// <param name="pUserXml">
        /// Soubor s přístupovými údaji nebo s daty zaměstnavatele.
        /// </param>
        /// <param name="pReturnXml">Výstupní XML.</param>
        /// <param name="dlgOwner">
        /// Handle vlastníka okna dialogu eNeschopenky.
        /// </param>
        /// <returns>
        /// Návratové kódy:
        /// «  0  »  Proběhlo vše v pořádku.
        /// « else » Kód chyby.
        /// </returns>
        public int CallFunction(CsszFunctionID functionId, string pMessageXml, string pUserXml, out string pReturnXml, int dlgOwner = 0)
        {
            CancellationTokenSource token = new CancellationTokenSource();
            int result = -1;
            try
            {
                result = CallFunction(functionId, pMessageXml, pUserXml, out pReturnXml, token, dlgOwner);
            }
            catch (Exception ex)
            {
                using (var exceptionWriter = new ExceptionWriter(ex))
                {
                    pReturnXml = exceptionWriter.ToXmlAsString();
                    result = exceptionWriter.ErrorCode;
                }
            }
            return result;
        }

        /// <summary>
        /// Volá funkci ze služby <see cref="ISoapConsumerContract"/>.
        /// </summary>
        /// <param name="functionId">Zadaná funkce.</param>
        /// <param name="xmlData">
        /// XML NOVEEP.
        /// </param>
        /// <param name="xmlUser">
        /// <para>Soubor s přístupovými údaji nebo s daty zaměstnavatele.</para>
        /// </param>
        /// <param name="xmlOutput">Výstupní XML.</param>
        /// <param name="token">Token pro ukončení spojení.</param>
        /// <param name="dlgOwner">
        /// Handle vlastníka okna dialogu eNeschopenky.
        /// </param>
        /// <returns>
        /// <para>Návratové kódy:</para>
        /// <para>«  0  »  Proběhlo vše  v  pořádku.</para>
        /// <para>« else » Kód chyby.</para>
        /// </returns>
        internal int CallFunction(CsszFunctionID functionId, IStream xmlData, IStream xmlUser, IStream xmlOutput, CancellationTokenSource token, int dlgOwner = 0)
        {
            int result = 0;
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings()
                {
                    Indent = true,
                    OmitXmlDeclaration = true
                };
                using (MemoryStream memoryStream = new MemoryStream())
                using (XmlWriter writer = XmlWriter.Create(memoryStream, settings))
                using (UserXml userXmlObject = new UserXml(new StreamAdaptor(xmlUser)))
                using (var soapService = ConsumerManager.AllocationSoap(functionId, userXmlObject.SignRequired))
                {
                    result = CallFunctionInternal(soapService, xmlData.ToXml(), userXmlObject, writer, token, dlgOwner);
                    writer.Flush();
                    memoryStream.ToArray().ToIStream(xmlOutput);
                }
                return result;
            }
            catch (CsszException ex)
            {
                return ex.ErrorCode;
            }
            catch (Exception ex) when (ComStarter.Core.AutoShowExceptions)
            {
                Logger.Exception(ex, false);
                using (var exceptionWriter = new ExceptionWriter(ex))
                {
                    exceptionWriter.ToIStream(xmlOutput);
                }
                return 10300;
            }
            catch (Exception ex) when (!ComStarter.Core.AutoShowExceptions)
            {
                Logger.Exception(ex, false);
                throw;
            }
        }
        /// <summary>
        /// Volá funkci ze služby <see cref="ISoapConsumerContract"/>.
        /// </summary>
        /// <param name="functionId">Zadaná funkce.</param>
        /// <param name="xmlData">
        /// XML NOVEEP.
        /// </param>
        /// <param name="xmlUser">
        /// <para>Soubor s přístupovými údaji nebo s daty zaměstnavatele.</para>
        /// </param>
        /// <param name="xmlOutput">Vrácený <see cref="string"/> z volání služby</param>
        /// <param name="token">Token pro ukončení spojení.</param>
        /// <param name="dlgOwner">
        /// Handle vlastníka okna dialogu eNeschopenky.
        /// </param>
        /// <returns>
        /// <para>Návratové kódy:</para>
        /// <para>«  0  »  Proběhlo vše v pořádku.</para>
        /// <para>« else » Kód chyby.</para>
        /// </returns>
        internal int CallFunction(CsszFunctionID functionId, string xmlData, string xmlUser, out string xmlOutput, CancellationTokenSource token, int dlgOwner = 0)
        {
            int result = 0;
            xmlOutput = null;
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings()
                {
                    Indent = true,
                    OmitXmlDeclaration = true
                };
                using (var stringParts = new System.IO.StringWriter())
                using (XmlWriter writer = XmlWriter.Create(stringParts, settings))
                using (UserXml userXmlObject = new UserXml(xmlUser))
                using (var soapService = ConsumerManager.AllocationSoap(functionId, userXmlObject.SignRequired))
                {
                    result = CallFunctionInternal(soapService, xmlData.ToXml(), userXmlObject, writer, token, dlgOwner);
                    writer.Flush();
                    xmlOutput = stringParts.ToString();
                }
                return result;
            }
            catch (CsszException ex)
            {
                return ex.ErrorCode;
            }
            catch (Exception ex) when (ComStarter.Core.AutoShowExceptions)
            {
                Logger.Exception(ex, false);
                using (var exceptionWriter = new ExceptionWriter(ex))
                {
                    xmlOutput = exceptionWriter.ToXmlAsString();
                }
                return 10300;
            }
            catch (Exception ex) when (!ComStarter.Core.AutoShowExceptions)
            {
                Logger.Exception(ex, false);
                throw;
            }
        }

        /// <summary>
        /// Volá funkci ze služby <see cref="ISoapConsumerContract"/>.
        /// </summary>
        /// <returns>0 - Proběhlo vše v pořádku, jinak kód chyby.</returns>
        private int CallFunctionInternal(ISoapConsumerContract consumer, XmlDocument xmlMessage, UserXml userXml, XmlWriter xmlReturn, CancellationTokenSource token, int dlgOwner = 0)
        {
            Logger.MethodAndTrace(ssIntf,
                new LoggerParams("consumer", consumer?.ID.ToString()),
                new LoggerParams("xmlMessage", xmlMessage.OuterXml));
            if (consumer == null)
            {
                var ex = new Exception("Není určen cílový server pro volání webových služeb.", new Exception("Nelze zavolat webové služby ČSSZ, protože není určen cílový server pro volání těchto služeb. (ConsumerContract)"));

                Logger.Exception(ex, false);
                throw ex;
            }
            try
            {
                Logger.Info(ssIntf, new LoggerParams("input.functionId", consumer.ID.ToString()),
                    new LoggerParams("messageXml", xmlMessage.OuterXml));
                IResult result = null;
                CsszTransaction transaction = null;
                ComStarter.Core.BIS = ComStarter.Core.BIS || userXml.ServerID == (int)CsszServerType.OSTRE_ULOZISTE_BIS || userXml.ServerID == (int)CsszServerType.TESTOVACI_ULOZISTE_BIS;

                Logger.Info(ssIntf, new LoggerParams("current.functionId", consumer.ID.ToString()),
                    new LoggerParams("pUserXml", userXml?.XmlUser?.OuterXml));
                using (User userData = new User(userXml, consumer, ComStarter.Core.InitializeXml))
                {
                    transaction = new CsszTransaction();

                    var messageOutput = transaction.PrepareXmlWithSign(userData, consumer, xmlMessage);

                    result = transaction.SendToServer(consumer, messageOutput, userXml, ComStarter.Core, token);

                    if (result != null)
                    {
                        if (transaction.Exception != null)
                            transaction.csszResult.Exception = transaction.Exception;

                        xmlReturn.WriteStartDocument();
                        ((IInterubleResult)result).ToXml("Result", xmlReturn, transaction.csszResult);
                        xmlReturn.WriteEndDocument();
                        xmlReturn.Close();
                    }
                    else
                    {
                        if (transaction.Exception.ErrorCode >= 400 && transaction.Exception.ErrorCode <= 500)
                            throw new CsszException(transaction.Exception.InnerException, CsszErrors.CsszServerError, transaction.Exception.ErrorMessage);
                        else
                            throw new CsszException(500, "Server nevrátil žádnou odpověď, případně odpověď byla nečitelná.");
                    }
                }
                int res = transaction.Exception != null && transaction.Exception.ErrorCode != 500 ? transaction.Exception.ErrorCode : 0;
                Logger.ResultAndTrace(ssIntf, new LoggerParams("result", res.ToString()));
                return res;
            }
            catch (CsszException ex)
            {
                if (ex.ErrorCode == 10011 || ex.ErrorCode == 11003 || ex.ErrorCode == 500)
                {
                    Logger.Exception(ex, false);
                    ex.ToXml(xmlReturn);
                }
                return ex.ErrorCode;
            }
            catch (Exception ex) when (ComStarter.AutoShowExceptions)
            {
                CsszException.FailException(ex, 10300, ex.Message, new StackTrace(), null, null, MethodBase.GetCurrentMethod())
                                .ToXml(xmlReturn);
                return 10300;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
                throw;
            }
        }

        /// <summary>
        /// Volání služby pro validaci dokumentu (NOVEEP).
        /// </summary>
        /// <param name="functionId">ID funkce </param>
        /// <param name="xmlData">NOVEEP</param>
        /// <param name="xmlUser">Uživatelský XML NOVEEP</param>
        /// <param name="xmlOutput">Výstupní XML</param>
        internal void ValidujDataProOdeslani(CsszFunctionID functionId, IStream xmlData, IStream xmlUser, IStream xmlOutput)
        {
            try
            {
                using (var readStreamResult = new MemoryStream())
                {
                    var writeStreamResult = XmlWriter.Create(readStreamResult);
                    ValidujDataProOdeslaniInternal(functionId, xmlData.ToXml(), xmlUser.ToXml(), writeStreamResult);
                    writeStreamResult.Flush();
                    readStreamResult.ToArray().ToIStream(xmlOutput);
                }
            }
            catch (Exception ex)
            {
                using (var errorStream = new MemoryStream())
                using (var errorWriter = XmlWriter.Create(errorStream))
                {
                    CsszException.FailException(ex, 13012, ex.Message, new StackTrace(true), null, null, null)
                                    .ToXml(errorWriter);
                    errorWriter.Flush();
                    errorStream.ToArray().ToIStream(xmlOutput);
                }
            }
        }
        /// <summary>
        /// Volání služby pro validaci dokumentu (NOVEEP).
        /// </summary>
        /// <param name="functionId">ID funkce </param>
        /// <param name="xmlData">NOVEEP</param>
        /// <param name="xmlUser">Uživatelský XML NOVEEP</param>
        /// <param name="xmlOutput">Výstupní XML</param>
        internal void ValidujDataProOdeslani(CsszFunctionID functionId, string xmlData, string xmlUser, out string xmlOutput)
        {
            using (var stringParts = new System.IO.StringWriter())
            using (var writeStreamResult = XmlWriter.Create(stringParts))
            {
                ValidujDataProOdeslaniInternal(functionId, xmlData.ToXml(), xmlUser.ToXml(), writeStreamResult);
                writeStreamResult.Flush();
                xmlOutput = stringParts.ToString();
            }
        }

        /// <summary>
        /// Volání služby pro validaci dokumentu (NOVEEP).
        /// </summary>
        /// <param name="functionId">ID funkce</param>
        /// <param name="xmlData">NOVEEP</param>
        /// <param name="xmlUser">Uživatelský XML NOVEEP</param>
        /// <param name="xmlReturn">Výstupní XML</param>
        /// <returns>Počet chyb validace, případně -1.</returns>
        int ValidujDataProOdeslaniInternal(CsszFunctionID functionId, XmlDocument xmlData, XmlDocument xmlUser, XmlWriter xmlReturn)
        {
            Logger.MethodAndTrace(
                new LoggerParams("CsszFunctionID", functionId.ToString()));
            int result = -1;
            try
            {
                if (xmlData != null)
                {
                    Logger.Params(new LoggerParams("xmlMessage", xmlData.OuterXml));

                    using (var userXmlObject = new UserXml(xmlUser))
                    {
                        Logger.Params(new LoggerParams("xmlUser", userXmlObject.XmlUser.OuterXml));
                        var consumerFaktory = new ConsumerFaktory(functionId);
                        using (User userData = new User(userXmlObject, consumerFaktory.Contract, ComStarter.Core.InitializeXml))
                        using (var xmlBuilder = new CsszXmlBuilder())
                        {
                            var buildxml = xmlBuilder.BuildXml(userData, consumerFaktory, xmlData);
                            Logger.Info("Validator", new LoggerParams("xml", buildxml.Root));
                            using (MemoryStream msCommon = new MemoryStream())
                            {
                                buildxml.Save(msCommon);
                                msCommon.Seek(0, System.IO.SeekOrigin.Begin);
                                IValidationItem[] validationResults = Validator.ValidateFormNative(msCommon).ToArray();
                                result = Valres2istream(xmlReturn, validationResults);
                            }
                        }
                    }
                }
            }
            catch(Exception ex) when (ComStarter.AutoShowExceptions)
            {
                Logger.Exception(ex, false);
                CsszException.FailException(ex, 13012, ex.Message, new StackTrace(true), null, null, null)
                                .ToXml(xmlReturn);
            }
            catch(Exception ex)
            {
                Logger.Exception(ex, false);
                throw;
            }
            Logger.ResultAndTrace();
            return result;
        }

        /// <summary>
        /// Zapisuje výsledek validace do daného streamu.
        /// </summary>
        /// <param name="wOutput">stream</param>
        /// <param name="validationResults">výsledek validace</param>
        /// <returns>Počet chyb validace.</returns>
        internal static int Valres2istream(XmlWriter wOutput, System.Collections.Generic.IEnumerable<IValidationItem> validationResults)
        {
            int result = 0;
            wOutput.WriteStartDocument();
            wOutput.WriteStartElement("xsdValidation");
            foreach (var item in validationResults)
            {
                item.ToXml(item.GetType().Name, wOutput);
                result++;
            }
            wOutput.WriteEndElement();
            wOutput.WriteEndDocument();
            return result;
        }

        /// <summary>
        /// <see cref="BooleanSwitch"/> pro protokolování rozhraní.
        /// </summary>
        internal static BooleanSwitch ssIntf = new BooleanSwitch(typeof(CsszCaller).Name.ToLowerInvariant(), $"Protokoluje rozhraní {typeof(CsszCaller)}", "1");
    }
}
