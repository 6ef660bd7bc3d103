/*
 * Reads update metadata from XML. UpdateInfo accepts an update element from either System.Xml or
 * LINQ to XML and turns each direct hotfixInfo child into a HotfixInfo. HotfixInfo reads the
 * description, version and timestamp attributes and computes the highest importance among its
 * changes; any missing attribute keeps its default. All parsing happens in the constructors, and
 * later reads return stored values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using valvivex.lib;

namespace raldezo
{
    public class HotfixInfo
    {
        XElement hotfixElem;

        public HotfixInfo(XElement hotfixElem)
        {
            if (hotfixElem == null)
                throw new ArgumentNullException("hotfixElem");

            this.hotfixElem = hotfixElem;
            ParseInfo();
        }

        public string Description { get; set; }

        public DateTime? LastSaveDate { get; set; }

        /// <summary>
        /// Maximum from the importances of all littles in this hotfix.
        /// </summary>
        public int MaximumImportance { get; set; }

        public string Version { get; set; }


        public override string ToString()
        {
            return String.Format(" {0,-25} {1,-16} {2,-16} {3}",
                Description, Version, LastSaveDate.HasValue ? LastSaveDate.Value.ToString("G") : "", MaximumImportance);
        }

        /// <summary>
        /// An unparseable lastSaveDateString leaves LastSaveDate null instead of failing the
        /// constructor.
        /// </summary>
        void ParseInfo()
        {
            if (hotfixElem == null)
                return;
            XAttribute att;
            att = hotfixElem.Attribute("description");
            if (att != null)
            {
                this.Description = att.Value;
            }
            try
            {
                att = hotfixElem.Attribute("lastSaveDateString");
                if (att != null)
                {
                    var attValue = att.Value;
                    // The value must be exactly year, month, day, hour, minute and second digits
                    // with no separators; anything else throws and is caught below.
                    LastSaveDate = DateTime.ParseExact(attValue, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                LastSaveDate = null;
            }
            att = hotfixElem.Attribute("version");
            if (att != null)
            {
                this.Version = att.Value;
            }

            //najdu nejvyssi dulezitost
            MaximumImportance = hotfixElem.Elements("changes").Elements()
                .Select(el => el.Attribute("dulezitost")).Where(at => at != null)
                .Select(at =>
                {
                    int result;
                    if (!int.TryParse(at.Value, out result))
                        result = 0;
                    return result;
                })
                .OrderByDescending(sev => sev).FirstOrDefault();

        }
    }

    public class UpdateInfo
    {
        HotfixInfo[] hotfixes;

        public UpdateInfo(System.Xml.XmlElement updateElement)
        {
            // The DOM element is parsed again from its outer XML, so one parser handles both input
            // kinds.
            ParseUpdateInfo(XElement.Parse(updateElement.OuterXml));
        }

        public UpdateInfo(System.Xml.Linq.XElement updateElement)
        {
            ParseUpdateInfo(updateElement);
        }

        /// <summary>
        /// Returns a new list on every read, so adding or removing entries leaves this object
        /// unchanged; the HotfixInfo items themselves are shared.
        /// </summary>
        public List<HotfixInfo> Hotfixes
        {
            get { return hotfixes.ToList(); }
        }

        void ParseUpdateInfo(XElement updateElement)
        {
            var hotfixInfos = updateElement.Elements("hotfixInfo")
            .Select(h => new HotfixInfo(h)).ToArray();
            this.hotfixes = hotfixInfos;
        }
    }

}
