/*
 * Each test runs the built program with --contents over a temporary folder and checks the content
 * report it writes under results/. A report line is the hit's sorted keywords joined by commas and
 * right-aligned to 20, then " @@ ", the path padded to 32, ": " and the lower-cased line, which
 * --lines prefixes with "[Line:N] ". Line builds such a line and Hits keeps only what follows the
 * path; the pack tests use both as well.
 */
namespace BuildsKeyWordSearchTool.Tests;

public class ContentSearchTests
{
    [Fact]
    public void ContentSearchReportsEachHitLineGroupedByKeywords()
    {
        using var run = new ProgramRun();
        string notes = run.Write("notes.txt", "nothing here\nmy Password and SECRET\nsecret only\n");
        run.Write("sub/other.txt", "the password\n");

        run.Run("--contents", "--lines", "--result", "demo");

        // The asserted order follows the keyword column (PASSWORD, PASSWORD,SECRET, SECRET), not
        // the order of files or lines.
        Assert.Equal(new[]
        {
            Line("PASSWORD", run.Data + "/sub/other.txt", "[Line:1] the password"),
            Line("PASSWORD,SECRET", notes, "[Line:2] my password and secret"),
            Line("SECRET", notes, "[Line:3] secret only"),
        }, run.ReportLines("demo_content.txt"));
    }

    [Fact]
    public void StringExclusionsAreTakenOutOfTheLineBeforeItsKeywordIsLookedFor()
    {
        using var run = new ProgramRun("test\n");
        // Trace: "latest build" becomes " build" once "latest" is taken out, so it is no hit;
        // "test latest" becomes "test " and still holds "test".
        run.Input("containsexclusions.xml",
            "<keywords><keyword name=\"test\"><exclusion>latest</exclusion></keyword></keywords>");
        run.Write("a.txt", "latest build\ntest latest\n");

        run.Run("--contents", "--lines", "--result", "r");

        Assert.Equal(new[] { "[Line:2] test latest" }, Hits(run.ReportLines("r_content.txt")));
    }

    [Fact]
    public void DebugBlocksAndDebugLinesAreSkippedInSourceFilesOnly()
    {
        using var run = new ProgramRun();
        run.Input("DebugMarkers.xml",
            "<DebugMarkers><DebugMarker><StartMarker>#if __DEV</StartMarker><EndMarker>#endif</EndMarker></DebugMarker></DebugMarkers>");
        run.Input("debuglinemarkers.txt", "DebugF(\n");
        const string code = "#if __DEV\nchar* password;\n#endif\ndebugf(\"secret\");\nint secret;\n";
        run.Write("a.cpp", code);
        // The same text as a .txt file is searched with no markers, so its debug block and debug
        // line are reported.
        run.Write("a.txt", code);

        run.Run("--contents", "--lines", "--result", "r");

        string[] lines = run.ReportLines("r_content.txt");
        Assert.Equal(new[] { "[Line:5] int secret;" }, Hits(lines.Where(l => l.Contains("a.cpp"))));
        Assert.Equal(new[] { "[Line:2] char* password;", "[Line:4] debugf(\"secret\");", "[Line:5] int secret;" },
            Hits(lines.Where(l => l.Contains("a.txt"))).Order(StringComparer.Ordinal));
    }

    [Fact]
    public void LongTextLineIsCutAroundItsHit()
    {
        using var run = new ProgramRun();
        // One line of 222 characters with the hit in the middle; no --lines, so there is no line
        // prefix.
        run.Write("long.txt", new string('a', 100) + " the password is here " + new string('b', 100));

        run.Run("--contents", "--result", "r");

        Assert.Equal(new[] { "[...] the password[...]" }, Hits(run.ReportLines("r_content.txt")));
    }

    [Fact]
    public void NoHitsReportsHowManyFilesWereSearched()
    {
        using var run = new ProgramRun();
        run.Write("a.txt", "nothing\n");
        run.Write("b.txt", "nothing either\n");

        run.Run("--contents", "--result", "r");

        // Neither file has a hit, so the report is only the message with the count of files
        // searched.
        Assert.Equal("No Hits Found in 2 files!", run.Report("r_content.txt").Trim());
    }

    /// <summary>A content report line: keywords, path and the line's text.</summary>
    internal static string Line(string keywords, string path, string text) =>
        keywords.PadLeft(20) + " @@ " + path.PadRight(32) + ": " + text;

    /// <summary>What each report line holds after the path.</summary>
    internal static IEnumerable<string> Hits(IEnumerable<string> reportLines) =>
        reportLines.Select(l => l.Substring(l.IndexOf(": ") + 2));
}
