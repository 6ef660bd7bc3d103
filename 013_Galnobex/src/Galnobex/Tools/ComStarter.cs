/*
 * COM entry point that runs one DPGW token request. The XML input goes to DPGWTokenService, and
 * its JSON response is converted to XML for the out parameter. The return value is the service's
 * HTTP status, or an error code from ExceptionWriter when any step throws.
 */
using Galnobex.Tools.logger;
using Galnobex.Tools.Services;
using System;
using System.Runtime.InteropServices;
using valvivex.HttpServiceException;

namespace Galnobex.Tools
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("280F9B1F-5604-4031-8B92-09829C368018")]
    [ComVisible(true)]
    public class ComStarter
    {

        /// <summary>
        /// Metoda pro spustení modulu komunikující s DPGW
        /// </summary>
        [ComVisible(true)]
        public int GetTokenTextDPGW(string xmlInputData, out string xmlOutputData)
        {
            xmlOutputData = "";
            int HTTP_STATUS_INTERNAL_SERVER_ERROR = 500;
            try
            {
                if (string.IsNullOrEmpty(xmlInputData))
                {
                    // Null or empty input skips the service entirely and goes straight to the
                    // catch path, which reports it as exception XML.
                    throw new ArgumentNullException("Parameter name 'xmlInputData' is null or empty.");
                }
                using (DPGWTokenService dpgwTokenService = new DPGWTokenService(this))
                {
                    dpgwTokenService.Init(xmlInputData);
                    dpgwTokenService.Send();
                    xmlOutputData = JsonTool.JsonToXml(dpgwTokenService.ServerResponse.json, "")?.OuterXml;
                    // When the service's response carries no status, 500 is returned.
                    return dpgwTokenService.ServerResponse.HttpStatus ?? HTTP_STATUS_INTERNAL_SERVER_ERROR;
                }
            }
            catch (Exception ex)
            {
                // On any exception, the out parameter carries the exception as XML instead of
                // response data.
                using (ExceptionWriter exceptionWriter = new ExceptionWriter(ex))
                {
                    xmlOutputData = exceptionWriter.ToXmlAsString();
                    return exceptionWriter.ErrorCode;
                }
            }
        }
    }
}
