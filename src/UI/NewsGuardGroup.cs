/*
 * Exposes the news lock settings as a settings group over a shared ParameterDefinitions instance:
 * an on/off switch, independent block flags for three impact levels, pre- and post-event minutes,
 * a country filter, an access key and a refresh interval. Every property passes its value directly
 * to one field of that instance, with no conversion or validation in between. TimeGuardGroup also
 * builds this group as one of its nested groups.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

#nullable enable

namespace ATAS_Indikator.UI
{
    /// <summary>
    /// API-gestützte News-Sperre (FinancialModelingPrep).
    /// </summary>
    public class NewsGuardGroup
    {
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;

        /// <summary>
        /// Kept by reference, so a TimeGuardGroup that builds this group with its own
        /// ParameterDefinitions edits the same fields that it does.
        /// </summary>
        public NewsGuardGroup(ParameterDefinitions p, Action onChange)
        {
            _p = p;
            _onChange = onChange;
        }

        /// <summary>
        /// Switches the whole news lock; the impact flags below are separate fields and keep their
        /// values while this is off.
        /// </summary>
        [Display(Name = "News-Sperre aktivieren", Order = 10,
            Description = "📰 **NEWS-EVENT SCHUTZ**\n\nAutomatische Handelssperre vor/nach wichtigen Wirtschaftsnachrichten:\n\n🎯 **News-Kategorien:**\n• **High Impact:** Fed-Entscheidungen, NFP, Inflation\n• **Medium Impact:** GDP, Retail Sales, Arbeitslosenquote\n• **Low Impact:** Regionale Daten, Einzelunternehmen\n\n⏰ **Sperr-Zeitfenster:**\n• **Pre-News:** 5-30 Minuten vor Event\n• **Post-News:** 5-60 Minuten nach Event\n• **Konfigurierbar:** Pro News-Kategorie einstellbar\n\n🛡\uFE0F **Schutz-Prinzip:**\n• Vermeidet News-Spike-Whipsaws\n• Reduziert emotionales Trading\n• Schützt vor Spread-Ausweitung\n\n📊 **News-Daten von forexfactory.com** Web-Code: 741")]
        public bool Aktivieren
        {
            get => _p.GuardNewsEnabled;
            set => _p.GuardNewsEnabled = value;
        }

        /// <summary>
        /// The three impact flags are independent fields, so any combination can be stored,
        /// including all three off; nothing here ties them to the master switch.
        /// </summary>
        [Display(Name = "*** News sperren", Order = 20,
            Description = "🔴 **HOCHKRITISCHE NEWS (*** Impact):**\n\n• NFP (Nonfarm Payrolls) - Freitag 8:30 AM ET\n• FOMC Meetings - 8x/Jahr 2:00 PM ET\n• Fed Rate Decisions - 8x/Jahr 2:00 PM ET\n• CPI (Consumer Price Index) - monatlich 8:30 AM ET\n• GDP (Gross Domestic Product) - quarterly 8:30 AM ET\n• Core PCE - monatlich 8:30 AM ET\n\n⚠\uFE0F **ALLE Futures betroffen (ES, NQ, CL, GC, 6E)**\n⏰ **Standard:** 5min vor + 10min nach Event Web-Code: 742")]
        public bool HighImpactNewsBlock
        {
            get => _p.GuardNewsHighImpact;
            set => _p.GuardNewsHighImpact = value;
        }

        [Display(Name = "** News sperren", Order = 30,
            Description = "🟡 **MITTELKRITISCHE NEWS (** Impact):**\n\n• ISM Manufacturing PMI - 1. Geschäftstag 10:00 AM ET\n• Consumer Confidence - letzter Dienstag 10:00 AM ET\n• Retail Sales - mid-month 8:30 AM ET\n• Trade Balance - monatlich 8:30 AM ET\n• ECB Rate Decisions - 8x/Jahr 7:45 AM ET\n• Initial Jobless Claims - donnerstags 8:30 AM ET\n\n🎯 **Hauptsächlich ES/NQ/6E betroffen**\n📊 **Weniger volatil als *** News** Web-Code: 743")]
        public bool MediumImpactNewsBlock
        {
            get => _p.GuardNewsMediumImpact;
            set => _p.GuardNewsMediumImpact = value;
        }

        [Display(Name = "* News sperren", Order = 40,
            Description = "🟢 **NIEDRIGKRITISCHE NEWS (* Impact):**\n\n• Housing Starts/Permits - mid-month 8:30 AM ET\n• Existing Home Sales - ~20th 10:00 AM ET\n• Regional Fed Surveys (Philly Fed, Empire State)\n• JOLTS Job Openings - monthly 10:00 AM ET\n• Fed Speakers (nicht Chair/Vice Chair)\n• University of Michigan Sentiment - 2x monthly 10:00 AM ET\n\n💡 **Meist optional - lokale Märkte betroffen**\n⚡ **Geringe Volatilität erwartet** Web-Code: 744")]
        public bool LowImpactNewsBlock
        {
            get => _p.GuardNewsLowImpact;
            set => _p.GuardNewsLowImpact = value;
        }

        /// <summary>
        /// The pre-lock and post-lock minutes are plain ints stored as given; these setters do not
        /// reject zero or negative values.
        /// </summary>
        [Display(Name = "Vorsperre (Minuten)", Order = 50,
            Description = "⏰ **PRE-LOCK**\n\nMinuten vor dem Ereignis, in denen alle Trades blockiert werden. Web-Code: 745")]
        public int VorsperreMinuten
        {
            get => _p.GuardNewsPreBlockMinutes;
            set => _p.GuardNewsPreBlockMinutes = value;
        }

        [Display(Name = "Nachsperre (Minuten)", Order = 60,
            Description = "⏰ **POST-LOCK**\n\nMinuten nach dem Ereignis, in denen alle Trades blockiert werden. Web-Code: 746")]
        public int NachsperreMinuten
        {
            get => _p.GuardNewsPostBlockMinutes;
            set => _p.GuardNewsPostBlockMinutes = value;
        }

        /// <summary>
        /// The comma-separated list is kept as one raw string, with no splitting, trimming or case
        /// handling here, so "US, de" is stored exactly as typed.
        /// </summary>
        [Display(Name = "Überwachte Länder", Order = 70,
            Description = "🌎 **LÄNDER-AUSWAHL (ISO):**\n\n🇺🇸 **US = USA**\n🇩🇪 **DE = Deutschland**\n🇬🇧 **GB = Vereinigtes Königreich**\n🇯🇵 **JP = Japan**\n\n**Mehrere Länder durch Komma trennen, z. B. US,DE,GB** Web-Code: 747")]
        public string MonitoredCountries
        {
            get => _p.GuardNewsMonitoredCountries;
            set => _p.GuardNewsMonitoredCountries = value;
        }

        /// <summary>
        /// BrowsableAttribute(false) keeps the key out of property grids that honour it, while code
        /// can still read and write it through this property.
        /// </summary>
        [Browsable(false)]
        [Display(Name = "API Key", Order = 80,
            Description = "🔑 **KOSTENLOSEN API-KEY ERSTELLEN:**\n\n1\uFE0F⃣ https://financialmodelingprep.com\n2\uFE0F⃣ Sign Up → Dashboard → API Key\n3\uFE0F⃣ Key hier einfügen\n\n**Free-Tier:** 250 Calls/Tag – reicht für Polling alle 6 Minuten. Web-Code: 748")]
        public string ApiKey
        {
            get => _p.GuardNewsApiKey;
            set => _p.GuardNewsApiKey = value;
        }

        /// <summary>
        /// Passed through without clamping. The six-minute figure in the help text matches the
        /// daily call limit given there: 1440 minutes / 6 = 240 calls, just under 250.
        /// </summary>
        [Display(Name = "Update-Intervall (Min)", Order = 90,
            Description = "🔄 **CACHE-UPDATE**\n\nMinuten zwischen News-Cache-Updates. Minimum: 6 Minuten (Free-Tier Limit).")]
        public int UpdateIntervalMinutes
        {
            get => _p.GuardNewsUpdateIntervalMinutes;
            set => _p.GuardNewsUpdateIntervalMinutes = value;
        }
    }
}
