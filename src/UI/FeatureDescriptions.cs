/*
 * Maps numeric web codes, held as strings, to German help texts for the indicator's settings, and
 * offers three lookups over that one static table. GetDescription turns a missing code into an
 * empty string. GetFormattedDescription builds on it to append the code as a "Web-Code:" suffix.
 * HasDescription only tests whether a key is present. The table is built once, when the class is
 * first used, and all three methods read that same instance.
 */
using System.Collections.Generic;

namespace ATAS_Indikator.UI
{
    /// <summary>
    /// Zentrale Verwaltung aller Feature-Beschreibungen mit Web-Codes
    /// </summary>
    public static class FeatureDescriptions
    {
        /// <summary>
        /// Keys follow the section comments. Each block starts at a round hundred ("100", "200",
        /// "300", "600", "700", "800", "900") for the block text. Codes such as "101", "210" or
        /// "720" head groups, and the remaining codes describe single settings. Numeric order is
        /// not needed ("102" follows "120") because lookup is by hash. A key added twice makes the
        /// initializer's Add throw, so the type initializer fails and every later use of the class
        /// throws TypeInitializationException. The default comparer is ordinal, so "0100" or "100 "
        /// do not match "100".
        /// </summary>
        public static readonly Dictionary<string, string> Descriptions = new Dictionary<string, string>
        {
            // ===== TRADING SIGNALE KANÄLE (100) =====
            { "100", "Drei-Kanal-System basierend auf linearen Regressionskanälen für präzise Trendanalyse und Signalfilterung. Jeder Kanal hat individuelle Einstellungen für verschiedene Zeitebenen." },
            { "101", "Primärer linearer Regressionskanal mit konfigurierbaren inneren und äußeren Zonen für präzise Handelssignale. Bildet die Basis aller Signalfilterungen." },
            { "111", "Definiert den inneren Handelsbereich in Ticks vom Regressionskanal. Negative Werte bewegen die Zone zur Kanalmitte, positive Werte erweitern sie nach außen." },
            { "112", "Bestimmt die äußere Begrenzung des Handelskanals in Ticks. Signale werden nur zwischen innerer und äußerer Zone generiert." },
            { "113", "Anzahl Kerzen für die Regressionsberechnung. Längere Perioden erzeugen stabilere Kanäle, kürzere reagieren schneller auf Preisänderungen." },
            { "114", "Faktor für Kanalbreite basierend auf Standardabweichung. Höhere Werte erzeugen breitere Kanäle mit weniger Berührungen." },
            { "115", "Prozentuale Toleranz zur Unterscheidung zwischen Trend und Range-Markt. Niedrige Werte erkennen bereits geringe Trends als Richtung." },
            { "116", "Blockiert alle Signale in Range-Märkten basierend auf der Steigungstoleranz. Erhöht Signalqualität bei trendenden Märkten deutlich." },
            { "117", "Erlaubt Signale entgegen der Haupttrendrichtung. Nützlich für Reversal-Trading und Scalping-Strategien in volatilen Märkten." },
            { "118", "Temporäre Deaktivierung des Kanals ohne Löschung der Einstellungen. Ermöglicht schnelles Ein-/Ausschalten für Testzwecke." },
            { "119", "Transparenzgrad der Kanal-Füllbereiche in Prozent. Niedrige Werte erhöhen Sichtbarkeit, hohe Werte reduzieren visuelle Überlagerung." },
            { "120", "Zeigt nur gefüllte Kanalbereiche ohne Randlinien. Reduziert visuelle Komplexität bei Multi-Kanal-Setups für klarere Chartdarstellung." },

            { "102", "Sekundärer linearer Regressionskanal mit eigener Periode und Toleranzeinstellungen. Optional aktivierbar für Multi-Timeframe-Analysen und Trendbestätigung." },
            { "121", "Schaltet den zweiten Kanal ein oder aus. Deaktivierte Kanäle werden nicht in Signalfilterungen berücksichtigt." },
            { "122", "Innerer Handelsbereich für Kanal 2 in Ticks. Definiert den primären Signalbereich für mittelfristige Trendanalyse." },
            { "123", "Äußere Begrenzung des Handelskanals 2 in Ticks. Erweitert den Signalbereich für breitere Markterfassung." },
            { "124", "Anzahl Kerzen für Regressionsberechnung des zweiten Kanals. Typischerweise länger als Kanal 1 für übergeordnete Trendanalyse." },
            { "125", "Prozentuale Toleranz für Trend-Range-Unterscheidung des zweiten Kanals. Kann abweichend von Kanal 1 konfiguriert werden." },
            { "126", "Erzwingt Trendbedingung für zweiten Kanal. Signale werden nur bei gleichzeitiger Trendrichtung aller aktiven Kanäle generiert." },

            { "103", "Tertiärer linearer Regressionskanal für langfristige Trendanalyse. Ergänzt die Haupt- und Sekundärkanäle für umfassende Marktbewertung." },
            { "131", "Schaltet den dritten Kanal ein oder aus. Ermöglicht optionale Nutzung für sehr langfristige Trendbestätigung." },
            { "132", "Innerer Handelsbereich für Kanal 3 in Ticks. Fokussiert auf langfristige Trendsignale mit reduzierter Empfindlichkeit." },
            { "133", "Äußere Begrenzung des Handelskanals 3 in Ticks. Erfasst auch schwächere langfristige Signale außerhalb der Kernzone." },
            { "134", "Anzahl Kerzen für Regressionsberechnung des dritten Kanals. Typischerweise längste Periode für übergeordnete Marktrichtung." },
            { "135", "Prozentuale Toleranz für Trend-Range-Unterscheidung des dritten Kanals. Oft höher als kürzere Kanäle für Langzeit-Stabilität." },
            { "136", "Erzwingt Trendbedingung für dritten Kanal. Komplettiert Multi-Kanal-Filterung für höchste Signalqualität." },

            // ===== SIGNALE (200) =====
            { "200", "Umfassendes Signalsystem mit UND/ODER-Logik für verschiedene Marktindikatoren. Kombiniert Volumen-, Delta- und Mikrostruktur-Analysen für robuste Handelssignale." },
            { "201", "Vertikaler Abstand zwischen verschiedenen Signal-Pfeilen in Ticks. Verhindert Überlappung bei mehreren gleichzeitigen Signalen für bessere Lesbarkeit." },
            { "202", "Grundabstand aller Signale zu Kerzenkörpern in Ticks. Optimiert visuelle Klarheit und verhindert Überlagerung von Signalen mit Preisdaten." },
            
            { "210", "Signale die alle gleichzeitig in derselben Kerze auftreten müssen. Erhöht Signalqualität durch mehrfache Bestätigung verschiedener Marktindikatoren." },
            { "211", "Erkennt außergewöhnlich hohes Handelsvolumen als Bestätigungssignal. Muss zusammen mit anderen UND-Signalen in derselben Kerze auftreten." },
            { "212", "Identifiziert Kerzen mit maximalem Volumen im Docht statt Kerzenkörper. Zeigt Absorption oder Erschöpfung an kritischen Preisniveaus an." },
            { "213", "Überwacht signifikante Bid/Ask-Delta-Werte als Indikator für institutionelle Aktivität. Schwellenwerte sind adaptiv oder fest konfigurierbar." },
            { "214", "Erkennt Umschwünge im Orderflow durch Delta-Richtungswechsel. Signalisiert potenzielle Trendwenden bei kritischen Preisniveaus." },
            { "215", "Detektiert Erschöpfungssignale durch Volumen-Ungleichgewichte zwischen Kerzenhälften. Zeigt nachlassende Kaufkraft oder Verkaufsdruck an." },
            { "216", "Analysiert Bid/Ask-Ungleichgewichte zur Erkennung von Marktdruck. Adaptive Schwellenwerte basieren auf historischen Imbalance-Mustern." },
            { "217", "Identifiziert Preisniveaus mit starker Absorption durch große Akteure. Überlegenheitsprozent bestimmt die Erkennungsempfindlichkeit." },
            { "218", "Überwacht das Verhältnis von Kauf- zu Verkaufsvolumen. Extreme Verhältnisse signalisieren potenzielle Trendwenden oder Fortsetzungen." },
            { "219", "Summiert Delta-Werte über konfigurierbare Perioden. Reset bei Richtungswechsel verhindert falsche Signalakkumulation." },

            { "250", "Signale die einzeln oder kombiniert auftreten können. Flexiblere Signalgenerierung mit konfigurierbarer Mindestanzahl gleichzeitiger Signale." },
            { "251", "Eigenständiges Volumen-Signal ohne Abhängigkeit von anderen Indikatoren. Flexiblere Signalgenerierung als UND-Variante mit gleicher Erkennungslogik." },
            { "252", "Unabhängige POC-Analyse für schnellere Signalreaktion. Identische Erkennungslogik wie UND-Version ohne Kombinationsanforderung." },
            { "253", "Standalone Delta-Analyse mit anpassbaren Schwellenwerten. Ermöglicht reine Orderflow-basierte Handelsentscheidungen ohne weitere Bestätigung." },
            { "254", "Eigenständige Erkennung von Delta-Umschwüngen. Schnellere Signalgenerierung für zeitkritische Handelsentscheidungen." },
            { "255", "Unabhängige Erschöpfungsanalyse ohne Kombinationslogik. Direkte Signalgenerierung bei Volumen-Ungleichgewichten zwischen Kerzenhälften." },
            { "256", "Standalone Imbalance-Detektion mit adaptiven Schwellenwerten. Ermöglicht reine Mikrostruktur-basierte Handelssignale." },
            { "257", "Eigenständige Absorption-Analyse für institutionelle Aktivitätserkennung. Flexible Konfiguration ohne Abhängigkeit von anderen Signaltypen." },
            { "258", "Unabhängige Ratio-Analyse für Marktdruck-Bewertung. Schnelle Reaktion auf Bid/Ask-Ungleichgewichte ohne Kombinationslogik." },
            { "259", "Standalone kumulative Delta-Analyse. Eigenständige Trendstärke-Bewertung ohne Abhängigkeit von anderen Signalquellen." },

            { "260", "Bestimmt die erforderliche Anzahl gleichzeitiger ODER-Signale. Höhere Werte erhöhen Signalqualität, reduzieren aber Häufigkeit." },

            // ===== SIGNAL SETTINGS (300) =====
            { "300", "Detaillierte Konfiguration aller Signalerkennungsalgorithmen. Ermöglicht Feinabstimmung für verschiedene Marktbedingungen und Handelsstile." },
            
            { "310", "Umfassende Einstellungen für volumenbasierte Signalgenerierung. Anpassung an verschiedene Instrumente und Marktphasen möglich." },
            { "311", "Benutzerdefinierte Bezeichnung für Volumen-Signale. Ermöglicht individuelle Benennung für verschiedene Strategiekonfigurationen." },
            { "312", "Anzahl historischer Kerzen für Volumen-Durchschnittsberechnung. Größere Werte glätten Schwellenwerte, kleinere reagieren sensitiver auf Änderungen." },
            { "313", "Multiplikator für Durchschnittsvolumen zur Signalschwelle. Höhere Faktoren reduzieren Signalhäufigkeit, erhöhen aber Signifikanz der erkannten Ereignisse." },
            { "314", "Bestimmt Kerzenbereich für Volumen-Analyse. Verschiedene Positionen erkennen unterschiedliche Marktdynamiken wie Docht- oder Körpervolumen." },
            
            { "320", "Erweiterte Einstellungen für Delta-basierte Signale. Adaptive und feste Schwellenwerte für verschiedene Volatilitätsphasen verfügbar." },
            { "321", "Benutzerdefinierte Bezeichnung für Delta-Signale. Ermöglicht klare Identifikation verschiedener Delta-Strategiekonfigurationen." },
            { "322", "Mindest-Delta-Wert für Signalgenerierung. Adaptive Berechnung passt Schwelle an aktuelle Marktvolatilität und historische Delta-Verteilung an." },
            { "323", "Anzahl Kerzen für adaptive Schwellenwertberechnung. Längere Perioden glätten Anpassungen, kürzere reagieren schneller auf Marktänderungen." },
            { "324", "Faktor für adaptive Delta-Schwelle. Höhere Werte erfordern extremere Delta-Werte für Signalgenerierung und reduzieren Fehlsignale." },
            { "325", "Aktiviert adaptive Schwellenwertberechnung basierend auf historischen Delta-Mustern. Verbessert Signalqualität in verschiedenen Marktphasen." },
            
            { "330", "Erkennt Widersprüche zwischen Preisentwicklung und Delta-Richtung. Signalisiert potenzielle Trendwenden durch institutionelle Gegenbewegungen im Orderflow." },
            { "331", "Schaltet Delta-Divergenz-Erkennung ein oder aus. Komplexer Algorithmus für erfahrene Trader mit vertieften Orderflow-Kenntnissen." },
            { "332", "Bestimmt Lookback-Periode für Divergenz-Berechnung. Hohe Empfindlichkeit erkennt kurze Divergenzen, niedrige fokussiert auf nachhaltige Muster." },
            { "333", "Sperrt normale Signale bei erkannter Divergenz. Verhindert Signale entgegen der durch Divergenz angezeigten wahrscheinlichen Marktrichtung." },
            { "334", "Generiert Signal in Divergenz-Richtung statt ursprünglicher Signalrichtung. Ermöglicht direktes Reversal-Trading basierend auf Orderflow-Widersprüchen." },
            { "335", "Ignoriert Kanal-Richtungsfilter bei Divergenz-Signalen. Erlaubt Divergenz-basiertes Trading auch gegen primäre Kanalrichtung." },
            
            { "340", "Einstellungen für kumulative Delta-Analyse über mehrere Kerzen. Erkennt anhaltenden Orderflow-Druck und langfristige Trendstärke." },
            { "341", "Benutzerdefinierte Bezeichnung für kumulative Delta-Signale. Vereinfacht Identifikation in Multi-Signal-Strategien." },
            { "342", "Kumulierter Delta-Wert für Signalauslösung. Höhere Schwellen erfordern nachhaltigeren Orderflow-Druck für Signalgenerierung." },
            { "343", "Maximale Anzahl Kerzen für Delta-Akkumulation. Begrenzt unrealistische Ansammlung über zu lange Zeiträume." },
            { "344", "Setzt kumulative Summe bei Delta-Richtungsänderung zurück. Verhindert falsche Akkumulation über verschiedene Marktphasen hinweg." },
            
            { "350", "Detaillierte Einstellungen für Absorption-Erkennung an kritischen Preisniveaus. Identifiziert institutionelle Aktivität und Unterstützung/Widerstand." },
            { "351", "Benutzerdefinierte Bezeichnung für Absorption-Signale. Ermöglicht klare Strategiekennzeichnung bei komplexen Multi-Signal-Setups." },
            { "352", "Mindestüberlegenheit einer Marktseite für Absorption-Signal. Höhere Prozentsätze erkennen nur extreme Ungleichgewichte." },
            { "353", "Aktiviert adaptive Schwellenwertberechnung für Absorption. Berücksichtigt historische Absorptionsmuster für verbesserte Genauigkeit." },
            { "354", "Anzahl Kerzen für adaptive Absorption-Schwelle. Längere Perioden stabilisieren Schwellenwerte bei volatilen Marktbedingungen." },
            
            { "360", "Einstellungen für Bid/Ask-Verhältnis-Analyse. Erkennt Ungleichgewichte zwischen Kauf- und Verkaufsinteresse im Orderbuch." },
            { "361", "Benutzerdefinierte Bezeichnung für Ratio-Signale. Vereinfacht Signalidentifikation in komplexen Trading-Strategien." },
            { "362", "Mindest-Ratio für Signalgenerierung. Extreme Verhältnisse zeigen starken einseitigen Marktdruck an." },
            { "363", "Historische Periode für Ratio-Durchschnittsberechnung. Optimiert Erkennungsempfindlichkeit basierend auf typischen Marktverhältnissen." },
            
            { "370", "Umfassende Einstellungen für Orderbook-Ungleichgewichtsanalyse. Erkennt temporäre Liquiditätslücken und Marktdrucksituationen." },
            { "371", "Benutzerdefinierte Bezeichnung für Imbalance-Signale. Ermöglicht präzise Strategiekennzeichnung bei Multi-Indikator-Ansätzen." },
            { "372", "Historische Periode für Imbalance-Durchschnittsberechnung. Optimiert Erkennungsempfindlichkeit basierend auf vergangenen Marktungleichgewichten." },
            { "373", "Multiplikator für dynamische Imbalance-Schwelle. Höhere Faktoren erfordern extremere Ungleichgewichte für Signalgenerierung." },
            { "374", "Aktiviert adaptive Schwellenwertberechnung für Imbalance. Passt Erkennungsempfindlichkeit an aktuelle Marktcharakteristika an." },
            
            { "380", "Spezielle Einstellungen für Erschöpfungsignals durch Volumen-Asymmetrie. Erkennt nachlassende Trendstärke vor potentiellen Wendepunkten." },
            { "381", "Benutzerdefinierte Bezeichnung für Exhaustion-Signale. Vereinfacht Signalmanagement in komplexen Trading-Systemen." },
            { "382", "Mindestunterschied zwischen Kerzenhälften für Erschöpfungssignal. Prozentuale Angabe ermöglicht relative Bewertung verschiedener Marktphasen." },
            { "383", "Aktiviert adaptive Schwellenwertberechnung für Exhaustion. Berücksichtigt historische Volumen-Asymmetrie-Muster für verbesserte Erkennung." },
            { "384", "Anzahl Kerzen für manuelle Exhaustion-Schwelle. Alternative zur automatischen Anpassung für feste Konfigurationen." },
            
            { "390", "Zusätzliche Bestätigung durch Delta-Richtung entsprechend der Signalrichtung. Long-Signale benötigen positives, Short-Signale negatives Delta." },
            { "391", "Aktiviert Delta-Richtungsprüfung für Volumen-Signale. Erfordert übereinstimmende Delta-Richtung für erhöhte Signalzuverlässigkeit." },
            { "392", "Aktiviert Delta-Richtungsprüfung für Outside-POC-Signale. Kombiniert POC-Analyse mit Orderflow-Richtungsbestätigung." },
            { "393", "Aktiviert Delta-Richtungsprüfung für Imbalance-Signale. Verstärkt Ungleichgewichtssignale durch Delta-Richtungskongruenz." },
            { "394", "Aktiviert Delta-Richtungsprüfung für Ratio-Signale. Kombiniert Ratio-Analyse mit Delta-Flusrichtung für robustere Signale." },

            // ===== SIGNAL CLUSTERING (600) =====
            { "600", "Erkennt und markiert Bereiche mit gehäuften Signalen verschiedener Typen. Verstärkt Signalqualität durch Konvergenz mehrerer unabhängiger Indikatoren." },
            { "601", "Master-Schalter für Cluster-Erkennung. Ermöglicht Aktivierung des erweiterten Multi-Signal-Analysesystems." },
            { "602", "Bestimmt ob identische Signaltypen mehrfach gezählt werden. Deaktivierung erfordert Signal-Diversität für robustere Cluster-Identifikation." },
            { "603", "Verhindert Mehrfachverwendung von Signalen in verschiedenen Clustern. Erhöht Cluster-Exklusivität und vermeidet Signal-Überlappungen." },
            { "604", "Anzahl zurückliegender Kerzen für Cluster-Suche. Größere Fenster erkennen weitverteilte Cluster, kleinere fokussieren auf enge Signal-Häufungen." },
            { "605", "Erforderliche Signalanzahl für Cluster-Erkennung. Höhere Werte reduzieren Cluster-Häufigkeit, erhöhen aber deren Signifikanz deutlich." },
            { "606", "Farbkodierung für erkannte Signal-Cluster. Unterscheidet Cluster visuell von Einzelsignalen für schnelle Identifikation hochwertiger Handelszonen." },
            { "607", "Vertikaler Abstand von Cluster-Markierungen zu anderen Signalen. Verhindert visuelle Konflikte und erhöht Erkennbarkeit der Cluster-Indikatoren." },
            
            { "650", "Erweiterte Cluster-Erkennung für Meta-Signale basierend auf bereits erkannten Signal-Clustern. Identifiziert Bereiche mit gehäuften Cluster-Vorkommen für höchste Signalqualität." },
            { "651", "Master-Schalter für Meta-Cluster-Erkennung. Aktiviert zweistufige Cluster-Analyse für Premium-Handelszonen mit mehrfacher Cluster-Konvergenz." },
            { "652", "Anzahl zurückliegender Kerzen für Supra-Cluster-Suche. Definiert Suchbereich für Meta-Cluster-Bildung aus vorhandenen Signal-Clustern." },
            { "653", "Erforderliche Anzahl regulärer Cluster für Supra-Cluster-Erkennung. Höhere Werte erzeugen seltenere aber extrem hochwertige Meta-Signale." },
            { "654", "Maximaler Abstand zwischen Clustern für Supra-Cluster-Bildung in Ticks. Bestimmt räumliche Toleranz für Meta-Cluster-Aggregation." },

            // ===== TRADING GUARDS (700) =====
            { "700", "Umfassendes Schutzsystem gegen Trading in ungünstigen Marktbedingungen. Multiple Sperrtypen für intelligentes Risikomanagement und Kapitalschutz." },
            { "701", "Master-Schalter für alle Guard-Funktionen. Ermöglicht schnelle Deaktivierung aller Sperren ohne Verlust der individuellen Konfigurationen." },
            
            { "710", "Blockiert Trading bei extremer Marktvolatilität basierend auf Average True Range Anstiegen. Schützt vor unvorhersehbaren Preisbewegungen während Marktschocks." },
            { "711", "Schaltet Volatilitäts-basierte Handelssperre ein oder aus. Besonders wichtig während Nachrichtenereignissen, Marktöffnungen und Flash-Crash-Situationen." },
            { "712", "Anzahl Kerzen für ATR-Berechnung. Kürzere Perioden reagieren schneller auf Volatilitätsänderungen, längere bieten stabilere Durchschnittswerte." },
            { "713", "Prozentualer ATR-Anstieg für Sperrauslösung. Hohe Empfindlichkeit reagiert auf kleine Änderungen, niedrige nur auf extreme Volatilitätsspitzen." },
            { "714", "Sperrdauer in Sekunden nach ATR-Trigger. Längere Sperren bieten mehr Schutz, kürzere reduzieren verpasste Handelsgelegenheiten." },
            
            { "720", "Zeitbasierte Handelssperren für verschiedene Marktphasen. Verhindert Trading während unvorhersehbarer oder illiquider Zeitfenster." },
            { "721", "Master-Schalter für alle zeitbasierten Sperren. Koordiniert Session-, News- und benutzerdefinierte Zeitfenster-Sperren." },
            { "722", "Zeitbasis für alle zeitbasierten Sperren (Instrument, Lokal, UTC). Wichtig für korrekte Zeitfenster-Berechnung bei internationalen Märkten." },
            { "723", "Stundenversatz für Replay-Tests und Backtesting. Kompensiert Zeitzonenunterschiede bei historischen Datenanalysen." },
            { "724", "Benutzerdefinierte Sperrfenster mit Start- und Endzeiten. Flexible Konfiguration für individuelle Trading-Präferenzen und Marktphasen." },
            
            { "730", "Automatische Sperrung um Börseneröffnungen und -schlüsse. Intelligente Instrumentenerkennung aktiviert nur relevante Sessions." },
            { "731", "Blockiert Trading um US-Börsenzeiten (09:30 und 16:00 EST). Automatische Aktivierung nur bei erkannten US-Instrumenten wie ES, NQ, YM." },
            { "732", "Sperrdauer in Minuten vor/nach US-Session-Events. Konfigurierbare Pufferzeit für Session-Volatilität." },
            { "733", "Blockiert Trading um europäische Börsenzeiten (08:00 und 17:00 CET). Automatische Aktivierung bei DAX, FESX und anderen Euro-Instrumenten." },
            { "734", "Sperrdauer in Minuten vor/nach Euro-Session-Events. Anpassbare Schutzzeit für europäische Marktöffnungen." },
            
            { "740", "Blockiert Trading um wichtige Wirtschaftsnachrichten. Konfigurierbare Impact-Level und Vor-/Nachsperrzeiten schützen vor volatilen News-Reaktionen." },
            { "741", "Schaltet nachrichtenbasierte Handelssperren ein oder aus. Erfordert gültigen API-Schlüssel für Nachrichtendienst." },
            { "742", "Sperrt Trading bei hochrelevanten Nachrichten (Fed-Sitzungen, NFP, etc). Maximaler Schutz vor extremen Marktbewegungen." },
            { "743", "Sperrt Trading bei mittelrelevanten Wirtschaftsdaten. Ausgewogener Schutz mit moderater Trading-Einschränkung." },
            { "744", "Sperrt Trading auch bei geringfügigen Nachrichten. Maximale Vorsicht für besonders risikoaverse Strategien." },
            { "745", "Sperrzeit vor Nachrichtenereignis. Verhindert Trading in der Erwartungsphase vor wichtigen Announcements." },
            { "746", "Sperrzeit nach Nachrichtenereignis. Wartet Marktberuhigung nach initialer Reaktion ab." },
            { "747", "Kommagetrennte Länderliste für News-Überwachung. Fokussiert auf relevante Wirtschaftsräume für das gehandelte Instrument." },
            { "748", "Authentifizierung für Nachrichtendienst. Erforderlich für Echtzeit-Nachrichtenabruf und automatische Sperrungen." },
            
            { "750", "Sperrt Trading an wichtigen Volumen-Levels der Vortagessession. Verhindert Signale an historisch bedeutsamen Preiszonen." },
            { "751", "Master-Schalter für volumenbasierte Preislevel-Sperren. Aktiviert Schutz vor VPOC, VAH, VAL und VWAP Zonen." },
            { "752", "Blockiert Trading am Volume Point of Control der Vorsession. Verhindert Signale an der Preisebene mit höchstem Handelsvolumen." },
            { "753", "Blockiert Trading am Value Area High der Vorsession. Sperrt obere Grenze des 70-Prozent-Volumenbereichs." },
            { "754", "Blockiert Trading am Value Area Low der Vorsession. Sperrt untere Grenze des 70-Prozent-Volumenbereichs." },
            { "755", "Blockiert Trading am Volume Weighted Average Price. Verhindert Signale am volumengewichteten Durchschnittspreis der Vorsession." },
            { "756", "Blockiert gesamten Bereich zwischen VAH und VAL. Umfassendste Volumen-basierte Sperrung für maximalen Schutz." },
            { "757", "Zusätzlicher Toleranzbereich um alle Volumen-Level in Ticks. Erweitert Sperrzonen für Puffer um kritische Preisbereiche." },
            
            { "760", "Blockiert Trading beim Einlauf in farbmarkierte Preiszonen. Eintrittsrichtung und Zonenfarbe konfigurierbar für flexible Risikomanagement-Strategien." },
            { "761", "Schaltet Drawing-Objects-basierte Preiszonen-Sperre ein. Überwacht horizontale Kanäle mit spezifischer Farbkodierung." },
            { "762", "Farbdefinition für überwachte Highlight-Y Zonen. Nur Kanäle mit exakt dieser Farbe lösen Handelssperren aus." },
            { "763", "Bestimmt Sperrauslösung nach Eintrittsrichtung (von oben, unten, beide). Ermöglicht richtungsabhängige Sperr-Strategien." },

            // ===== CROSS-MARKET (800) =====
            { "800", "Ermöglicht Signal-Synchronisation zwischen verschiedenen Chart-Instanzen. Koordiniert Multi-Timeframe und Multi-Instrument Strategien über internen Bus." },
            { "810", "Sendet Handelssignale an andere Chart-Instanzen über internen Bus. Ermöglicht Master-Chart-Kontrolle für synchronisierte Multi-Chart-Strategien." },
            { "811", "Schaltet Signal-Übertragung an andere Charts ein. Transformiert Chart in Signal-Broadcaster für Cross-Market-Analysen." },
            
            { "820", "Empfängt und verarbeitet Signale von Sender-Instanzen. Zeitfenster und Kerzenfenster bestimmen Gültigkeitsdauer empfangener Signale." },
            { "821", "Schaltet Signal-Empfang von anderen Charts ein. Transformiert Chart in Signal-Subscriber für Multi-Chart-Koordination." },
            { "830", "Zeitbasierte Signal-Gültigkeit für Cross-Market-Empfänger. Bestimmt wie lange empfangene Signale im Zielsystem aktiv bleiben." },
            { "831", "Aktiviert zeitbasierte Signal-Synchronisation. Alternative zu kerzenbasierter Synchronisation für zeitkritische Strategien." },
            { "832", "Maximale Gültigkeitsdauer empfangener Signale in Sekunden. Verhindert veraltete Signal-Übertragungen bei zeitverzögerten Multi-Chart-Setups." },
            { "840", "Kerzenbasierte Signal-Gültigkeit für Cross-Market-Empfänger. Alternative zu zeitbasierter Synchronisation für Timeframe-unabhängige Koordination." },
            { "841", "Aktiviert kerzenbasierte Signal-Synchronisation. Besonders geeignet für Multi-Timeframe-Strategien mit verschiedenen Kerzenintervallen." },
            { "842", "Anzahl Kerzen für Signal-Gültigkeit im Empfänger. Kerzenbasierte Alternative zu Zeitfenster für Timeframe-relative Signal-Synchronisation." },

            // ===== SYSTEM (900) =====
            { "900", "Grundlegende Systemeinstellungen für Debugging, Logging und erweiterte Funktionen. Unterstützt Entwicklung und Optimierung von Trading-Strategien." },
            { "901", "Aktiviert detaillierte Protokollierung aller Signalfilterungen und Guard-Aktivitäten. Unverzichtbar für Strategieentwicklung und Fehlerdiagnose." }
        };

