/*
 * Models the steps of an initialization plan and tracks their progress. PlanedOperaionKey
 * identifies a step by a pipe-separated string, builds the ordered plan from the init XML, and
 * maps each key to a display name. PlanedOperaion pairs a key with its ProgressState and, for
 * failures, the exception. Keys compare by their string, so a key built later matches the
 * equivalent one already in the plan.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace raldezo
{
    public class PlanedOperaion
    {
        public readonly Exception Exception;
        public readonly PlanedOperaionKey Key;
        public readonly ProgressState State;

        /// <summary>
        /// Passing an exception always marks the operation as Failed; this is the only way to
        /// attach an exception.
        /// </summary>
        public PlanedOperaion(PlanedOperaionKey key, Exception ex) : this(key, ProgressState.Failed, ex)
        {
        }

        public PlanedOperaion(PlanedOperaionKey key, ProgressState state) : this(key, state, null)
        {
        }

        /// <summary>
        /// Private, so only two forms can be created from outside: a state without an exception, or
        /// Failed with one.
        /// </summary>
        private PlanedOperaion(PlanedOperaionKey key, ProgressState state, Exception ex)
        {
            this.Key = key;
            this.State = state;
            this.Exception = ex;
        }

        public override string ToString()
        {
            return string.Format("PlanedOperaion|{0}|{1}|{2}", this.Key, this.State, this.Exception);
        }
    }

    public class PlanedOperaionKey
    {
        public readonly string Key;

        /// <summary>
        /// Private, so keys come only from the Call* factory methods and their string format stays
        /// consistent.
        /// </summary>
        private PlanedOperaionKey(string key)
        {
            this.Key = key;
        }

        public string Name
        {
            get
            {
                string name;
                // The first segment selects the operation. For example, "AisInitModule|lab|3"
                // gives op "AisInitModule" and arr[1] "lab".
                var arr = this.Key.Split('|');
                string op;
                if (arr.Length > 0)
                {
                    op = arr[0];
                }
                else
                {
                    op = "";
                }



                switch (op)
                {
                    case "AisStart":
                        name = "PŘIHLAŠOVÁNÍ K SERVERU";
                        break;
                    case "AisSubscribe":
                        name = "VYTVÁŘENÍ DATABÁZE";
                        break;
                    case "GetAisInfoByUrl":
                        name = "ZJIŠŤOVÁNÍ KONFIGURACE SERVERU";
                        break;
                    case "LookupServer":
                        name = "HLEDÁNÍ SERVERU";
                        break;
                    case "Update":
                        name = "ZJIŠŤOVÁNÍ AKTUALIZACÍ";
                        break;
                    case "PingWarmup":
                        name = "ČEKÁNÍ NA ÚVODNÍ ODPOVĚĎ SLUŽEB";
                        break;
                    case "AisInitModule":
                        name = "AKTUALIZACE DATABÁZOVÉHO SCHÉMATU";
                        if (arr.Length > 1)
                        {
                            // Continuing the example, the name gets " modulu LAB" appended; the
                            // version segment is not shown.
                            name += string.Format(" modulu {0}",
                                arr[1].ToUpperInvariant());
                        }
                        break;

                    default:
                        // Unknown operations show their raw key, so an operation without its own
                        // case still gets a readable name.
                        name = this.Key;
                        break;
                }

                return name;
            }
        }


        public static PlanedOperaionKey CallAisInitModule(string moduleName, int moduleVersion)
        {
            // The name is lower-cased and the version is written with the invariant culture. So
            // ("Lab", 3) and ("LAB", 3) both give "AisInitModule|lab|3" and compare equal.
            return new PlanedOperaionKey(string.Format("AisInitModule|{0}|{1}",
                moduleName.ToLowerInvariant(), moduleVersion.ToString(CultureInfo.InvariantCulture)));
        }

        public static PlanedOperaionKey CallAisStart()
        {
            return new PlanedOperaionKey("AisStart");
        }

        public static PlanedOperaionKey CallAisSubscribe()
        {
            return new PlanedOperaionKey("AisSubscribe");
        }

        public static PlanedOperaionKey CallGetAisInfoByUrl()
        {
            return new PlanedOperaionKey("GetAisInfoByUrl");
        }

        public static PlanedOperaionKey CallLookupServer()
        {
            return new PlanedOperaionKey("LookupServer");
        }

        public static PlanedOperaionKey CallUpdate()
        {
            return new PlanedOperaionKey("Update");
        }

        public static PlanedOperaionKey[] GeneratePlanFromInitXml(XmlElement initElement)
        {
            Queue<PlanedOperaionKey> que = new Queue<PlanedOperaionKey>();

            // Only the presence of a ServerName element matters here; even an empty ServerName
            // element skips the lookup step.
            if (initElement.SelectSingleNode("ServerName") as XmlElement == null)
            {
                que.Enqueue(PlanedOperaionKey.CallLookupServer());
            }

            // These two steps are part of every plan.
            que.Enqueue(PlanedOperaionKey.CallGetAisInfoByUrl());
            que.Enqueue(PlanedOperaionKey.CallAisSubscribe());

            // The login and update steps are planned only when a Key element is present.
            if (initElement.SelectSingleNode("Key") as XmlElement != null)
            {
                que.Enqueue(PlanedOperaionKey.CallAisStart());
                que.Enqueue(PlanedOperaionKey.CallUpdate());
            }

            foreach (XmlElement xelModule in initElement.SelectNodes("Modules/Module"))
            {
                var xelModuleName = xelModule.SelectSingleNode("ModuleName") as XmlElement;
                var xelVersion = xelModule.SelectSingleNode("Version") as XmlElement;
                if ((xelModuleName != null) && (xelVersion != null))
                {
                    var moduleName = xelModuleName.InnerText;
                    // Modules with a missing or blank name, or with a non-integer version such as
                    // "1.2", are left out of the plan without any error.
                    if (!string.IsNullOrWhiteSpace(moduleName) && int.TryParse(xelVersion.InnerText, out int ver))
                    {
                        que.Enqueue(PlanedOperaionKey.CallAisInitModule(moduleName, ver));
                    }
                }
            }

            // Always the last step of the plan.
            que.Enqueue(PlanedOperaionKey.CallPingWarmup());

            return que.ToArray();
        }

        public override bool Equals(object obj)
        {
            var key = false;

            if (obj is PlanedOperaionKey pok)
            {
                // Compares the full key strings ordinally; an object of any other type is never
                // equal.
                key = string.Equals(pok.Key, this.Key);
            }

            return key;
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, so keys work correctly as dictionary or set keys.
            return this.Key.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("PlanedOperaionKey|{0}", this.Key);
        }

        internal static PlanedOperaionKey CallPingWarmup()
        {
            return new PlanedOperaionKey("PingWarmup");
        }
    }
}
