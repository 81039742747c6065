/*
 * Resolves numeric web codes for the public properties of a type and looks up feature descriptions
 * for them. EnhanceDisplayAttributes walks the type's public instance properties and keeps only
 * those with a DisplayAttribute whose Description is empty. For each of these it asks
 * GetWebCodeForProperty for a code and passes every non-empty code to
 * FeatureDescriptions.GetDescription. GetWebCodeForProperty checks the static name-to-code table
 * first and falls back to group-specific codes for the channel 2 and channel 3 groups. An empty
 * string means no code was found. The only shared state is the read-only table, so the calls need
 * no particular order.
 */
namespace ATAS_Indikator.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;

    /// <summary>
    /// Diese Hilfsklasse ordnet den Parametern Web-Codes zu und ermittelt
    /// für Parameter ohne Description die zugehörige Funktionsbeschreibung.
    /// </summary>
    public static class DisplayAttributeHelper
    {
        /// <summary>
        /// Ermittelt für alle Properties einer Klasse ohne Description den Web-Code und die zugehörige Beschreibung
        /// </summary>
        public static void EnhanceDisplayAttributes(Type type)
        {
            // The binding flags limit this to public instance properties, including inherited
            // public ones. Static and non-public properties are never examined.
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo property in properties)
            {
                DisplayAttribute display = property.GetCustomAttribute<DisplayAttribute>();
                // Properties without a DisplayAttribute are skipped, as are those that already
                // have a Description. A null or empty Description counts as missing, so such a
                // property goes on to the code lookup.
                if (display == null || !string.IsNullOrEmpty(display.Description))
                    continue;

                // GroupName can be null here. GetWebCodeForProperty treats null and empty alike
                // and then relies on the name table alone.
                string webCode = GetWebCodeForProperty(property.Name, display.GroupName);
                // An empty result marks a property with no known code, so no description lookup is
                // attempted for it.
                if (string.IsNullOrEmpty(webCode))
                    continue;

                FeatureDescriptions.GetDescription(webCode);
            }
        }

        /// <summary>
        /// Maps exact property names to web codes, compared case-sensitively by the default string
        /// comparer. The collection initializer calls Add for each entry, so a duplicate key would
        /// throw when the class is first initialized. Entry order has no effect on lookups, so an
        /// entry such as 758 placed before 756 is harmless.
        /// </summary>
        private static readonly Dictionary<string, string> PropertyToWebCodeMapping = new()
        {
            // Kanal-Einstellungen
            { "Kanal1", "101" },
            { "Kanal2", "102" },
            { "Kanal3", "103" },
            { "InnerZone", "111" },
            { "OuterZone", "112" },
            { "Period", "113" },
            { "StandardDeviationMultiplier", "114" },
            { "SlopeTolerancePercent", "115" },
            { "OnlyTradeInTrend", "116" },
            { "AllowCounterTrendSignals", "117" },
            { "Deaktivieren", "118" },
            { "KanalTransparenz", "119" },
            { "KanalLinienAusblenden", "120" },
            { "Aktivieren", "121" },

            // Pfeil-Darstellung
            { "PfeilAbstand", "201" },
            { "AbstandZuKerzen", "202" },

            // Erkennungsregeln - UND-Bedingungen
            { "UndVolumen", "211" },
            { "UndOutsidePoc", "212" },
            { "UndDelta", "213" },
            { "UndDeltaTurnaroundSignal", "214" },
            { "UndExhaustion", "215" },
            { "UndImbalance", "216" },
            { "UndAbsorption", "217" },
            { "UndBidAskRatio", "218" },
            { "UndCumulativeDelta", "219" },

            // Erkennungsregeln - ODER-Bedingungen
            { "OderVolumen", "251" },
            { "OderOutsidePoc", "252" },
            { "OderDelta", "253" },
            { "OderDeltaTurnaroundSignal", "254" },
            { "OderExhaustion", "255" },
            { "OderImbalance", "256" },
            { "OderAbsorption", "257" },
            { "OderBidAskRatio", "258" },
            { "OderCumulativeDelta", "259" },
            { "OderMindestsignaleProKerze", "260" },

            // Parameter zum Gewichten
            { "VolumeParameter", "310" },
            { "DeltaParameter", "320" },
            { "CumulativeDeltaParameter", "340" },
            { "AbsorptionParameter", "350" },
            { "BidAskVolumeRatioParameter", "360" },
            { "ImbalanceParameter", "370" },
            { "ExhaustionParameter", "380" },

            // Delta-Handelsrichtung in unterschiedlichen Zonen
            { "DeltaHandelsrichtungVolumen", "391" },
            { "DeltaHandelsrichtungOutsidePoc", "392" },
            { "DeltaHandelsrichtungImbalance", "393" },
            { "DeltaHandelsrichtungBidAskRatio", "394" },

// Signal Clustering
            { "SignalClusterAktivieren", "601" },
            { "SignalClusterGleicheTypenZaehlen", "602" },
            { "SignalClusterUnique", "603" },
            { "SignalClusterLookbackPeriode", "604" },
            { "SignalClusterMindestanzahl", "605" },
            { "SignalClusterFarbe", "606" },
            { "SignalClusterAbstand", "607" },

            // Supracluster
            { "SupraClusterAktivieren", "651" },
            { "SupraLookbackPeriode", "652" },
            { "SupraMindestanzahl", "653" },
            { "SupraAbstand", "654" },

            // Guards
            { "GuardsAktivieren", "701" },

            // Guard ATR
            { "GuardAtr", "711" },
            { "AtrPeriod", "712" },
            { "AtrEmpfindlichkeit", "713" },
            { "AtrZeitsperreStufe1Sekunden", "714" },

            // Guard Zeit
            { "GuardTime", "721" },
            { "GuardTimeZone", "722" },
            { "GuardTimeReplayOffsetHours", "723" },

            // Guard Sessions
            { "GuardSessionUs", "731" },
            { "GuardSessionUsOffset", "732" },
            { "GuardSessionEuro", "733" },
            { "GuardSessionEuroOffset", "734" },

            // Guard News
            { "GuardNews", "741" },
            { "HighImpactNewsBlock", "742" },
            { "MediumImpactNewsBlock", "743" },
            { "LowImpactNewsBlock", "744" },
            { "PreBlockMinutes", "745" },
            { "PostBlockMinutes", "746" },
            { "MonitoredCountries", "747" },
            { "ApiKey", "748" },

            // Guard Volume
            { "GuardVolume", "751" },
            { "VolumePocSperreAktiviert", "752" },
            { "VolumeVaHighSperreAktiviert", "753" },
            { "VolumeVaLowSperreAktiviert", "754" },
            { "VolumeVwapSperreAktiviert", "755" },
            { "VwapAnzeigen", "758" },
            { "VolumeValueAreaKomplettSperren", "756" },
            { "VolumeGlobalOffsetTicks", "757" },

            // Guard Highlight Y
            { "GuardHighlightY", "761" },
            { "HighlightYColor", "762" },
            { "HighlightYDirection", "763" },

            // Cross-Market Sync
            { "CrossMarketSenderAktivieren", "811" },
            { "CrossMarketEmpfaengerAktivieren", "821" },
            { "CrossMarketZeitfensterAktiv", "831" },
            { "CrossMarketZeitfensterSek", "832" },
            { "CrossMarketKerzenFensterAktivieren", "841" },
            { "CrossMarketAnzahlKerzen", "842" },

            // Debug
            { "DebugLogging", "901" }
        };

        /// <summary>
        /// Bestimmt den Web-Code für eine Property basierend auf Name und Gruppenname
        /// </summary>
        private static string GetWebCodeForProperty(string propertyName, string groupName)
        {
            // Zuerst in unserem direkten Mapping nachsehen
            if (PropertyToWebCodeMapping.TryGetValue(propertyName, out string webCode))
            {
                // A name found in the table wins regardless of its group. The group-based branches
                // below are only consulted for names that are absent from the table.
                return webCode;
            }

            // Für Properties, die nicht im Mapping sind, basierend auf Gruppenname bestimmen
            if (!string.IsNullOrEmpty(groupName))
            {
                // Kanal-spezifische Properties
                if (groupName.Contains("Kanal 2"))
                {
                    // Contains is a case-sensitive substring test, so any group name that includes
                    // "Kanal 2" lands here, and this test runs before the "Kanal 3" test. A
                    // property name outside these cases leaves the switch and ends at the empty
                    // fallback.
                    switch (propertyName)
                    {
                        case "Aktivieren": return "121";
                        case "InnerZone": return "122";
                        case "OuterZone": return "123";
                        case "Period": return "124";
                        case "SlopeTolerancePercent": return "125";
                        case "OnlyTradeInTrend": return "126";
                    }
                }
                else if (groupName.Contains("Kanal 3"))
                {
                    // Uses the same layout as the channel 2 codes, with a tens digit of 3 instead
                    // of 2. For example, Period maps to 134 here and to 124 in the channel 2
                    // branch.
                    switch (propertyName)
                    {
                        case "Aktivieren": return "131";
                        case "InnerZone": return "132";
                        case "OuterZone": return "133";
                        case "Period": return "134";
                        case "SlopeTolerancePercent": return "135";
                        case "OnlyTradeInTrend": return "136";
                    }
                }
            }

            // Fallback, wenn kein spezifischer Code gefunden wurde
            return string.Empty;
        }
    }}
