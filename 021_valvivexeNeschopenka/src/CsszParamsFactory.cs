/*
 * Holds the inputs for building one CSSZ message: the user, the consumer contract and the
 * application XML, with the function identifier read from the contract.
 */
using valvivex.eNeschopenka.Services.SoapServiceClients;
using System;
using System.Xml;

namespace valvivex.eNeschopenka
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CsszParamsFactory : IDisposable
    {
        public User User { get; private set; }

        public bool Disposing { get; private set; }

        public CsszFunctionID CsszFunctionId { get { return Consumer.ID; } }

        public XmlDocument AppZprava { get; private set; }

        public ISoapConsumerContract Consumer { get; private set; }

        public CsszParamsFactory(User user, ISoapConsumerContract consumer, XmlDocument appZprava)
        {
            User = user;
            AppZprava = appZprava;
            Consumer = consumer;
        }

        public void Dispose()
        {
            // Dispose drops only the user and document references and can be called repeatedly;
            // Consumer stays set, so CsszFunctionId still works afterwards.
            if (Disposing) return;
            Disposing = true;
            AppZprava = null;
            User = null;
        }
    }
}
