using System;
using System.Windows.Forms;

/// <summary>Entry point. Handles -selftest (for automated verification; not shown to
/// end users) and passes -demo on to the main form.</summary>
static class Program {
    /// <summary>
    /// Windows Forms requires a single-threaded apartment on the UI thread, so this attribute stays
    /// even when only the self-test runs.
    /// </summary>
    [STAThread]
    static void Main(string[] args) {
        // Only the first argument is checked, and the self-test returns before any form or visual
        // style is set up.
        if (args.Length > 0 && args[0] == "-selftest") {
            SelfTest.Run();
            return;
        }
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new MainForm(args.Length > 0 && args[0] == "-demo"));
    }
}
