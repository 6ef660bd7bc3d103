/*
 * Resolves a filing type, function ID, name or short name into a configured SOAP consumer by
 * reflection, and defines the event arguments that PodaniPresentationControl.ModifiedData passes
 * to handlers. Each lookup scans the executing assembly for types implementing ISoapConsumerClient
 * and creates every candidate in turn. It asks each one whether it matches and returns the first
 * match's GetContract result. Nothing is cached, so every call yields a fresh object and runs the
 * constructors of all candidates it visits.
 */
using System;
using System.Linq;
using System.Reflection;
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.Services.SoapServiceClients
{
    /// <summary>
    /// Carries the XML document and body XPath to ModifiedData handlers, which may replace either.
    /// The ref parameters are only read, so the caller's variables change only when ModifiedData
    /// copies the values back.
    /// </summary>
    [ComVisible(false)]
    public class ModifiedDataEvent : EventArgs
    {
        public System.Xml.XmlDocument Xml { get; set; }

        /// <summary>
        /// Vychozi hodnota "Envelope/Body/NazevXml"
        /// </summary>
        public string DataXPath { get; set; }

        /// <summary>
        /// Leaves DataXPath null.
        /// </summary>
        public ModifiedDataEvent(ref System.Xml.XmlDocument xml)
        {
            Xml = xml;
        }

        public ModifiedDataEvent(ref System.Xml.XmlDocument xml, ref string dataXPath)
        {
            Xml = xml;
            DataXPath = dataXPath;
        }
    }

    [ComVisible(false)]
    public static class ConsumerManager
    {
        /// <summary>
        /// V implementaci volame tuto staticky, nechceme new instanci basu pro kazdy typ podani, ale pro typ spolecnou.
        /// Ve volajici aplikace pak na zaklade predaneho typu popisu cely chovani podani, inicializace, startovaci metody a ukonovaci metody.
        /// potom staci volat (z instanci base) odpovidajici metody.
        /// </summary>
        public static ISoapConsumerContract AllocationSoap(CsszFunctionID ident, bool signatureRequired = false)
        {
            // Null is returned both when no type matches and when anything throws.
            ISoapConsumerContract result = null;

            try
            {
                var iFaceType = typeof(ISoapConsumerClient);

                // GetInterfaces also lists interfaces inherited from base classes, so subclasses
                // of any implementing class are included. Types arrive in whatever order
                // GetLoadableTypes yields, and the first match wins.
                foreach (var type in Assembly.GetExecutingAssembly().GetLoadableTypes().Where(type => type.GetInterfaces().Contains(iFaceType)))
                {
                    // Each candidate is created through its parameterless constructor, found by
                    // assembly and type name. An exception here, for example from a type without
                    // such a constructor, ends the whole search in the catch.
                    var c = (ISoapConsumerClient)Activator.CreateInstance(Assembly.GetAssembly(type).GetName().FullName, type.FullName)
                        .Unwrap();

                    if (c.IsMine(ident))
                    {
                        // GetContract may return the same instance, as the IkreNpPripravPodani
                        // consumers do after storing signatureRequired.
                        result = c.GetContract(signatureRequired);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so callers see only null.
                Logger.Exception(ex);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// V implementaci volame tuto staticky, nechceme new instanci basu pro kazdy typ podani, ale pro typ spolecnou.
        /// Ve volajici aplikace pak na zaklade predaneho typu popisu cely chovani podani, inicializace, startovaci metody a ukonovaci metody.
        /// potom staci volat (z instanci base) odpovidajici metody.
        /// </summary>
        public static ISoapConsumerContract AllocationSoap(CsszTypPodani ident, bool signatureRequired = false)
        {
            // Same scan as the CsszFunctionID overload, but candidates are matched on
            // CsszTypPodani. For example, CsszTypPodani.PDP with signatureRequired true returns an
            // IkreNpPripravPodaniPdp whose PutSignature is true.
            ISoapConsumerContract result = null;

            try
            {
                var iFaceType = typeof(ISoapConsumerClient);

                foreach (var type in Assembly.GetExecutingAssembly().GetLoadableTypes().Where(type => type.GetInterfaces().Contains(iFaceType)))
                {
                    var c = (ISoapConsumerClient)Activator.CreateInstance(Assembly.GetAssembly(type).GetName().FullName, type.FullName)
                        .Unwrap();

                    if (c.IsMine(ident))
                    {
                        result = c.GetContract(signatureRequired);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                result = null;
            }

            return result;
        }
                        
        public static ISoapConsumerContract AllocationSoapByName(string name, bool signatureRequired = false)
        {
            ISoapConsumerContract result = null;

            try
            {
                var iFaceType = typeof(ISoapConsumerClient);

                foreach (var type in Assembly.GetExecutingAssembly().GetLoadableTypes().Where(type => type.GetInterfaces().Contains(iFaceType)))
                {
                    var c = (ISoapConsumerClient)Activator.CreateInstance(Assembly.GetAssembly(type).GetName().FullName, type.FullName)
                        .Unwrap();

                    // Matches through the string overload of IsMine, not through ShortName.
                    if (c.IsMine(name))
                    {
                        result = c.GetContract(signatureRequired);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                result = null;
            }

            return result;
        }

        public static ISoapConsumerContract AllocationSoapByShortName(string name, bool signatureRequired = false)
        {
            ISoapConsumerContract result = null;

            try
            {
                var iFaceType = typeof(ISoapConsumerClient);

                foreach (var type in Assembly.GetExecutingAssembly().GetLoadableTypes().Where(type => type.GetInterfaces().Contains(iFaceType)))
                {
                    var c = (ISoapConsumerClient)Activator.CreateInstance(Assembly.GetAssembly(type).GetName().FullName, type.FullName)
                        .Unwrap();

                    // IsMineByShortName on the IkreNpPripravPodani consumers compares ordinally
                    // and case-sensitively. So "PTNP" returns IkreNpPripravPodaniPtNp, while
                    // "ptnp" does not match it.
                    if (c.IsMineByShortName(name))
                    {
                        result = c.GetContract(signatureRequired);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                result = null;
            }

            return result;
        }
    }
}
