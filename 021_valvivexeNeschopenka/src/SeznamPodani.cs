/*
 * Collects downloaded filings keyed by receipt time, each with its prefixed type string and XML
 * document, for callers to sort and replay; disposing empties it and forces a garbage collection.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace valvivex.eNeschopenka
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SeznamPodani : Dictionary<DateTime, CsszPodani>, IDisposable
    {
        /// <summary>
        /// Pridani noveho podani ze seznamu
        /// </summary>
        /// <param name="datumPrijetiPodaniNaCssz"></param>
        /// <param name="typPodani"></param>
        /// <param name="xmlPodani"></param>
        public void Add(DateTime datumPrijetiPodaniNaCssz, string typPodani, XmlDocument xmlPodani)
        {
            CsszPodani csszPodani = new CsszPodani();
            csszPodani.TypPodani = typPodani;
            csszPodani.XmlPodani = xmlPodani;
            // Dictionary.Add throws ArgumentException when two filings share the same receipt
            // time.
            base.Add(datumPrijetiPodaniNaCssz, csszPodani);
        }
        public void Dispose()
        {
            Clear();
            GC.Collect();
        }
    }
}
