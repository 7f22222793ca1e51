/*
 * Each test runs the built program over a temporary folder and checks the filename or resource
 * report it writes under results/. A filename report line is the keyword column, " @@ " and the
 * lower-cased path, padded on the right, so the checks trim or cut it. The tests cover matching
 * the whole path or the name only, the exclusion inputs and --searchExcludes, the resource list,
 * --ambiguous and a keyword file given on the command line.
 */
namespace BuildsKeyWordSearchTool.Tests;

public class FileNameTests
{
    [Fact]
    public void FileNameSearchMatchesThePathUnlessNoMatchPaths()
    {
        using var run = new ProgramRun();
        // Here the keyword is only in a folder name, so it matches only while the whole path is
        // searched.
        run.Write("Secret/a.txt", "");
        run.Write("My_Password.txt", "");

        run.Run("--filenames", "--result", "paths");
        // With --nomatchpaths only the file name is searched, so Secret/a.txt drops out of the
        // second report.
        run.Run("--filenames", "--nomatchpaths", "--result", "names");

        // Paths are reported lower-cased, so the expected ones are lowered too.
        string data = run.Data.ToLower();
        Assert.Equal(new[]
        {
            "            PASSWORD @@ " + data + "/my_password.txt",
            "              SECRET @@ " + data + "/secret/a.txt",
        }, run.ReportLines("paths_filename.txt").Select(l => l.TrimEnd()));
        Assert.Equal(new[] { "            PASSWORD @@ " + data + "/my_password.txt" },
            run.ReportLines("names_filename.txt").Select(l => l.TrimEnd()));
    }

    [Fact]
    public void ExcludedFilesAreLeftOutUnlessSearchExcludes()
    {
        using var run = new ProgramRun();
        // Trace: "skipped" leaves out secret_skipped_here.txt and ".bin" leaves out secret.bin,
        // while secret.bin.txt ends in .txt and stays; with --searchExcludes all three are
        // reported.
        run.Input("exclusions.txt", "skipped\n");
        run.Input("extensionExclusions.txt", ".bin\n");
        run.Write("secret_skipped_here.txt", "");
        run.Write("secret.bin", "");
        run.Write("secret.bin.txt", "");

        run.Run("--filenames", "--result", "plain");
        run.Run("--filenames", "--searchExcludes", "--result", "all");

        Assert.Single(run.ReportLines("plain_filename.txt"), l => l.Contains("secret.bin.txt"));
        Assert.Equal(3, run.ReportLines("all_filename.txt").Length);
    }

    [Fact]
    public void ResourceListHoldsTheFilesEndingWithAResourceType()
    {
        using var run = new ProgramRun();
        // a.png.txt ends in .txt, so it is not listed; the list holds bare paths with no keyword
        // column, in the asserted order a.wav before ui/icon.png.
        run.Input("resourcetypes.txt", ".png\n.wav\n");
        string image = run.Write("ui/icon.png", "");
        string sound = run.Write("a.wav", "");
        run.Write("a.png.txt", "");

        run.Run("--resources", "--result", "r");

        Assert.Equal(new[] { sound, image }, run.ReportLines("r_resourcelist.txt"));
    }

    [Fact]
    public void AmbiguousHidesTheDevFoldersOrTheNamedOne()
    {
        using var run = new ProgramRun();
        run.Write("dev/secret.txt", "");
        run.Write("dev_ng_live/secret.txt", "");
        run.Write("build/secret.txt", "");

        // A bare --ambiguous puts "..." in place of both dev and dev_ng_live; --ambiguous=Build
        // does so for the build folder, even though the value differs in case from the folder
        // name.
        run.Run("--filenames", "--ambiguous", "--result", "dev");
        run.Run("--filenames", "--ambiguous=Build", "--result", "named");

        string data = run.Data.ToLower();
        Assert.Equal(new[] { data + "/.../secret.txt", data + "/.../secret.txt", data + "/build/secret.txt" },
            Paths(run.ReportLines("dev_filename.txt")).Order(StringComparer.Ordinal));
        Assert.Equal(new[] { data + "/.../secret.txt", data + "/dev/secret.txt", data + "/dev_ng_live/secret.txt" },
            Paths(run.ReportLines("named_filename.txt")).Order(StringComparer.Ordinal));
    }

    [Fact]
    public void KeywordsOptionReplacesTheKeywordFileAndResultMayNameASubfolder()
    {
        using var run = new ProgramRun();
        // The keyword file lies outside inputs/ and is passed by its full path.
        string keywords = Path.Combine(run.App, "mine.txt");
        File.WriteAllText(keywords, "zebra\n");
        run.Write("a.txt", "a zebra and a password\n");

        // A result name with a folder part writes the report into that subfolder of results/.
        run.Run("--contents", "--keywords", keywords, "--result", "sub/r");

        Assert.Equal(new[] { "a zebra and a password" }, ContentSearchTests.Hits(run.ReportLines("sub/r_content.txt")));
    }

    private static IEnumerable<string> Paths(IEnumerable<string> reportLines) =>
        reportLines.Select(l => l.Substring(l.IndexOf(" @@ ") + 4).TrimEnd());
}
