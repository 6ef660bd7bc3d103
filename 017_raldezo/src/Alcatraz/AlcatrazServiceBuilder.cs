/*
 * Decides whether to create an Alcatraz service for a client core, then creates it. The
 * constructor captures three inputs once: the "alcatraz" app setting, whether
 * ClientHelper.IsValvivexServerNewEnough accepts the core's last manifest result for a fixed
 * service id and revision, and the core's AlcatrazInitialized flag. AddAssemblyVersion must be
 * called before Build, because Build passes that version when it creates the service. Build
 * creates the service only when the setting is not "0" and both flags are true; otherwise it
 * returns the field as it stands.
 */
using VALVIVEX.Tools.Alcatraz;
using System;
using System.Configuration;
using System.Diagnostics;

namespace raldezo.Alcatraz
{
    class AlcatrazServiceBuilder
    {
        private string alcatrazConfig;

        private IAlcatrazService alcatrazService;

        private Version assemblyVersion;

        private bool alcatrazInitialized;

        private bool isServerAlcatraz;

        private ClientRaw core { get; set; }
        
        public AlcatrazServiceBuilder(ClientRaw core)
        {
            this.core = core;

            alcatrazConfig = ConfigurationManager.AppSettings["alcatraz"];

            var serviceIid = "{8FE2C676-72E8-4024-9066-710FE32112E8}";
            var serviceRevision = "20180315111030";
            var manifestResult = core.LastManifestResult;
            
            isServerAlcatraz = ClientHelper.IsValvivexServerNewEnough(manifestResult, serviceIid, serviceRevision);
            Trace.WriteLine(String.Format("isServerAlcatraz|{0}", isServerAlcatraz));

            alcatrazInitialized = core.Core.AlcatrazInitialized;
            Trace.WriteLine(String.Format("alcatrazInitialized|{0}", alcatrazInitialized));
        }

        public AlcatrazServiceBuilder AddAssemblyVersion(Version assemblyVersion)
        {
            this.assemblyVersion = assemblyVersion;
            return this;
        }

        public IAlcatrazService Build()
        {
            // A missing setting (null) also passes this test, so only an explicit "0" turns the
            // service off.
            if (!"0".Equals(alcatrazConfig))
            {
                if (alcatrazInitialized && isServerAlcatraz)
                {
                    Trace.WriteLine(String.Format("CreateAlcatrazService|{0}", assemblyVersion.ToString()));
                    alcatrazService = core.Core.CreateAlcatrazService(-1, assemblyVersion);
                }
            }

            return alcatrazService;
        }
    }
}
