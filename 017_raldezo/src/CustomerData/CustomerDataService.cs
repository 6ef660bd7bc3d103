using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;
using valvivex.lib.CustomerData;
using raldezo.Common;

namespace raldezo.CustomerData
{
    /// <summary>
    /// Smaller object for receiving service data from server
    /// </summary>
    [ComVisible(false)]
    public class CustomerDataService : ICustomerDataServiceClient
    {
        /// <summary>
        /// if enabled write to trace service related names
        /// </summary>
        static readonly BooleanSwitch ssIntf = new BooleanSwitch(nameof(CustomerDataService).ToLowerInvariant(), $"Protokoluje rozhranni {typeof(CustomerDataService)}", "1");
        private ClientRaw inner = null;
        /// <summary>
        /// Information from NCC server
        /// </summary>
        public ILicenceInfo LicenceInfo { get; set; } = null;
        /// <summary>
        /// Id of the server, taken from App.config when specified there
        /// </summary>
        public int ServerId
        {
            get => ConfigurationManager.AppSettings["nccServerId"].ToInt(serverId);
            set => serverId = value;
        }
        /// <summary>
        /// Returns date and time of last successful communication with service, or null when last time wasn't conunicated service
        /// </summary>
        public DateTime? LastTimestamp { get; private set; } = null;
        /// <summary>
        /// Result of service
        /// </summary>
        public XmlDocument CustomerData { get; set; }
        /// <summary>
        /// Send to service will be list of filter, that service return only requested items
        /// </summary>
        public List<string> Filters { get; private set; }
        = new List<string>();

        int serverId = 1;
        /// <summary>
        /// Constructor <see cref="CustomerDataService"/>, it is internaly creating in ClientRaw
        /// </summary>
        /// <param name="clientRaw">instance of ClientRaw it is key point etc</param>
        public CustomerDataService(ClientRaw clientRaw)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+CustomerDataService" + $"|{DateTime.Now:o}");
            LicenceInfo = new LicenceInfo(clientRaw.Core);
            inner = clientRaw;
        }
        /// <summary>
        /// Dispose method
        /// </summary>
        public void Dispose()
        {
            inner = null;
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-CustomerDataService" + $"|{DateTime.Now:o}");
        }
        /// <summary>
        /// Invoking service, with default parameter, service will be recognize as default client
        /// </summary>
        public void GetData()
        {
            XmlDocument xmlInput = new XmlDocument();
            xmlInput.LoadXml(InputDataGenerate());
            GetData(xmlInput);
        }
        /// <summary>
        /// Invoking service
        /// </summary>
        /// <param name="xmlInput">content of request data</param>
        public void GetData(string xmlInput)
        {
            XmlDocument inputDocument = new XmlDocument();
            inputDocument.LoadXml(xmlInput);
            GetData(inputDocument);
        }
        /// <summary>
        /// Invoking service
        /// </summary>
        /// <param name="xmlInput">content of request data</param>
        public void GetData(XmlDocument xmlInput)
        {
            CustomerData = null;
            try
            {
                using (var faktory = new NCC.NccFaktory(inner))
                {
                    faktory.NccCustomerData(xmlInput, out XmlDocument xmlResult);
                    CustomerData = xmlResult;
                }
            }
            catch (NCC.NccException ex)
            {
                var retval = ex.ErrorCode;
                if (CustomerData == null)
                {
                    CustomerData = ex.ToXml();
                }
            }
            catch (Exception ex)
            {
                var exx = new NCC.NccException(ex);
                if (CustomerData == null)
                {
                    CustomerData = exx.ToXml();
                }
                throw exx;
            }
            LastTimestamp = DateTime.Now;
        }
        /// <summary>
        /// Clear list of filters
        /// </summary>
        public void ClearFilter()
        {
            Filters.Clear();
        }
        /// <summary>
        /// Add filter to list of filter
        /// </summary>
        /// <param name="filterName">Name of filter</param>
        public void AddFilter(string filterName)
        {
            Filters.Add(filterName);
        }
        /// <summary>
        /// Function for setting result of request, invokeed by client
        /// </summary>
        /// <param name="starter">starting object - invoker</param>
        public void InvokeMember(object starter)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|setting CustomerDataService" + $"|{DateTime.Now:o}");
            starter.GetType().InvokeMember(nameof(IValvivexStart.SetCustomerDataService), System.Reflection.BindingFlags.InvokeMethod, null, starter, new[] { this });
        }
        private string InputDataGenerate()
        {
            Trace.WriteLine($"[{DateTime.Now:o}]+" + $"{nameof(InputDataGenerate)}");
            var xmlResult = new XDocument(new XElement("data"));
            xmlResult.Root.Add(new XElement("sapId", this.LicenceInfo.CustomerID));
            xmlResult.Root.Add(new XElement("serverId", this.ServerId));
            foreach (var item in Filters)
            {
                xmlResult.Root.Add(new XElement("filter", item));
            }
            Trace.WriteLine($"[{DateTime.Now:o}]-" + $"{nameof(InputDataGenerate)}|{xmlResult.Root.ToString()}");
            return xmlResult.Root.ToString();
        }
    }
}
