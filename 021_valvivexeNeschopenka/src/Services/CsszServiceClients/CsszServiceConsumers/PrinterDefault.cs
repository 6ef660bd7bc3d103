/*
 * Default IContractPrinter: it holds a print job description, an orientation that is landscape
 * unless given, and an A4 media size, and it turns a portrait width and height into the page size
 * for that orientation.
 */
using valvivex.eNeschopenka.Services.SoapServiceClients;
using System.Runtime.InteropServices;
using System.Printing;
using System.Windows;

namespace valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers
{
    [ComVisible(false)]
    class PrinterDefault : valvivex.eNeschopenka.Services.SoapServiceClients.IContractPrinter
    {
        public string PrinterJobDescription { get; set; }

        public System.Printing.PageOrientation ContractOrientation { get; set; } =
            System.Printing.PageOrientation.Landscape;


        public System.Printing.PageMediaSizeName PageMediaSizeName { get; set; } =
            System.Printing.PageMediaSizeName.ISOA4;

        public PrinterDefault(string jobName, PageOrientation contractOrientation = PageOrientation.Landscape)
        {
            PrinterJobDescription = jobName;
            ContractOrientation = contractOrientation;
        }

        /// <summary>
        /// Holds nothing that needs releasing.
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// For landscape the two values are swapped, e.g. 210 by 297 gives a Size of 297 by 210;
        /// portrait keeps them as given.
        /// </summary>
        public Size PageSize(double width, double height)
        {
            return (ContractOrientation == System.Printing.PageOrientation.Landscape)
                ? new Size(height, width)
                : new Size(width, height);
        }

    }
}
