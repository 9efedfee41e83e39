/*
 * Builds a temporary folder holding three identical random files (one in a subfolder) and one
 * smaller random file, runs Scanner.FindDuplicates over it, and writes a PASS, FAIL or ERROR line
 * to a text file beside the executable before trying to delete the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>Automated verification — creates known duplicates and confirms the
/// scan finds exactly what's expected. Writes the result to a file, since the
/// GUI app has no console to display it in.</summary>
static class SelfTest {
    public static void Run() {
        string test = Path.Combine(Path.GetTempPath(), "dupfinder-selftest");
        string resultFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "selftest-result.txt");
        try {
            // Clearing leftovers from an earlier run keeps stray files out of the counts.
            if (Directory.Exists(test)) Directory.Delete(test, true);
            Directory.CreateDirectory(test);
            // The fixed seed makes the generated bytes the same on every run.
            Random rng = new Random(42);
            // 2 * 1024 * 1024 + 17 gives 2,097,169 bytes per copy.
            byte[] bigContent = new byte[2 * 1024 * 1024 + 17];
            rng.NextBytes(bigContent);
            File.WriteAllBytes(Path.Combine(test, "a.bin"), bigContent);
            File.WriteAllBytes(Path.Combine(test, "b.bin"), bigContent);
            Directory.CreateDirectory(Path.Combine(test, "sub"));
            File.WriteAllBytes(Path.Combine(test, "sub", "c.bin"), bigContent);
            byte[] unique = new byte[512 * 3]; // unique by size alone
            rng.NextBytes(unique);
            File.WriteAllBytes(Path.Combine(test, "uniq.bin"), unique);

            int sets = 0, filesInSets = 0;
            foreach (List<FileInfo> duplicates in Scanner.FindDuplicates(test)) {
                sets++; filesInSets += duplicates.Count;
            }
            // The only passing result is one set of three files, with uniq.bin in no set.
            bool ok = sets == 1 && filesInSets == 3;
            File.WriteAllText(resultFile, ok ? "PASS — 1 set of 3 identical files found (expected exactly that)" : "FAIL — expected 1 set of 3, got " + sets + " sets / " + filesInSets + " files");
        } catch (Exception ex) { File.WriteAllText(resultFile, "ERROR — " + ex.Message); }
        // Cleanup runs after pass or fail, and its errors are swallowed so the result file is left
        // as written.
        try { if (Directory.Exists(test)) Directory.Delete(test, true); } catch { }
    }
}
