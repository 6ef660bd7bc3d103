/*
 * Keeps results of server calls in the process-wide MemoryCache.Default: AIS manifests per client
 * connection, module-initialisation XML per database, module and version, and hotfix results per
 * module or for all modules together. Each kind of entry has its own key struct, whose
 * ToCacheString is prefixed with the struct's type name by toKeyString, so different kinds never
 * share a key. Every Set uses a ten-hour sliding expiration, so an entry lives while it keeps
 * being read. Each TryGet casts the cached object back and reports false when nothing is stored
 * under the key.
 */
using Valvivex.G2.Client;
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace raldezo {
    /// <summary>
    /// Immutable manifest snapshot for one AIS connection; the accessors read values straight from
    /// the stored manifest XML on each call.
    /// </summary>
    public class AisGetInfoByUrlCacheEntry {
        public readonly Guid AisDbId;
        public readonly XmlElement AisManifest;
        public readonly bool Result;
        public AisGetInfoByUrlCacheEntry(Guid AisDbId, XmlElement AisManifest, bool Result) {
            this.AisDbId = AisDbId;
            this.AisManifest = AisManifest;
            this.Result = Result;
        }
        /// <summary>
        /// Text of the manifest's direct "aisType" child, trimmed; null when there is no manifest,
        /// no such child, or only whitespace in it.
        /// </summary>
        public string AisType {
            get {
                string result = null;
                if (AisManifest != null) {
                    XmlNode atypenode = AisManifest.SelectSingleNode("aisType");
                    if (atypenode != null && !string.IsNullOrWhiteSpace(atypenode.InnerText))
                        result = atypenode.InnerText.Trim();
                }
                return result;
            }
        }
        /// <summary>
        /// Same lookup as AisType, but for the "aisUrl" child.
        /// </summary>
        public string AisUrl {
            get {
                string result = null;
                if (AisManifest != null) {
                    XmlNode atypenode = AisManifest.SelectSingleNode("aisUrl");
                    if (atypenode != null && !string.IsNullOrWhiteSpace(atypenode.InnerText))
                        result = atypenode.InnerText.Trim();
                }
                return result;
            }
        }
        /// <summary>
        /// Returns a new array with the same two names on each call; nothing here depends on the
        /// manifest.
        /// </summary>
        public string[] Hotfixes {
            get {
                return new string[] { "ebooking", "ecommunication" };
            }
        }
        /// <summary>
        /// The manifest part is empty when AisManifest is null, so the text always ends with a
        /// colon in that case.
        /// </summary>
        public override string ToString() {
            return string.Format("AisGetInfoByUrlCacheEntry:{0}:{1}:{2}", AisDbId, Result, AisManifest != null ? AisManifest.OuterXml : "");
        }
    }
    /// <summary>
    /// Stateless wrapper: all data lives in MemoryCache.Default, so every instance sees and changes
    /// the same entries.
    /// </summary>
    public class ClientCache : ICacheRevoke {
        private MemoryCache cache {
            get {
                return MemoryCache.Default;
            }
        }

        /// <summary>
        /// The all-modules result is stored under the hotfix key with an empty module name, so this
        /// removes exactly the entry written by SetAllModulesHotfixResult.
        /// </summary>
        public void RemoveAllModulesHotfixResult() {
            cache.Remove(toKeyString(new HotfixResultKey(string.Empty)));
        }
        public void SetAllModulesHotfixResult(CachedHotfixResult hotfixResult) {
            CacheItemPolicy cip = new CacheItemPolicy();
            cip.SlidingExpiration = TimeSpan.FromHours(10);
            cache.Set(toKeyString(new HotfixResultKey(string.Empty)), hotfixResult, cip);
        }
        /// <summary>
        /// Returns false both when the entry was never set and when it has expired or been removed.
        /// </summary>
        public bool TryGetAllModulesHotfixResult(out CachedHotfixResult hotfixresult) {
            HotfixResultKey key = new HotfixResultKey(string.Empty);
            hotfixresult = (CachedHotfixResult)cache.Get(toKeyString(key));
            return hotfixresult != null;
        }
        public void SetHotfixResult(string moduleName, CachedHotfixResult hotfixresult) {
            CacheItemPolicy cip = new CacheItemPolicy();
            cip.SlidingExpiration = TimeSpan.FromHours(10);
            cache.Set(toKeyString(new HotfixResultKey(moduleName)), hotfixresult, cip);
        }
        /// <summary>
        /// The name is used as the module-name part of the key, so it must match the moduleName
        /// given to SetHotfixResult.
        /// </summary>
        public bool TryGetHotfixResult(string hotfixName, out CachedHotfixResult hotfixresult) {
            HotfixResultKey key = new HotfixResultKey(hotfixName);
            hotfixresult = (CachedHotfixResult)cache.Get(toKeyString(key));
            return hotfixresult != null;
        }
        /// <summary>
        /// Different module versions get separate entries, because the version is part of the key.
        /// </summary>
        public void SetAisInitModuleResult(Guid dbId, string ModuleName, int ModuleVersion, XmlElement result) {
            CacheItemPolicy cip = new CacheItemPolicy();
            cip.SlidingExpiration = TimeSpan.FromHours(10);
            cache.Set(toKeyString(new AisInitModuleResultKey(dbId, ModuleName, ModuleVersion)), result, cip);
        }
        public bool TryGetAisInitModuleResult(Guid dbId, string ModuleName, int ModuleVersion,
            out XmlElement resultDocument) {
            AisInitModuleResultKey key = new AisInitModuleResultKey(dbId, ModuleName, ModuleVersion);
            resultDocument = (XmlElement)cache.Get(toKeyString(key));
            return resultDocument != null;
        }

        /// <summary>
        /// Only the key built from the client is used, so the entry removed is the one that
        /// SetManifest stored for the same server name, port, AIS type and URL.
        /// </summary>
        public void RevokeManifest(IClientCacheParent client, Guid DbId) {
            AisGetInfoByUrlCacheEntryKey key = new AisGetInfoByUrlCacheEntryKey(client);
            cache.Remove(toKeyString(key));
        }

        public void SetManifest(IClientCacheParent client, AisGetInfoByUrlCacheEntry entry) {
            CacheItemPolicy cip = new CacheItemPolicy();
            cip.SlidingExpiration = TimeSpan.FromHours(10);
            cache.Set(toKeyString(new AisGetInfoByUrlCacheEntryKey(client)), entry, cip);
        }
        public bool TryGetManifest(IClientCacheParent client, out AisGetInfoByUrlCacheEntry entry) {
            AisGetInfoByUrlCacheEntryKey key = new AisGetInfoByUrlCacheEntryKey(client);
            entry = (AisGetInfoByUrlCacheEntry)cache.Get(toKeyString(key));
            return entry != null;
        }
        /// <summary>
        /// Lets callers look up a manifest from explicit values without an IClientCacheParent
        /// instance.
        /// </summary>
        public bool TryGetManifest(AisGetInfoByUrlCacheEntryKey key, out AisGetInfoByUrlCacheEntry entry) {
            entry = (AisGetInfoByUrlCacheEntry)cache.Get(toKeyString(key));
            return entry != null;
        }
        /// <summary>
        /// Public so that callers can build keys for the overload of TryGetManifest that takes one.
        /// For example, server "srv", port "443", type "X", URL "u" gives the full key
        /// "AisGetInfoByUrlCacheEntryKey|srv|443|X|u".
        /// </summary>
        public struct AisGetInfoByUrlCacheEntryKey : ICacheKey {
            public readonly string AisType;
            public readonly string AisUrl;
            public readonly string ServerName;
            public readonly string ServerPort;
            public AisGetInfoByUrlCacheEntryKey(string AisType, string AisUrl, string ServerName, string ServerPort) {
                this.AisType = AisType;
                this.AisUrl = AisUrl;
                this.ServerName = ServerName;
                this.ServerPort = ServerPort;
            }
            /// <summary>
            /// Copies the four connection values at construction, so later changes on the parent do
            /// not affect a key already built.
            /// </summary>
            public AisGetInfoByUrlCacheEntryKey(IClientCacheParent parent) {
                this.ServerName = parent.ServerName;
                this.ServerPort = parent.ServerPort;
                this.AisType = parent.AisType;
                this.AisUrl = parent.AisUrl;
            }
            public string ToCacheString() {
                return string.Format("{0}|{1}|{2}|{3}", ServerName, ServerPort, AisType, AisUrl);
            }
        }
        private struct AisInitModuleResultKey : ICacheKey {
            public readonly Guid DbId;
            public readonly string ModuleName;
            public readonly int ModuleVersion;
            public AisInitModuleResultKey(Guid dbId, string moduleName, int moduleVersion) {
                this.DbId = dbId;
                this.ModuleVersion = moduleVersion;
                this.ModuleName = moduleName;
            }
            public string ToCacheString() {
                return string.Format("{0}|{1}|{2}", DbId, ModuleName, ModuleVersion);
            }
        }
        private struct HotfixResultKey : ICacheKey {
            public readonly string ModuleName;
            public HotfixResultKey(string moduleName) {
                this.ModuleName = moduleName;
            }
            public string ToCacheString() {
                return string.Format("{0}", ModuleName);
            }
        }
        /// <summary>
        /// Private, so only the key structs nested here can produce cache keys.
        /// </summary>
        private interface ICacheKey {
            string ToCacheString();
        }

        /// <summary>
        /// The type-name prefix separates key kinds whose value strings could otherwise match; a
        /// HotfixResultKey for "m" becomes "HotfixResultKey|m".
        /// </summary>
        private string toKeyString(ICacheKey aisInitModuleResultKey) {
            return string.Format("{0}|{1}"
                , aisInitModuleResultKey.GetType().Name
                , aisInitModuleResultKey.ToCacheString()
                );
        }

    }
    /// <summary>
    /// Wraps the XML so that a hotfix result can be cached as a distinct type.
    /// </summary>
    public class CachedHotfixResult {
        public readonly XmlElement HotfixResult;
        public CachedHotfixResult(XmlElement hotfixResult) {
            this.HotfixResult = hotfixResult;
        }
        public override string ToString() {
            return HotfixResult != null ? HotfixResult.OuterXml : "empty";
        }
    }
}
