/*
 * Finds the sets of files with identical content under a folder by narrowing candidates in three
 * passes: by length, by a SHA-256 of at most the first megabyte, then by a SHA-256 of the whole
 * file. Each pass keeps only groups of two or more, so files alone in a group are not read
 * further, and only files that also match on their first megabyte are read to the end. One SHA256
 * instance serves both hashing passes, one call at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

/// <summary>The scan: finds the sets of identical files under a folder, subfolders included.
/// Used by the main window and checked by <see cref="SelfTest"/>.</summary>
static class Scanner {
    public static List<List<FileInfo>> FindDuplicates(string folder) {
        // Phase 1: group by size
        Dictionary<long, List<FileInfo>> sizeGroups = new Dictionary<long, List<FileInfo>>();
        foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories)) {
            FileInfo fi = new FileInfo(f);
            List<FileInfo> lst; if (!sizeGroups.TryGetValue(fi.Length, out lst)) sizeGroups[fi.Length] = lst = new List<FileInfo>();
            lst.Add(fi);
        }
        // A file alone in its length cannot match any other, so it is dropped without being
        // opened; for example, two 5-byte copies of "alpha" and a 5-byte "gamma" all stay here,
        // and "gamma" falls out in the next pass.
        List<FileInfo> candidates = sizeGroups.Values.Where(g => g.Count > 1).SelectMany(g => g).ToList();

        using (SHA256 sha = SHA256.Create()) {
            // Phase 2: hash the first megabyte of each size candidate
            Dictionary<string, List<FileInfo>> quickGroups = new Dictionary<string, List<FileInfo>>();
            foreach (FileInfo f in candidates) {
                byte[] buf = new byte[(int)Math.Min(f.Length, 1024 * 1024)];
                int read;
                using (FileStream fs = f.OpenRead()) read = fs.Read(buf, 0, buf.Length);
                string h = BitConverter.ToString(sha.ComputeHash(buf, 0, read));
                List<FileInfo> lst; if (!quickGroups.TryGetValue(h, out lst)) quickGroups[h] = lst = new List<FileInfo>();
                lst.Add(f);
            }
            List<FileInfo> quickMatches = quickGroups.Values.Where(g => g.Count > 1).SelectMany(g => g).ToList();

            // Phase 3: full-content hash
            Dictionary<string, List<FileInfo>> fullGroups = new Dictionary<string, List<FileInfo>>();
            foreach (FileInfo f in quickMatches) {
                string h;
                using (FileStream fs = f.OpenRead()) h = BitConverter.ToString(sha.ComputeHash(fs));
                List<FileInfo> lst; if (!fullGroups.TryGetValue(h, out lst)) fullGroups[h] = lst = new List<FileInfo>();
                lst.Add(f);
            }
            return fullGroups.Values.Where(x => x.Count > 1).ToList();
        }
    }
}
