/*
 * Creates the customer-data service client once, in the constructor, unless the customerData app
 * setting is exactly "0". Every Build call then returns that same instance, or null when the
 * setting disabled it.
 */
using System;
using valvivex.lib.CustomerData;
using System.Configuration;

namespace raldezo.CustomerData
{
    class CustomerDataBuilder
    {
        ICustomerDataServiceClient customerDataService = null;
        private ClientRaw core { get; set; }

        public CustomerDataBuilder(ClientRaw core)
        {
            this.core = core;

            String ss = ConfigurationManager.AppSettings["customerData"];
            // A missing setting reads as null, which is not "0", so the service is still created.
            if (!"0".Equals(ss))
            {
                customerDataService = new CustomerDataService(core);
            }
        }


        public void Dispose()
        {
            core = null;
        }


        public ICustomerDataServiceClient Build()
        {
            return customerDataService;
        }
    }
}
