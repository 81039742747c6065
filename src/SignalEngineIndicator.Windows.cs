using System;
using System.IO;
using ATAS_Indikator.UI;

namespace ATAS_Indikator
{
    // Compiled for net10.0-windows only: the terms dialog is WPF.
    public partial class SignalEngineIndicator
    {
        /// <summary>
        /// Shows the terms dialog at start while the acceptance flag file it writes is missing.
        /// </summary>
        partial void ShowAgbDialogIfNeeded()
        {
            var flagPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ATAS_Analyzer", "agb_accepted.json");
            if (File.Exists(flagPath)) return;
            new AgbDialog().ShowDialog();
        }
    }
}
