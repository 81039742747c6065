/*
 * Shows a modal window for accepting terms and risk notices. The Continue step stays locked until
 * the user has scrolled the text to its end and a 15-second countdown has run out; only then is
 * the accept checkbox enabled. The text is built in code as bold headings, lines and paragraphs
 * inside a TextBlock. On Continue, the acceptance is posted as JSON to a server, and only a
 * successful response writes a local acceptance file and closes the dialog with a true result. On
 * failure the user may continue anyway, which appends a pending record to a local JSON Lines file
 * and closes the dialog with true after about a second.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace ATAS_Indikator.UI
{
    /// <summary>
    /// Interaction logic for AgbDialog.xaml
    /// </summary>
    public partial class AgbDialog : Window
    {
        /// <summary>
        /// Shared by every dialog instance. The 10-second timeout applies to each request, and
        /// going past it surfaces as TaskCanceledException in SendAcceptanceToServerAsync.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(10)
        };

        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so the tick handler can update controls
        /// directly without marshalling.
        /// </summary>
        private readonly DispatcherTimer _countdownTimer;
        /// <summary>
        /// Counts down from 15. The literal 15 in CountdownTimer_Tick must match this start value
        /// so the progress bar value equals the elapsed seconds.
        /// </summary>
        private int _secondsRemaining = 15;
        /// <summary>
        /// Set once when the viewer reaches its end and never cleared, so scrolling back up later
        /// does not lock the checkbox again.
        /// </summary>
        private bool _hasScrolledToBottom = false;
        /// <summary>
        /// Lets ContinueButton_Click ignore a second click while ProcessAcceptanceAsync is still
        /// awaiting the server.
        /// </summary>
        private bool _isProcessing = false;
        
        /// <summary>
        /// Sent unchanged in the server payload, the pending record and the local flag file. It
        /// stays empty unless the caller sets it before showing the window.
        /// </summary>
        public string LicenseKey { get; set; } = string.Empty;
        /// <summary>
        /// Travels with the license key in every record that is posted or written to disk.
        /// </summary>
        public string DeviceFingerprint { get; set; } = string.Empty;
        /// <summary>
        /// Base address for the request; "/agb/accept" is appended to it, so the default targets
        /// port 8001 on the local machine.
        /// </summary>
        public string ServerUrl { get; set; } = "http://localhost:8001";

        public AgbDialog()
        {
            // InitializeComponent must run first so the named XAML controls exist. The timer is
            // only created here and does not start until Window_Loaded.
            InitializeComponent();
            
            // Setup countdown timer
            _countdownTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            _countdownTimer.Tick += CountdownTimer_Tick;
        }

        /// <summary>
        /// Fills the terms text, shows the initial status and starts the countdown, so the 15
        /// seconds count from this point rather than from construction.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Build AGB content in the TextBlock
            PopulateAgbContent();
            
            // Update status display
            UpdateStatusDisplay();
            
            // Start countdown timer
            _countdownTimer.Start();
        }

        private void CountdownTimer_Tick(object sender, EventArgs e)
        {
            // Each one-second tick lowers the counter by one and advances the bar. For example,
            // after 3 ticks _secondsRemaining is 12 and the bar value is 3; after 15 ticks both
            // conditions for the countdown are met.
            if (_secondsRemaining > 0)
            {
                _secondsRemaining--;
                CountdownProgressBar.Value = 15 - _secondsRemaining;
                UpdateStatusDisplay();
                // Re-checked on every tick because the countdown may finish after the user has
                // already scrolled to the end.
                CheckRequirementsAndEnableCheckbox();
            }
            
            // Kept separate from the decrement branch so the timer stops on the same tick that
            // brings the counter to 0, and no later tick changes state.
            if (_secondsRemaining <= 0)
            {
                _countdownTimer.Stop();
            }
        }

        /// <summary>
        /// Rebuilds the whole status line from both conditions on every call. The text turns green
        /// only when the scroll and countdown conditions both hold, otherwise dark orange.
        /// </summary>
        private void UpdateStatusDisplay()
        {
            // Status for scroll completion
            string scrollStatus = _hasScrolledToBottom ? "✓ Bis zum Ende gescrollt" : "• Bitte bis zum Ende scrollen";
            
            // Status for countdown
            string countdownStatus = _secondsRemaining <= 0 ? "✓ Wartezeit erfüllt" : $"• Wartezeit: {_secondsRemaining}s";
            
            // Combine statuses
            StatusTextBlock.Text = scrollStatus + "  |  " + countdownStatus;
            
            // Change color based on requirements
            if (_hasScrolledToBottom && _secondsRemaining <= 0)
            {
                StatusTextBlock.Foreground = Brushes.Green;
            }
            else
            {
                StatusTextBlock.Foreground = Brushes.DarkOrange;
            }
        }

        private void CheckRequirementsAndEnableCheckbox()
        {
            // Both conditions are required, and either handler may be the one that completes them,
            // so ScrollChanged and the tick handler both call this.
            bool requirementsMet = _hasScrolledToBottom && _secondsRemaining <= 0;
            AcceptCheckBox.IsEnabled = requirementsMet;
        }

        private void AgbScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            
            // Check if scrolled to bottom (with small buffer)
            if (scrollViewer.VerticalOffset + scrollViewer.ViewportHeight >= 
                scrollViewer.ExtentHeight - 2 && !_hasScrolledToBottom)
            {
                // The end counts as reached when the viewport's bottom edge lies within 2 units of
                // the full content height. For example, extent 1000, viewport 300 and offset 698
                // give 998 >= 998. The flag test limits the updates to the first time.
                // ScrollChanged is also raised when the extent or viewport size changes, so text
                // shorter than the viewport passes this check without any scrolling.
                _hasScrolledToBottom = true;
                UpdateStatusDisplay();
                CheckRequirementsAndEnableCheckbox();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Warns that acceptance is required and offers to quit. Yes shuts down the whole
            // application; No leaves it running but still closes this dialog.
            var result = MessageBox.Show(
                "WICHTIGER HINWEIS:\n\n" +
                "Sie müssen den AGB und Risikohinweisen zustimmen, um die Software nutzen zu können.\n\n" +
                "Beim nächsten Start wird dieser Dialog erneut angezeigt.\n\n" +
                "Möchten Sie das Programm jetzt beenden?",
                "Zustimmung erforderlich",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                Application.Current.Shutdown();
            }
            
            // Reached on both answers. A false DialogResult tells a caller using ShowDialog that
            // the terms were not accepted.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Submits only if the checkbox is enabled (both conditions met) and ticked;
        /// GetValueOrDefault treats a null check state as not ticked. _isProcessing is set before
        /// ProcessAcceptanceAsync reaches its first await, so a click arriving while the request is
        /// pending returns early.
        /// </summary>
        private async void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // Verify requirements
            if (!AcceptCheckBox.IsEnabled || !AcceptCheckBox.IsChecked.GetValueOrDefault())
            {
                MessageBox.Show(
                    "Bitte bestätigen Sie zuerst, dass Sie die AGB und Risikohinweise gelesen und akzeptiert haben.",
                    "Zustimmung erforderlich",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                // Nothing changes state here; the user can tick the box and click again.
                return;
            }

            // Prevent multiple submissions
            if (_isProcessing) return;
            
            // Process acceptance
            await ProcessAcceptanceAsync();
        }

        // Methods to build the AGB text programmatically
        private void AddHeading(string text)
        {
            // A heading is a bold 14-point Run followed by a single line break, so the section
            // text starts directly beneath it.
            var heading = new Run(text) { FontWeight = FontWeights.Bold, FontSize = 14 };
            AgbTextBlock.Inlines.Add(heading);
            AgbTextBlock.Inlines.Add(new LineBreak());
        }

        private void AddParagraph(string text)
        {
            // Two line breaks leave a blank line after the paragraph, separating it from the next
            // heading.
            AgbTextBlock.Inlines.Add(new Run(text));
            AgbTextBlock.Inlines.Add(new LineBreak());
            AgbTextBlock.Inlines.Add(new LineBreak());
        }

        private void AddLine(string text)
        {
            // Uses one break and no blank line, for consecutive list items. A section's last item
            // goes through AddParagraph instead, to close the list with a blank line.
            AgbTextBlock.Inlines.Add(new Run(text));
            AgbTextBlock.Inlines.Add(new LineBreak());
        }

        private void PopulateAgbContent()
        {
            try
            {
                // Clearing first makes the method repeatable: a second call replaces the text
                // instead of appending a duplicate. Inline order follows call order, so the
                // sections appear in the sequence below.
                AgbTextBlock.Inlines.Clear();
                
                // Risikohinweise-Header
                AddHeading("RECHTLICHER STATUS DES SUPRABOT ANALYZER");

                // Kernaussage 1
                AddParagraph(
                    "Der SupraBot Analyzer ist eine Software, die ausschließlich als technisches Analyse- und Simulationswerkzeug dient. " +
                    "Er trifft keine eigenen Handelsentscheidungen und ersetzt in keiner Weise die individuelle Marktbeurteilung des Nutzers.");

                // Verantwortung des Nutzers
                AddHeading("ANWENDERVERANTWORTUNG");
                AddParagraph(
                    "Alle Strategien, Parameter und Regeln werden vollständig vom Anwender selbst festgelegt. " +
                    "Der Analyzer verarbeitet diese Vorgaben und stellt darauf basierende visuelle Marker, Analysen und Strukturen im Chart dar. " +
                    "Die Nutzung und Interpretation der angezeigten Daten erfolgt ausschließlich in der Eigenverantwortung des Anwenders.");

                // Allgemeine Marktrisiken
                AddHeading("ALLGEMEINE HANDELSRISIKEN");
                AddParagraph(
                    "Wir weisen ausdrücklich darauf hin, dass der Handel mit Finanzinstrumenten grundsätzlich mit erheblichen Risiken verbunden ist. " +
                    "Dies gilt insbesondere für Produkte mit Hebelwirkung wie CFDs, Futures, Optionen oder andere Derivate. " +
                    "Diese Produkte können durch die Hebelwirkung sowohl überproportionale Gewinne als auch schnelle und hohe Verluste verursachen, " +
                    "die das ursprünglich eingesetzte Kapital übersteigen können. Ein Totalverlust des eingesetzten Kapitals ist jederzeit möglich.");

                // Keine Anlageberatung
                AddHeading("KEINE ANLAGEBERATUNG");
                AddParagraph(
                    "Der SupraBot Analyzer stellt keine Anlageberatung, keine Handelsempfehlung und keine Aufforderung zum Kauf oder Verkauf von Finanzinstrumenten dar. " +
                    "Die dargestellten Analysen und Marker dienen ausschließlich zu technischen und edukativen Zwecken. " +
                    "Jede Entscheidung, die auf Basis der mit dem Analyzer gewonnenen Informationen getroffen wird, liegt vollständig in der Verantwortung des Nutzers.");

                // Vorsorgehinweis
                AddHeading("EMPFOHLENE VORSICHTSMAßNAHMEN");
                AddParagraph(
                    "Wir raten ausdrücklich dazu, sich vor dem Handel mit komplexen Finanzinstrumenten über deren Funktionsweise, Chancen und Risiken umfassend zu informieren " +
                    "und gegebenenfalls unabhängige, professionelle Beratung einzuholen. Bitte handeln Sie nur mit Kapital, dessen vollständigen Verlust Sie verkraften können.");

                // § 1 Geltungsbereich und Vertragspartner
                AddHeading("§ 1 Geltungsbereich und Vertragspartner");
                AddParagraph("Diese Allgemeinen Geschäftsbedingungen (AGB) gelten für alle Verträge zwischen Max Mustermann (nachfolgend \"Anbieter\") und dem Kunden über die Bereitstellung der SupraBot-Software sowie zugehörige Dienstleistungen. " +
                    "Abweichende Bedingungen des Kunden werden nicht anerkannt, es sei denn, der Anbieter stimmt ihrer Geltung ausdrücklich schriftlich zu. " +
                    "Diese AGB gelten auch für alle künftigen Geschäftsbeziehungen, auch wenn sie nicht nochmals ausdrücklich vereinbart werden.");

                // § 2 Vertragsgegenstand und Leistungsbeschreibung
                AddHeading("§ 2 Vertragsgegenstand und Leistungsbeschreibung");
                // The intro line and the feature items use AddLine so they stay grouped; the
                // section's closing sentence below is a paragraph.
                AddLine("SupraBot ist eine algorithmische Analyse-Software, die ausschließlich für die Handelsplattform ATAS (Advanced Training & Analysis Software) entwickelt wurde. Die Software bietet:");
                AddLine("Vollautomatisiertes, algorithmisches Analysesystem");
                AddLine("PriceAction Stop-Loss mit intelligentem Trailing");
                AddLine("Dynamischen Take Profit mit Marktanpassung");
                AddLine("Chartbasierter Pullback-Scanner");
                AddLine("Cross-Market Analyse und Cluster-Intelligenz");
                AddLine("Echtzeit-Marktüberwachung und Risikomanagement");
                AddParagraph("Die Software ist als Lizenzprodukt konzipiert und erfordert eine funktionierende ATAS-Installation sowie entsprechende Marktdatenverbindungen des Kunden.");

                // § 3 Lizenzvertrag und Nutzungsrechte
                AddHeading("§ 3 Lizenzvertrag und Nutzungsrechte");
                AddLine("Der Kunde erwirbt ein einfaches, nicht ausschließliches, nicht übertragbares Nutzungsrecht an der SupraBot-Software. Das Nutzungsrecht ist zeitlich begrenzt entsprechend der gewählten Lizenzlaufzeit.");
                AddLine("Zulässige Nutzung:");
                AddLine("Installation und Nutzung auf einem Computer des Kunden");
                AddLine("Erstellung von Sicherungskopien für den eigenen Gebrauch");
                AddLine("Nutzung ausschließlich für eigene Analyse-Aktivitäten");
                AddLine("Unzulässige Nutzung:");
                AddLine("Reverse Engineering, Dekompilierung oder Deassemblierung");
                AddLine("Weitergabe, Vermietung oder Lizenzierung an Dritte");
                AddLine("Kommerzielle Nutzung für Dritte oder Fondsverwaltung ohne separate Vereinbarung");
                // The last item of the list uses AddParagraph so a blank line follows before the
                // next heading.
                AddParagraph("Umgehung von Sicherheits- oder Aktivierungsmechanismen");

                // § 4 Systemvoraussetzungen und Kompatibilität
                AddHeading("§ 4 Systemvoraussetzungen und Kompatibilität");
                AddLine("Für die ordnungsgemäße Funktion von SupraBot sind folgende Voraussetzungen erforderlich:");
                AddLine("Gültige ATAS-Lizenz und aktuelle ATAS-Installation");
                AddLine("Stabile Internetverbindung mit geringer Latenz");
                AddLine("Zugang zu Echtzeit-Marktdaten über zertifizierte Broker");
                AddLine("Windows-basiertes System (Mindestanforderungen werden separat kommuniziert)");
                AddParagraph("Der Kunde ist selbst verantwortlich für die Bereitstellung und Aufrechterhaltung dieser Systemvoraussetzungen. " +
                    "Ausfälle oder Probleme aufgrund unzureichender Systemvoraussetzungen fallen nicht in den Verantwortungsbereich des Anbieters.");

                // § 5 RISIKOHINWEISE UND HAFTUNGSAUSSCHLUSS
                AddHeading("§ 5 RISIKOHINWEISE UND HAFTUNGSAUSSCHLUSS");
                AddLine("WICHTIGE RISIKOAUFKLÄRUNG - BITTE AUFMERKSAM LESEN");
                AddLine("Der Handel mit Finanzinstrumenten ist mit erheblichen Risiken verbunden:");
                AddLine("TOTALVERLUSTRISIKO: Sie können Ihr gesamtes investiertes Kapital verlieren");
                AddLine("KEINE GEWINNGARANTIE: Vergangene Ergebnisse sind keine Garantie für zukünftige Gewinne");
                AddLine("MARKTRISIKEN: Volatile Märkte können zu unvorhergesehenen Verlusten führen");
                AddLine("TECHNISCHE RISIKEN: Systemausfälle können zu Verlusten führen");
                AddLine("LEVERAGE-RISIKO: Hebelprodukte verstärken sowohl Gewinne als auch Verluste");
                AddLine("Haftungsausschluss: Der Anbieter übernimmt keinerlei Haftung für:");
                AddLine("Verluste aus Analyse-Aktivitäten jeder Art");
                AddLine("Fehlentscheidungen oder fehlerhafte Analysepunkte der Software");
                AddLine("Technische Ausfälle, Verbindungsabbrüche oder Latenzprobleme");
                AddLine("Unvollständige oder verzögerte Marktdaten");
                // Ends the liability list with a blank line, in the same way as the earlier lists.
                AddParagraph("Broker-spezifische Probleme oder Execution-Fehler");

                // § 6 Gewährleistung und Support
                AddHeading("§ 6 Gewährleistung und Support");
                AddParagraph("Der Anbieter gewährleistet, dass die Software bei ordnungsgemäßer Installation und unter Einhaltung der Systemvoraussetzungen grundsätzlich funktionsfähig ist. Support-Leistungen: Technischer Support für Installation und Grundkonfiguration, Bereitstellung von Updates und Bugfixes nach Ermessen des Anbieters, Dokumentation und Nutzungsanleitungen. Ausgeschlossen sind Gewährleistungsansprüche bei unsachgemäßer Nutzung, Modifikation der Software oder Nichteinhaltung der Systemvoraussetzungen.");

                // § 7 Preise und Zahlungsbedingungen
                AddHeading("§ 7 Preise und Zahlungsbedingungen");
                AddParagraph("Die Preise für SupraBot-Lizenzen ergeben sich aus der jeweils aktuellen Preisliste und sind vor Leistungsbeginn vollständig zu entrichten. Zahlungsmodalitäten: Zahlung erfolgt über autorisierte Zahlungsdienstleister; Lizenz wird erst nach vollständigem Zahlungseingang aktiviert; Bei Zahlungsverzug kann die Lizenz temporär deaktiviert werden; Alle Preise verstehen sich inklusive der gesetzlichen Mehrwertsteuer.");

                // § 8 Laufzeit und Kündigung
                AddHeading("§ 8 Laufzeit und Kündigung");
                AddParagraph("Lizenzlaufzeit: Die Lizenz wird für den vereinbarten Zeitraum erteilt (z.B. 1 Monat, 3 Monate, 1 Jahr oder auf Dauer) und ist hardwaregebunden für ein Gerät. Die Lizenz kann auf Anfrage auf ein anderes Gerät übertragen werden. Kündigung durch den Kunden: Jederzeit zum Ende der Lizenzlaufzeit möglich. Eine vorzeitige Kündigung führt nicht zur Rückerstattung bereits gezahlter Lizenzgebühren. Kündigung durch den Anbieter: Bei Verletzung dieser AGB, insbesondere bei unerlaubter Weitergabe der Software, Zahlungsverzug von mehr als 14 Tagen oder Missbrauch/rechtswidriger Nutzung.");

                // § 9 WIDERRUFSRECHT UND RÜCKERSTATTUNGSRICHTLINIEN
                AddHeading("§ 9 WIDERRUFSRECHT UND RÜCKERSTATTUNGSRICHTLINIEN");
                AddParagraph("Widerrufsrecht: Sie haben das Recht, binnen vierzehn Tagen ohne Angabe von Gründen diesen Vertrag zu widerrufen. Die Widerrufsfrist beträgt vierzehn Tage ab dem Tag des Vertragsabschlusses (Kauf der SupraBot-Lizenz). Widerruf an: Max Mustermann - SupraBot, Musterstraße 1, 12345 Musterstadt, Deutschland, E-Mail: support@vendor.example. Zur Wahrung der Frist reicht die rechtzeitige Absendung.");
                AddParagraph("Folgen des Widerrufs: Bei Widerruf erstatten wir alle Zahlungen inkl. Standardlieferkosten binnen 14 Tagen ab Eingang des Widerrufs. Besondere Hinweise: Das Widerrufsrecht erlischt bei digitalen Inhalten, wenn Sie ausdrücklich zustimmen, dass wir vor Ablauf der Widerrufsfrist mit der Ausführung beginnen und Sie Kenntnis vom Verlust des Widerrufsrechts haben, oder wenn die Software heruntergeladen/aktiviert wurde. Mit Kauf und sofortiger Bereitstellung stimmen Sie dem Beginn der Ausführung zu und akzeptieren den Verlust des Widerrufsrechts nach § 356 Abs. 5 BGB.");
                AddParagraph("Alternative: 7-Tage-Testversion – volle Funktionalität, keine Zahlungsdaten, keine automatische Verlängerung. Kulante Rückerstattung in Ausnahmefällen (technische Unmöglichkeit trotz erfüllter Voraussetzungen, fehlerhafter Download, Doppelzahlung, Betrug) – Antrag binnen 14 Tagen, Nachweise erforderlich, Deaktivierung der Lizenz.");

                // § 10 Datenschutz und Datenverarbeitung
                AddHeading("§ 10 Datenschutz und Datenverarbeitung");
                AddParagraph("SupraBot verarbeitet ausschließlich technische Daten, die für die Software-Funktion erforderlich sind. Der Kunde ist selbst verantwortlich für die Einhaltung datenschutzrechtlicher Bestimmungen in Verbindung mit seinen Trading-Aktivitäten.");

                // § 11 Salvatorische Klausel und Änderungen
                AddHeading("§ 11 Salvatorische Klausel und Änderungen");
                AddParagraph("Sollten einzelne Bestimmungen dieser AGB unwirksam sein oder werden, bleibt die Wirksamkeit der übrigen Bestimmungen unberührt. Änderungen der AGB für zukünftige Verträge bleiben vorbehalten; bestehende Verträge werden nur mit ausdrücklicher Zustimmung des Kunden geändert.");

                // § 12 Anwendbares Recht und Gerichtsstand
                AddHeading("§ 12 Anwendbares Recht und Gerichtsstand");
                AddParagraph("Es gilt deutsches Recht unter Ausschluss des UN-Kaufrechts. Ausschließlicher Gerichtsstand ist Nürnberg, Deutschland.");
            }
            catch
            {
            }
        }

        private async Task ProcessAcceptanceAsync()
        {
            // Locks the UI (flag, both controls, wait cursor) before the first await, so nothing
            // can be submitted again while the request runs. On a false result or an exception,
            // HandleAcceptanceError shows its modal prompt inside the try, so the finally block
            // runs only after the user answers it.
            _isProcessing = true;
            ContinueButton.IsEnabled = false;
            AcceptCheckBox.IsEnabled = false;
            Mouse.OverrideCursor = Cursors.Wait;

            StatusTextBlock.Text = "Bestätigung wird übermittelt...";
            StatusTextBlock.Foreground = Brushes.Blue;

            try
            {
                // Send acceptance to server
                var success = await SendAcceptanceToServerAsync();

                if (success)
                {
                    // Save local flag only after successful server confirmation
                    SaveLocalAcceptanceFlag();
                    
                    // Reached only after the server confirmed, so the local flag file above is
                    // never written for a failed submission.
                    StatusTextBlock.Text = "Bestätigung erfolgreich übermittelt!";
                    StatusTextBlock.Foreground = Brushes.Green;
                    
                    // Brief delay to show success message
                    await Task.Delay(1000);
                    
                    // Close dialog with success
                    DialogResult = true;
                    // Setting DialogResult requires the window to have been opened with
                    // ShowDialog; otherwise WPF throws InvalidOperationException.
                    Close();
                }
                else
                {
                    // Covers a non-success status code, a timeout or a network failure, which
                    // SendAcceptanceToServerAsync all reports as false.
                    HandleAcceptanceError("Server-Übermittlung fehlgeschlagen.");
                }
            }
            catch (Exception ex)
            {
                // Catches any other exception thrown while building or sending the request, and
                // shows its message to the user.
                HandleAcceptanceError($"Fehler bei der Übermittlung: {ex.Message}");
            }
            finally
            {
                // Restores the controls on every path. After a Yes in HandleAcceptanceError the
                // window itself is already disabled, so these re-enabled controls stay unusable
                // until it closes.
                _isProcessing = false;
                Mouse.OverrideCursor = null;
                ContinueButton.IsEnabled = true;
                AcceptCheckBox.IsEnabled = true;
            }
        }

        private async Task<bool> SendAcceptanceToServerAsync()
        {
            try
            {
                // The property names of the anonymous type become the JSON keys; the camel-case
                // policy leaves them unchanged because they are already camel case. The timestamp
                // serializes as an ISO 8601 UTC string, and errorMessage is written as an explicit
                // null.
                var payload = new
                {
                    licenseKey = LicenseKey,
                    deviceFingerprint = DeviceFingerprint,
                    timestamp = DateTime.UtcNow,
                    acceptedAgb = true,
                    clientVersion = GetClientVersion(),
                    errorMessage = (string?)null
                };

                var jsonPayload = JsonSerializer.Serialize(payload, new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                });

                using var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                // Any 2xx status counts as accepted, and the response body is never read. The
                // content and the response are both disposed when the method returns.
                using var response = await HttpClient.PostAsync($"{ServerUrl}/agb/accept", content);
                
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (TaskCanceledException)
            {
                // Timeout. The HttpClient timeout surfaces as TaskCanceledException. No pending
                // entry is written here: only a Yes to the offline prompt writes one.
                return false;
            }
            catch (HttpRequestException)
            {
                // Connection and name-resolution failures end here and are reported as a plain
                // false rather than as an exception.
                return false;
            }
            // Other exceptions reach ProcessAcceptanceAsync, which shows their message.
        }

        private async void HandleLocalFallback(string reason)
        {
            // Writes one JSON object per line, so repeated failures pile up as separate records in
            // the same file instead of overwriting each other. The method contains no await, so it
            // finishes synchronously before the caller starts its delay. It uses default
            // serializer options, so names are written exactly as declared.
            try
            {
                // Create fallback entry for later retry
                var fallbackData = new
                {
                    licenseKey = LicenseKey,
                    deviceFingerprint = DeviceFingerprint,
                    timestamp = DateTime.UtcNow,
                    acceptedAgb = true,
                    failureReason = reason
                };

                var fallbackPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "ATAS_Analyzer",
                    "pending_agb.jsonl");

                // CreateDirectory does nothing when the folder already exists, so it only has an
                // effect on first use.
                Directory.CreateDirectory(Path.GetDirectoryName(fallbackPath)!);
                
                var jsonLine = JsonSerializer.Serialize(fallbackData) + Environment.NewLine;
                // AppendAllText creates the file if it is absent and otherwise adds to its end.
                File.AppendAllText(fallbackPath, jsonLine);

                // Replaces the red error text that HandleAcceptanceError set just before.
                StatusTextBlock.Text = "Offline gespeichert - wird später übermittelt.";
                StatusTextBlock.Foreground = Brushes.Orange;
            }
            catch
            {
                // Any IO or permission failure only changes the status text; the dialog still
                // closes with a true result after the caller's delay.
                StatusTextBlock.Text = "Fehler bei lokaler Speicherung.";
                StatusTextBlock.Foreground = Brushes.Red;
            }
        }

        private void HandleAcceptanceError(string message)
        {
            // Shows the error in the status line, then asks whether to continue offline. On No the
            // dialog stays open, and the caller's finally block re-enables the controls so the
            // user can try Continue again.
            StatusTextBlock.Text = $"Fehler: {message}";
            StatusTextBlock.Foreground = Brushes.Red;

            // Offer local fallback
            var result = MessageBox.Show(
                $"{message}\n\n" +
                "Möchten Sie trotzdem fortfahren? Die Zustimmung wird lokal gespeichert und später übermittelt.",
                "Server-Fehler",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                // The window stays disabled until it closes, so Continue cannot submit again
                // during the delay after the finally block re-enables the button.
                IsEnabled = false;
                HandleLocalFallback(message);
                
                // Allow user to continue
                Task.Delay(1000).ContinueWith(_ =>
                {
                    // The continuation runs on a thread-pool thread, so closing is marshalled back
                    // to the UI thread through the Dispatcher; touching DialogResult or Close from
                    // the pool thread would throw.
                    Dispatcher.Invoke(() =>
                    {
                        DialogResult = true;
                        Close();
                    });
                });
            }
        }

        private void SaveLocalAcceptanceFlag()
        {
            try
            {
                // Holds the license key, UTC acceptance time, client version and device
                // fingerprint. Any failure is swallowed, so the dialog still closes as accepted
                // even if no flag gets stored.
                var flagPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "ATAS_Analyzer",
                    "agb_accepted.json");

                // Makes sure the application-data subfolder exists before writing, the same step
                // the pending-record writer takes.
                Directory.CreateDirectory(Path.GetDirectoryName(flagPath)!);
                
                var flagData = new
                {
                    licenseKey = LicenseKey,
                    acceptedAt = DateTime.UtcNow,
                    clientVersion = GetClientVersion(),
                    deviceFingerprint = DeviceFingerprint
                };

                // WriteAllText replaces the whole file, so only the latest acceptance is kept,
                // unlike the appended pending-record file.
                File.WriteAllText(flagPath, JsonSerializer.Serialize(flagData));
            }
            catch
            {
                // Non-critical error
            }
        }

        private string GetClientVersion()
        {
            try
            {
                // GetExecutingAssembly returns the assembly that contains this dialog, not
                // necessarily the program's entry assembly. A missing version, or any exception,
                // yields "Unknown".
                return Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "Unknown";
            }
            catch
            {
                return "Unknown";
            }
        }
    }
}
