using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

/// <summary>Automated verification — creates known duplicates and confirms the
/// scan finds exactly what's expected. Writes the result to a file, since the
/// GUI app has no console to display it in.</summary>
static class SelfTest {
    public static void Run() {
        string test = Path.Combine(Path.GetTempPath(), "dupfinder-selftest");
        string resultFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "selftest-result.txt");
        try {
            if (Directory.Exists(test)) Directory.Delete(test, true);
            Directory.CreateDirectory(test);
            // A fixed seed keeps the generated content the same on every run.
            Random rng = new Random(42);
            // The 17 extra bytes make the file larger than the one-megabyte prefix and not a round
            // size, so the full-content pass has to read past the prefix.
            byte[] bigContent = new byte[2 * 1024 * 1024 + 17];
            rng.NextBytes(bigContent);
            File.WriteAllBytes(Path.Combine(test, "a.bin"), bigContent);
            File.WriteAllBytes(Path.Combine(test, "b.bin"), bigContent);
            Directory.CreateDirectory(Path.Combine(test, "sub"));
            File.WriteAllBytes(Path.Combine(test, "sub", "c.bin"), bigContent);
            byte[] unique = new byte[512 * 3]; // unique by size alone
            rng.NextBytes(unique);
            File.WriteAllBytes(Path.Combine(test, "uniq.bin"), unique);

            // Phase 1: group by size
            Dictionary<long, List<FileInfo>> sizeGroups = new Dictionary<long, List<FileInfo>>();
            foreach (string f in Directory.GetFiles(test, "*", SearchOption.AllDirectories)) {
                FileInfo fi = new FileInfo(f);
                List<FileInfo> lst; if (!sizeGroups.TryGetValue(fi.Length, out lst)) sizeGroups[fi.Length] = lst = new List<FileInfo>();
                lst.Add(fi);
            }
            List<FileInfo> candidates = sizeGroups.Values.Where(g => g.Count > 1).SelectMany(g => g).ToList();

            int sets = 0, filesInSets = 0;
            using (SHA256 sha = SHA256.Create()) {
                // Phase 2: hash the first megabyte of each size candidate
                Dictionary<string, List<FileInfo>> quickGroups = new Dictionary<string, List<FileInfo>>();
                foreach (FileInfo f in candidates) {
                    // Reads at most one megabyte; for the 2 MiB + 17 byte test file the buffer is
                    // 1,048,576 bytes, for a smaller file its full length.
                    byte[] buf = new byte[(int)Math.Min(f.Length, 1024 * 1024)];
                    int read;
                    // A single Read may return fewer bytes than requested, so only the bytes
                    // actually read are hashed.
                    using (FileStream fs = f.OpenRead()) read = fs.Read(buf, 0, buf.Length);
                    // The same SHA256 instance is reused; ComputeHash resets it on each call.
                    string h = BitConverter.ToString(sha.ComputeHash(buf, 0, read));
                    List<FileInfo> lst; if (!quickGroups.TryGetValue(h, out lst)) quickGroups[h] = lst = new List<FileInfo>();
                    lst.Add(f);
                }
                // Only files sharing a quick hash with another file go on to the costlier
                // full-content pass.
                List<FileInfo> quickMatches = quickGroups.Values.Where(g => g.Count > 1).SelectMany(g => g).ToList();

                // Phase 3: full-content hash
                Dictionary<string, List<FileInfo>> fullGroups = new Dictionary<string, List<FileInfo>>();
                foreach (FileInfo f in quickMatches) {
                    string h;
                    using (FileStream fs = f.OpenRead()) h = BitConverter.ToString(sha.ComputeHash(fs));
                    List<FileInfo> lst; if (!fullGroups.TryGetValue(h, out lst)) fullGroups[h] = lst = new List<FileInfo>();
                    lst.Add(f);
                }
                foreach (List<FileInfo> g2 in fullGroups.Values.Where(x => x.Count > 1)) {
                    sets++; filesInSets += g2.Count;
                }
            }
            // Passes only on exactly three identical copies; uniq.bin must fall out at the size
            // phase, since 1536 bytes matches no other file.
            bool ok = sets == 1 && filesInSets == 3;
            File.WriteAllText(resultFile, ok ? "PASS — 1 set of 3 identical files found (expected exactly that)" : "FAIL — expected 1 set of 3, got " + sets + " sets / " + filesInSets + " files");
        } catch (Exception ex) { File.WriteAllText(resultFile, "ERROR — " + ex.Message); }
        // Cleanup errors are swallowed so they cannot overwrite the result already written.
        try { if (Directory.Exists(test)) Directory.Delete(test, true); } catch { }
    }
}
