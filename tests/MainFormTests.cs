/*
 * Drives the main window on the test thread as Application.Run would. A
 * WindowsFormsSynchronizationContext sends the scan's awaits back to this thread, and message
 * pumping runs them until the scan ends. The tests check the rows (set number, formatted size,
 * path) and the summary for a folder with two sets, an empty folder, a missing folder and demo
 * mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

public class MainFormTests {
    /// <summary>Pumps the window's messages, as Application.Run would, until done.</summary>
    static void PumpUntil(Func<bool> done) {
        DateTime deadline = DateTime.Now.AddSeconds(30);
        while (!done()) {
            Assert.True(DateTime.Now < deadline, "timed out");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>A window on this thread, whose awaits come back to it as under Application.Run.</summary>
    static MainForm NewForm(bool demo) {
        // Without this context the code after Scan's await would run on a pool thread; with it,
        // that code is posted here and runs inside PumpUntil's DoEvents.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        return new MainForm(demo);
    }

    static MainForm Scanned(string folder) {
        MainForm form = NewForm(false);
        Task scan = form.Scan(folder);
        PumpUntil(() => scan.IsCompleted);
        return form;
    }

    static Dictionary<string, string> SetOfEachFile(MainForm form) {
        // Maps each listed path to its set number; ToDictionary throws on a repeated path, so a
        // file listed twice fails the test.
        return form.list.Items.Cast<ListViewItem>().ToDictionary(i => i.SubItems[2].Text, i => i.SubItems[0].Text);
    }

    [Fact]
    public void ListsEachSetOfTheFolder() {
        string dir = ScanTests.Folder("window");
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        string[] a = { Path.Combine(dir, "a1.txt"), Path.Combine(dir, "sub", "a2.txt") };
        string[] b = { Path.Combine(dir, "b1.txt"), Path.Combine(dir, "b2.txt"), Path.Combine(dir, "b3.txt") };
        foreach (string f in a) File.WriteAllText(f, "alpha");
        foreach (string f in b) File.WriteAllText(f, "bravo bravo");
        File.WriteAllText(Path.Combine(dir, "c.txt"), "gamma"); // the size of a set, not its content
        using (MainForm form = Scanned(dir)) {
            Dictionary<string, string> setOf = SetOfEachFile(form);
            Assert.Equal(a.Concat(b).OrderBy(f => f), setOf.Keys.OrderBy(f => f));
            // Sets may come in either order, so only the numbers 1 and 2 are checked here, and the
            // grouping is checked by the two lines below.
            Assert.Equal(new[] { "1", "2" }, setOf.Values.Distinct().OrderBy(s => s));
            Assert.All(a, f => Assert.Equal(setOf[a[0]], setOf[f]));
            Assert.All(b, f => Assert.Equal(setOf[b[0]], setOf[f]));
            Assert.Equal("5", form.list.Items.Cast<ListViewItem>().First(i => i.SubItems[2].Text == a[1]).SubItems[1].Text);
            // Two sets of 2 and 3 files make 5; c.txt adds nothing.
            Assert.Equal("2 sets of identical files found (5 files) in " + dir, form.summary.Text);
        }
    }

    [Fact]
    public void SaysWhyNothingIsListed() {
        string dir = ScanTests.Folder("empty");
        using (MainForm form = Scanned(dir)) {
            Assert.Empty(form.list.Items);
            Assert.Equal("No identical files found in " + dir, form.summary.Text);
        }
        using (MainForm form = Scanned(Path.Combine(dir, "missing"))) {
            Assert.Empty(form.list.Items);
            Assert.StartsWith("ERROR — ", form.summary.Text);
        }
    }

    [Fact]
    public void DemoListsTheSampleSets() {
        using (MainForm form = NewForm(true)) {
            form.Show();
            PumpUntil(() => form.list.Items.Count > 0);
            Assert.Equal(new[] { "1", "2" }, SetOfEachFile(form).Values.Distinct().OrderBy(s => s));
            Assert.StartsWith("2 sets of identical files found (5 files)", form.summary.Text);
        }
    }
}
