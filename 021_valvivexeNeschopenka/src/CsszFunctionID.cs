using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Služby B2B rozhraní ČSSZ; jméno člena je jméno služby (SOAPAction "{jméno}-v1").
    /// </summary>
    [ComVisible(false)]
    public enum CsszFunctionID
    {
        IkreDpnTestService = 1,
        IkreDpnPripravPodaniRdpn1,
        IkreDpnPripravPodaniRdpn3,
        IkreDpnPripravPodaniPtdpn,
        IkreDpnPripravPodaniHol,
        IkreDpnPripravPodaniZolusu,
        IkreDpnPripravPodaniZolusou,
        IkreDpnPripravPodaniZpnpus,
        IkreDpnPripravPodaniZuspvy,
        IkreDpnVratAdresuPojistence,
        IkreDpnVratZamestnavatelePojistence,
        IkreDpnVratPripadyDleRc,
        IkreDpnVratPripadyDleIcpe,
        IkreDpnVratCiziPripadyDleRc,
        IkreDpnVratCiziPripadDleCislaRozhodnuti,
        IkreDpnVratPripadDleCislaRozhodnuti,
        IkreDpnVratDetailPripadu,
        IkreDpnVratPodaniPripadu,
        IkreDpnVratPodaniDleRc,
        IkreDpnVratPodaniDleIcpe,
        IkreDpnVratDetailPodani,
        IkreDpnVratNeukonceneDpnDleRc,
        IkreDpnVratNeukonceneDpnDleCislaRozhodnuti,
        IkreDpnVratNotifikace,
        IkreDpnPotvrdNotifikace,
        IkreDpnVytvorIcpe,
        IkreDpnVratIcpe,
        IkreDpnZneplatniIcpe,
        IkreNpPripravPodaniHolNp,
        IkreNpPripravPodaniPdp,
        IkreNpPripravPodaniPhdzd,
        IkreNpPripravPodaniPtNp,
        IkreNpPripravPodaniRpdp1,
        IkreNpPripravPodaniRpdp2,
        IkreNpPripravPodaniRpop1,
        IkreNpPripravPodaniRpop2,
        IkreNpVratDetailPodani,
        IkreNpVratDetailPripadu,
        IkreNpVratPodaniDleRc,
        IkreNpVratPodaniDleIcpe,
        IkreNpVratPodaniDleCislaRozhodnuti,
        IkreNpVratNeukonceneNpDleRc,
        IkreNpVratNeukonceneNpDleCislaRozhodnuti
    }
}
