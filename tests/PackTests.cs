/*
 * The tests write a pack beside plain files and check that packed files are extracted into
 * temp_extract under the searched folder and searched, with the reported path cut to "root..." and
 * "..._" parts unless --nosupressextract is given. They also check that a corrupt pack is listed
 * as an error, that --start, --continue and --end runs share one extraction, and how clips are
 * counted with and without --clips.
 */
using System.Text;

namespace BuildsKeyWordSearchTool.Tests;

public class PackTests
{
    /// <summary>
    /// A zip archive holding y.zip, which in turn holds file.txt with one hit; WithPack writes
    /// these bytes as x.rpf, so both levels of nesting are extracted.
    /// </summary>
    private static readonly byte[] Pack = ProgramRun.Zip(
        ("y.zip", ProgramRun.Zip(("file.txt", Encoding.UTF8.GetBytes("the password\n")))));

    private static ProgramRun WithPack()
    {
        var run = new ProgramRun();
        File.WriteAllBytes(Path.Combine(run.Data, "x.rpf"), Pack);
        return run;
    }

    [Fact]
    public void NestedPacksAreSearchedAndACorruptPackIsListedAsAnError()
    {
        using var run = WithPack();
        // Not a zip archive, so its extraction fails; the run must still end with 0 and name it in
        // the output.
        run.Write("bad.zip", "not a zip archive");
        run.Write("plain.txt", "secret\n");

        run.Run("--contents", "--result", "r");

        Assert.Equal(new[]
        {
            ContentSearchTests.Line("PASSWORD", "root.../..._x.rpf/..._y.zip/file.txt", "the password"),
            ContentSearchTests.Line("SECRET", run.Data + "/plain.txt", "secret"),
        }, run.ReportLines("r_content.txt"));
        Assert.Contains("Errors during Extractions:\n" + run.Data + "/bad.zip", run.Output);
        // A plain run removes temp_extract once the search is done.
        Assert.False(run.TempExtractLeft);
    }

    [Fact]
    public void NoSupressExtractKeepsTheTempExtractPath()
    {
        using var run = WithPack();

        run.Run("--contents", "--nosupressextract", "--result", "r");

        Assert.Contains(" @@ " + run.Data + "/temp_extract/", run.Report("r_content.txt"));
    }

    [Fact]
    public void BlockRunsKeepTheExtractionUntilTheEndBlock()
    {
        using var run = WithPack();

        // The --start run extracts and leaves temp_extract; the --continue and --end runs print no
        // "Extracting Files", so they search the same extraction, and only --end removes it.
        run.Run("--contents", "--start", "--result", "start");
        Assert.True(run.TempExtractLeft);

        run.Run("--contents", "--continue", "--result", "continue");
        Assert.DoesNotContain("Extracting Files", run.Output);
        Assert.True(run.TempExtractLeft);

        run.Run("--contents", "--end", "--result", "end");
        Assert.DoesNotContain("Extracting Files", run.Output);
        Assert.False(run.TempExtractLeft);

        foreach (string block in new[] { "start", "continue", "end" })
        {
            // The packed file is found in every block run's report.
            Assert.Contains("..._y.zip/file.txt: the password", run.Report(block + "_content.txt"));
        }
    }

    [Fact]
    public void ClipsGoToClipdumpOnlyWithTheClipsOption()
    {
        using var run = new ProgramRun();
        run.Write("a.clip", "password\n");

        run.Run("--contents", "--clips", "--result", "with");
        run.Run("--contents", "--result", "without");

        // With --clips the clip is not counted as a searched file; without it the clip is searched
        // as a plain file and its hit is reported.
        Assert.Equal("No Hits Found in 0 files!", run.Report("with_content.txt").Trim());
        Assert.Contains("a.clip", run.Report("without_content.txt"));
    }
}
