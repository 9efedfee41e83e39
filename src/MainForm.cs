using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

/// <summary>The main window: choose a folder, scan it, and list every set of identical files
/// in it. In demo mode it scans a sample folder of its own on first showing.</summary>
class MainForm : Form {
    readonly bool demo;
    readonly ToolStrip toolStrip = new ToolStrip();
    internal readonly ListView list = new ListView();
    internal readonly Label summary = new Label();

    public MainForm(bool demo) {
        this.demo = demo;
        Text = "Duplicate File Finder";
        Size = new Size(900, 600);

        ToolStripButton choose = new ToolStripButton("Choose folder...");
        choose.Click += async delegate {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog()) {
                if (dlg.ShowDialog(this) == DialogResult.OK) await Scan(dlg.SelectedPath);
            }
        };
        toolStrip.Items.Add(choose);

        list.View = View.Details;
        list.FullRowSelect = true;
        list.Dock = DockStyle.Fill;
        list.Columns.Add("Set", 50);
        list.Columns.Add("Size (bytes)", 110, HorizontalAlignment.Right);
        list.Columns.Add("Path", 700);

        summary.Dock = DockStyle.Bottom;
        summary.Height = 24;
        summary.TextAlign = ContentAlignment.MiddleLeft;
        summary.Text = "Choose a folder to scan.";

        // The list is added first so that it fills what the tool strip and summary leave.
        Controls.Add(list);
        Controls.Add(toolStrip);
        Controls.Add(summary);

        Color back = Color.FromArgb(32, 32, 32), fore = Color.Gainsboro;
        foreach (Control c in new Control[] { this, toolStrip, list }) { c.BackColor = back; c.ForeColor = fore; }
        // uxtheme.dll and user32.dll exist on Windows alone.
        if (Environment.OSVersion.Platform == PlatformID.Win32NT) { Shell.Darkify(toolStrip); Shell.Darkify(list); }
    }

    protected override async void OnShown(EventArgs e) {
        base.OnShown(e);
        if (demo) await Scan(WriteDemoFolder());
    }

    /// <summary>Scans off the UI thread, then lists the sets found, one row per file.</summary>
    internal async Task Scan(string folder) {
        summary.Text = "Scanning " + folder + "...";
        list.Items.Clear();
        List<List<FileInfo>> sets;
        try {
            sets = await Task.Run(() => Scanner.FindDuplicates(folder));
        } catch (Exception ex) {
            summary.Text = "ERROR — " + ex.Message;
            return;
        }
        list.BeginUpdate();
        for (int i = 0; i < sets.Count; i++)
            foreach (FileInfo f in sets[i])
                list.Items.Add(new ListViewItem(new[] { (i + 1).ToString(), f.Length.ToString("N0"), f.FullName }));
        list.EndUpdate();
        summary.Text = sets.Count == 0 ? "No identical files found in " + folder
            : sets.Count + (sets.Count == 1 ? " set" : " sets") + " of identical files found (" + sets.Sum(s => s.Count) + " files) in " + folder;
    }

    /// <summary>Writes the sample folder for -demo afresh: two sets of identical files, one of
    /// them in a subfolder, and a file unique by size.</summary>
    static string WriteDemoFolder() {
        string folder = Path.Combine(Path.GetTempPath(), "dupfinder-demo");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
        Directory.CreateDirectory(Path.Combine(folder, "archive"));
        foreach (string name in new[] { "notes.txt", "notes - Copy.txt" })
            File.WriteAllText(Path.Combine(folder, name), "Meeting notes: ship on Friday.");
        foreach (string name in new[] { "todo.txt", Path.Combine("archive", "todo.txt"), Path.Combine("archive", "todo (old).txt") })
            File.WriteAllText(Path.Combine(folder, name), "Buy milk, call the bank.");
        File.WriteAllText(Path.Combine(folder, "readme.txt"), "The only one of its kind.");
        return folder;
    }
}
