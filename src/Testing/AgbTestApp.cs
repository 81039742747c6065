/*
 * Console-driven checks for the AgbDialog and its acceptance flag file, run outside the indicator.
 * TestAgbDialog shows the dialog with fixed test values and, on acceptance, looks for
 * agb_accepted.json in an ATAS_Analyzer folder under the user's ApplicationData. RunStandaloneTest
 * hosts that test in its own WPF Application. TestLocalAgbFlag only reports whether the file
 * exists and prints it, and ClearLocalAgbFlag deletes it so the dialog case can be run again. Each
 * method catches every exception and writes it to the console instead of throwing.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Testing
{
    /// <summary>
    /// Test-Runner für den AGB-Dialog ohne Indikator-Einbindung.
    /// Erlaubt direkten Test des Dialogs und der lokalen AGB-Flag.
    /// </summary>
    public class AgbTestApp
    {
        /// <summary>
        /// Testet den AGB-Dialog direkt.
        /// </summary>
        public static async Task TestAgbDialog()
        {
            // Any exception, including one from building or showing the dialog, is printed with
            // message and stack trace, so the returned task always completes normally and
            // RunStandaloneTest can still shut down.
            try
            {
                Console.WriteLine("=== AGB Dialog Test ===");
                
                // Test-Daten
                string testLicenseKey = "ATAS-TEST-1234-5678-9012";
                string testDeviceFingerprint = "TEST-DEVICE-123";
                string testServerUrl = "http://localhost:8001";
                
                Console.WriteLine($"LicenseKey: {testLicenseKey}");
                Console.WriteLine($"Device: {testDeviceFingerprint}");
                Console.WriteLine($"Server: {testServerUrl}");
                
                // AGB-Dialog erstellen
                var agbDialog = new AgbDialog
                {
                    LicenseKey = testLicenseKey,
                    DeviceFingerprint = testDeviceFingerprint,
                    ServerUrl = testServerUrl
                };
                
                Console.WriteLine("Dialog wird angezeigt...");
                
                // Dialog anzeigen
                var result = agbDialog.ShowDialog();
                
                Console.WriteLine($"Dialog-Ergebnis: {result}");
                
                // Only a result of true counts as acceptance; any other result goes to the
                // declined branch.
                if (result == true)
                {
                    Console.WriteLine("✅ AGB wurden akzeptiert!");
                    
                    // Prüfe lokale Flag
                    var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    // This path is built the same way in TestLocalAgbFlag and ClearLocalAgbFlag,
                    // so all three copies must stay identical.
                    var flagPath = Path.Combine(appDataPath, "ATAS_Analyzer", "agb_accepted.json");
                    
                    if (File.Exists(flagPath))
                    {
                        Console.WriteLine($"✅ Lokale AGB-Flag wurde erstellt!");
                        // The file content is printed raw, with no parsing.
                        var content = await File.ReadAllTextAsync(flagPath);
                        Console.WriteLine($"Flag-Inhalt: {content}");
                    }
                    else
                    {
                        Console.WriteLine("❌ Lokale AGB-Flag nicht gefunden!");
                    }
                }
                else
                {
                    Console.WriteLine("❌ AGB wurden abgelehnt oder Dialog abgebrochen!");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Test-Fehler: {ex.Message}");
                Console.WriteLine($"Stack Trace: {ex.StackTrace}");
            }
        }
        
        /// <summary>
        /// Startet den Dialog-Test in einer eigenen WPF-Anwendung.
        /// </summary>
        public static void RunStandaloneTest()
        {
            try
            {
                // WPF Application benötigt
                var app = new System.Windows.Application();
                
                // The async handler hands control back to the dispatcher while awaiting, so the
                // dialog can run; Shutdown after the test makes Run return.
                app.Startup += async (sender, e) =>
                {
                    await TestAgbDialog();
                    app.Shutdown();
                };
                
                // Run blocks the calling thread until Shutdown. WPF needs an STA thread and allows
                // one Application per AppDomain; otherwise the constructor throws and the outer
                // catch prints it.
                app.Run();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Standalone Test Fehler: {ex.Message}");
            }
        }
        
        /// <summary>
        /// Testet die lokale Datei-Logik.
        /// </summary>
        public static void TestLocalAgbFlag()
        {
            try
            {
                Console.WriteLine("=== AGB Flag Test ===");
                
                var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var flagPath = Path.Combine(appDataPath, "ATAS_Analyzer", "agb_accepted.json");
                
                Console.WriteLine($"Flag-Pfad: {flagPath}");
                
                // Read-only check that never creates or changes the file.
                if (File.Exists(flagPath))
                {
                    Console.WriteLine("✅ AGB-Flag gefunden!");
                    var content = File.ReadAllText(flagPath);
                    Console.WriteLine($"Inhalt: {content}");
                }
                else
                {
                    Console.WriteLine("❌ Keine AGB-Flag gefunden - Dialog würde angezeigt werden.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Flag-Test Fehler: {ex.Message}");
            }
        }
        
        /// <summary>
        /// Löscht die lokale AGB-Flag für erneuten Test.
        /// </summary>
        public static void ClearLocalAgbFlag()
        {
            try
            {
                var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var flagPath = Path.Combine(appDataPath, "ATAS_Analyzer", "agb_accepted.json");
                
                if (File.Exists(flagPath))
                {
                    // After deletion, TestLocalAgbFlag reports the file as missing. Errors such as
                    // denied access are caught below and printed.
                    File.Delete(flagPath);
                    Console.WriteLine("✅ AGB-Flag gelöscht - Dialog wird beim nächsten Start angezeigt.");
                }
                else
                {
                    Console.WriteLine("❌ Keine AGB-Flag zum Löschen gefunden.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Flag-Löschung Fehler: {ex.Message}");
            }
        }
    }
}
