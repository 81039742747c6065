// Convenience-Wrapper mit DerivedProperties
using ATAS.Indicators;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.CrossMarket;

/// <summary>
/// Read-only view over ParameterDefinitions; each property reads the current parameter value on
/// every call.
/// </summary>
internal sealed class CrossMarketSettings
{
    private readonly ParameterDefinitions _p;
    public CrossMarketSettings(ParameterDefinitions p) => _p = p;

    // Modus & Gültigkeit (getrennte Parameter)
    // aktiv wenn Sender ODER Empfänger gesetzt ist
    public bool Aktivieren => _p.CrossMarketSenderAktivieren || _p.CrossMarketEmpfaengerAktivieren;

    // Liefert den ausgewählten Modus anhand der Flags
    public string Modus => _p.CrossMarketSenderAktivieren ? "Sender" : (_p.CrossMarketEmpfaengerAktivieren ? "Empfänger" : "Aus");

    // Bequeme Flags für Logik
    public bool IstSender => _p.CrossMarketSenderAktivieren;
    public bool IstEmpfaenger => _p.CrossMarketEmpfaengerAktivieren;

    // Andere Einstellungen
    public bool ZeitfensterAktiv => _p.CrossMarketZeitfensterAktiv;
    public int ZeitfensterSek => _p.CrossMarketZeitfensterSek;
    public bool KerzenfensterAktiv => _p.CrossMarketKerzenFensterAktivieren;
    public int AnzahlKerzen => _p.CrossMarketAnzahlKerzen;
    public KerzenZaehlerModus KerzenZaehler => IstSender? KerzenZaehlerModus.ImSender : KerzenZaehlerModus.ImEmpfaenger;
}
