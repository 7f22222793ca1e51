/*
 * Each instance makes its own temporary root with app/, a full copy of the built program, and
 * data/, the folder the program is run on. The built folder and the tools root come from assembly
 * metadata keys. Input writes into the copy's inputs/, Write into data/, and Run starts the
 * program under mono with --path data/ and keeps its output; reports are then read from
 * app/results/. Dispose deletes the whole root.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Reflection;

namespace BuildsKeyWordSearchTool.Tests;

/// <summary>
/// A temporary copy of the built program with its own inputs/, a folder to search beside it,
/// and runs of the program on that folder under mono as a user starts it.
/// </summary>
public sealed class ProgramRun : IDisposable
{
    /// <summary>
    /// A fresh temporary folder per instance, so runs share no inputs, results or extractions.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("kwsearch").FullName;

    public string App => Path.Combine(_root, "app");
    public string Data => Path.Combine(_root, "data");
    public string Output { get; private set; } = "";

    public ProgramRun(string keywords = "password\nsecret\n")
    {
        string built = Setting("ProgramDir");
        foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(App, Path.GetRelativePath(built, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }
        // Written after the copy so that it replaces the copied keyword list; the copied inputs/
        // folder must exist, since File.WriteAllText creates no folder.
        Input("keywords.txt", keywords);
        Directory.CreateDirectory(Data);
    }

    public void Input(string name, string text) => File.WriteAllText(Path.Combine(App, "inputs", name), text);

    public string Write(string relativePath, string text)
    {
        // Returns the full path, which tests use in the expected report lines.
        string path = Path.Combine(Data, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>A zip archive of the given entries, each a name and its bytes.</summary>
    public static byte[] Zip(params (string Name, byte[] Bytes)[] entries)
    {
        using var stream = new MemoryStream();
        // The archive is disposed before ToArray so that its central directory is written to the
        // stream.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            foreach (var (name, bytes) in entries)
            {
                using Stream entry = zip.CreateEntry(name).Open();
                entry.Write(bytes);
            }
        }
        return stream.ToArray();
    }

    /// <summary>Runs the program on Data with the given options; it must exit with 0.</summary>
    public void Run(params string[] options)
    {
        var start = new ProcessStartInfo("mono") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(App, "BuildsKeyWordSearchTool.exe"));
        start.ArgumentList.Add("--path");
        start.ArgumentList.Add(Data);
        foreach (string option in options)
        {
            start.ArgumentList.Add(option);
        }
        // MONO_IOMAP=all makes mono map backslash separators and letter case in paths.
        start.Environment["MONO_IOMAP"] = "all";
        start.Environment["RS_TOOLSROOT"] = Setting("ToolsRoot");
        using Process process = Process.Start(start)!;
        // Standard error is read on its own task while standard output is read here, so neither
        // pipe can fill and stall the program.
        Task<string> error = process.StandardError.ReadToEndAsync();
        Output = process.StandardOutput.ReadToEnd() + error.Result;
        Assert.True(process.WaitForExit(120_000), "the program did not end");
        // The program's output is the failure message.
        Assert.True(process.ExitCode == 0, Output);
    }

    public string Report(string name) => File.ReadAllText(Path.Combine(App, "results", name));

    public string[] ReportLines(string name) => File.ReadAllLines(Path.Combine(App, "results", name));

    public bool TempExtractLeft => Directory.Exists(Path.Combine(Data, "temp_extract"));

    /// <summary>
    /// Throws unless the test assembly carries exactly one metadata attribute with the key.
    /// </summary>
    private static string Setting(string key) =>
        typeof(ProgramRun).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value!;

    public void Dispose() => Directory.Delete(_root, true);
}
