using System;
using System.Collections.Generic;
using System.Xml;

namespace raldezo.Tokeny
{
    /// <summary>
    /// Čtení tokenu (hlavička, payload, moduly a marketingové atributy), jak jej vrací TokenService.Parse.
    /// </summary>
    public interface ITokenReader : IDisposable
    {
        Dictionary<string, object> Header { get; }

        Dictionary<string, object> Payload { get; }

        string TenantSapId { get; }

        string CorporateAccountSapId { get; }

        DateTime? ValidTo { get; }

        DateTime? ValidFrom { get; }

        List<ITokenModule> Modules { get; }

        List<ITokenMarketingAttr> MarketingAttributes { get; }

        object HeaderValue(string key);

        object PayloadValue(string key);

        XmlDocument ToXml(Dictionary<string, object> part);

        List<ITokenModule> FindModules(string code);

        ITokenMarketingAttr FindMarketingAttribute(string attributeName);
    }
}
