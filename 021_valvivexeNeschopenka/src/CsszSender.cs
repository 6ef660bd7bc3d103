/*
 * Posts a prepared CsszMessageCustom through WebRequestSender and converts what comes back into
 * the IResult types that the rest of the code serialises. The sender's result is tested against
 * each known result type in turn. Errors are reported through the out parameter rather than
 * thrown.
 */
using System;

using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.UI.Forms;
using valvivex.eNeschopenka.xmlSender;
using System.Net;
using valvivex.eNeschopenka.Helpers;

namespace valvivex.eNeschopenka
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public static class CsszSender
    {
        /// <summary>
		/// Отправка сформированного документа в ЦССЗ
		/// </summary>
        public static IResult PostData(System.Threading.CancellationToken token, CsszMessageCustom csszMessage, User user, ParamsWriter input, out CsszException ex)
        {
            Logger.Method();

            IResult retVal = default(IResult);
            // The user's SSL client certificate and the Valvivex action are passed along with the
            // message, URL and chosen action.
            var sData = new SenderParams(csszMessage.xmlCsszMessage, csszMessage.Url, csszMessage.Action, user.SslClientCertificate, csszMessage.ServerType, csszMessage.ValvivexSoapAction, input);



            IResult errResult = null;
            try
            {
                // Send may set ex itself; it is checked for null below before a code is assigned.
                errResult = WebRequestSender.Send(token, ref sData, out ex);
            }
            catch (Exception tmpEx)
            {
                errResult = null;
                // A thrown exception becomes the out value, and the method returns null because
                // retVal is never set on this path.
                ex = new CsszException(tmpEx);
            }

            if (errResult != null)
            {
                // ResultSender means a response was received and is turned into a
                // CsszSenderResult; each failure type maps to its XML failure writer.
                var errResultSender = errResult as ResultSender;
                if (errResultSender != null)
                {
                    retVal = new CsszSenderResult(input, errResultSender);
                }
                else
                {
                    var httpFailureSender = errResult as HttpFailureSender;
                    if (httpFailureSender != null)
                    {
                        retVal = new XmlHttpFailure(State.WebException, httpFailureSender);
                    }
                    else
                    {
                        var webFailureSender = errResult as WebFailureSender;
                        if (webFailureSender != null)
                        {
                            retVal = new XmlWebFailure(State.WebException, webFailureSender);
                            if (ex == null)
                            {
                                // Only when Send gave no exception is one chosen by
                                // WebExceptionStatus: secure channel failure gives 13014, timeout
                                // gives 13010 and any other status gives 10352.
                                switch (webFailureSender.State)
                                {
                                    case WebExceptionStatus.SecureChannelFailure:
                                        ex = new CsszException(webFailureSender.Exception, 13014);
                                        break;
                                    case WebExceptionStatus.Timeout:
                                        ex = new CsszException(webFailureSender.Exception, 13010);
                                        break;
                                    default:
                                        ex = new CsszException(webFailureSender.Exception, 10352);
                                        break;
                                }
                            }
                        }
                        else
                        {
                            var generalFailureSender = errResult as GeneralFailureSender;
                            if (generalFailureSender != null)
                            {
                                retVal = new XmlGeneralFailure(State.WebException, generalFailureSender);
                            }
                            else
                            {
                                // An unrecognised result type yields error 10305 and a null
                                // result.
                                ex = new CsszException(10305);
                                retVal = null;
                            }
                        }
                    }
                }
            }
            Logger.Result();
            return retVal;
        }
    }
}
