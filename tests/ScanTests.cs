using System;
using System.IO;
using Xunit;

// The window tests pump the one UI thread's messages, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ScanTests {
    /// <summary>An empty folder of its own under the temp directory for one test.</summary>
    internal static string Folder(string name) {
        string dir = Path.Combine(Path.GetTempPath(), "dupfinder-tests", name);
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void SelfTestWritesPass() {
        SelfTest.Run();
        Assert.StartsWith("PASS", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "selftest-result.txt")));
    }

    [Fact]
    public void FilesAlikeOnlyInTheirFirstMegabyteAreNoSet() {
        string dir = Folder("prefix");
        byte[] content = new byte[1024 * 1024 + 10];
        File.WriteAllBytes(Path.Combine(dir, "a.bin"), content);
        content[content.Length - 1] = 1;
        File.WriteAllBytes(Path.Combine(dir, "b.bin"), content);
        Assert.Empty(Scanner.FindDuplicates(dir));
    }
}