        /// <summary>
        /// Holt eine Beschreibung für einen Web-Code
        /// </summary>
        public static string GetDescription(string webCode)
        {
            // TryGetValue does a single hash lookup and fills description only on a hit. A miss
            // yields string.Empty rather than null, so callers can display or concatenate the
            // result without a null check. A null webCode makes TryGetValue throw
            // ArgumentNullException instead of returning empty. Example: "260" returns the text on
            // the required number of simultaneous OR signals, while "999" returns "".
            return Descriptions.TryGetValue(webCode, out var description) ? description : string.Empty;
        }

        /// <summary>
        /// Holt eine formatierte Beschreibung mit Web-Code
        /// </summary>
        public static string GetFormattedDescription(string webCode)
        {
            // Reuses GetDescription, so unknown codes and null keys behave exactly as they do
            // there.
            var description = GetDescription(webCode);
            // An empty lookup result stays empty, so an unknown code never produces a bare
            // "Web-Code:" suffix. Otherwise the code is appended after one space. For "901" the
            // result is the 901 text followed by " Web-Code: 901", the same trailing form used in
            // the Display descriptions of SessionGuardGroup.
            return string.IsNullOrEmpty(description) ? string.Empty : $"{description} Web-Code: {webCode}";
        }

        /// <summary>
        /// Prüft ob eine Beschreibung für den Web-Code existiert
        /// </summary>
        public static bool HasDescription(string webCode)
        {
            // Tests key presence only, without reading the text. A code whose stored text were
            // empty would still report true here while GetFormattedDescription returned empty. A
            // null key throws ArgumentNullException, as in the other two lookups.
            return Descriptions.ContainsKey(webCode);
        }
    }
}
