/*
 * Writes sorted search hits to a text file under a results folder beside the executable, one line
 * per hit, while drawing a 50-character console progress bar. The result type picks the file
 * suffix, sort order and line format. Long text lines are cut to windows around each keyword and
 * non-printable characters are stripped. Options can add line numbers or mask folder names.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.Reflection;

namespace BuildsKeyWordSearchTool
{
    internal static class ResultWriter
    {
        private static readonly string _executableDir = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
        internal static void WriteResults(List<ResultsClass> curResults, ResultType resultType = ResultType.CONTENT, int fileCount = 0)
        {
            LogController.WriteInfo("Formatting Results");

            // Content hits group by the comma-joined keyword list, so foo,bar sorts apart from
            // foo, and then by file name.
            List<ResultsClass> newResults  = (resultType == ResultType.CONTENT) ?
                curResults.OrderBy(c => string.Join(",",c.keywords)).ThenBy(c => c.FileName).ToList() :
                curResults.OrderBy(c => c.FileName).ToList();

            if (!Directory.Exists(Path.Combine(_executableDir, "results")))
            {
                Directory.CreateDirectory(Path.Combine(_executableDir, "results"));
            }
            LogController.WriteInfo("Writing Results File");
            Console.Write(new string('-', 50));
            float counter = 1;
            float totalResults = newResults.Count;
            var ResultsPath = BuildsKeyWordSearchToolApp.Current.CommandOpts.ResultsPath;
            // Any type other than FILENAME or CONTENT writes _resourcelist.txt. A null ResultsPath
            // concatenates as empty, giving a file named just by its suffix.
            var fileSuffix = (resultType == ResultType.FILENAME) ? "_filename.txt" :
                (resultType == ResultType.CONTENT) ?  "_content.txt" :
                "_resourcelist.txt";
            var textPath = ResultsPath + fileSuffix;

            var directory = Path.GetDirectoryName(Path.Combine(_executableDir, "results\\" + textPath));
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);

            }
            // Overwrites any existing file and writes UTF-8 without a byte-order mark.
            using (StreamWriter sw = new StreamWriter(Path.Combine(_executableDir, "results\\" + textPath), false, new UTF8Encoding(false)))
            {
                foreach (var res in newResults)
                {
                    string newLine = "";
                    if (!string.IsNullOrWhiteSpace(res.line))
                    {
                        newLine = res.line;
                        if ((res.searchFileType == SearchFileType.TEXT) && res.line.Length > 150)
                        {
                            newLine = SliceLine(newLine, res.keywords);
                        }
                    }
                    // Removes runs of characters outside tab, line feed, carriage return and 0x20
                    // to 0x7F, and runs of two or more question marks.
                    newLine = Regex.Replace(newLine, @"[^\x09-\x0A\x0D\x20-\x7F]+|\?{2,}", "");
                    if(BuildsKeyWordSearchToolApp.Current.CommandOpts.LineNumbers && resultType != ResultType.RESOURCE)
                    {
                        newLine = "[Line:" + res.LineNumber + "] " + newLine;
                    }
                    if(BuildsKeyWordSearchToolApp.Current.CommandOpts.AmbiguousLocation)
                    {
                        // This overwrites FileName on the shared result object, so the caller's
                        // list also sees the masked name.
                        res.FileName = MakeLocationAmbiguous(res.FileName);
                    }
                    // Example: keywords foo and bar give FOO,BAR padded left to 20 characters,
                    // then " @@ ", then the file name padded right to 32. Content lines add ": "
                    // and the text.
                    var writeLine = (resultType == ResultType.FILENAME) ? string.Join(",", res.keywords).ToUpper().PadLeft(20) + " @@ " + res.FileName.PadRight(32) : 
                        (resultType == ResultType.CONTENT) ? string.Join(",", res.keywords).ToUpper().PadLeft(20) + " @@ " + res.FileName.PadRight(32) + ": " + newLine :
                        res.FileName;
                    sw.WriteLine(writeLine);
                    // Example: result 25 of 100 gives 12.5, drawn as 12 # and 38 -. The last
                    // result gives 50 # and no dashes.
                    float percent = (counter / totalResults) * 100 / 2;
                    string progressBar = (percent > 0) ? new string('#', (int)percent) : "";
                    string remainingBar = (percent < 50) ? new string('-', 50 - ((int)percent)) : "";
                    Console.Write("\r" + progressBar + remainingBar + "   ");
                    counter++;
                }
                // Empty input still writes one no-hits line with fileCount, which defaults to 0.
                if (newResults.Count == 0)
                {
                    sw.WriteLine(string.Format("No Hits Found in {0} files!", fileCount));
                }
            }
            Console.Write("\n");
            return;
        }

        /// <summary>
        /// Replaces /name/ segments with /.../, ignoring case. The name is the command-line folder
        /// if one was given, otherwise one of four defaults; for example, x/DEV_NG/a.txt becomes
        /// x/.../a.txt.
        /// </summary>
        private static string MakeLocationAmbiguous(string location)
        {
            Regex regxp = null;
            if(BuildsKeyWordSearchToolApp.Current.CommandOpts.AmbiguousLocationString != null)
            {
                regxp = new Regex(@"(\/" + BuildsKeyWordSearchToolApp.Current.CommandOpts.AmbiguousLocationString + @"\/)", RegexOptions.IgnoreCase);
            }
            else
            {
                regxp = new Regex(@"(\/dev\/|\/dev_live\/|\/dev_ng\/|\/dev_ng_live\/)", RegexOptions.IgnoreCase);
            }
            return regxp.Replace(location, "/.../");
        }

        /// <summary>
        /// Joins a window of about 20 characters either side of each occurrence, each followed by
        /// [...]. It prefixes [...] when the text is still empty and the window starts past 0.
        /// Search is case-sensitive and starts one past the last hit; if no keyword occurs, the
        /// result is empty.
        /// </summary>
        private static string SliceLine(string line, List<string> keywords)
        {
            string newString = "";
            string trailingtext = "[...]";
            int stringOffset = 20;
            foreach(var keyword in keywords)
            {
                int j = 0, hitCount = 0;
                while (true)
                {
                    hitCount++;
                    // The counter rises before each search, so the 51st pass appends the marker
                    // without searching again.
                    if(hitCount > 50)
                    {
                        newString += "OVER 50 HITS...";
                        break;
                    }

                    int k = line.IndexOf(keyword, j);
                    if(k == -1)
                    {
                        break;
                    }
                    j = k + 1;
                    int eIndex = k + keyword.Length;
                    // A space past k means none lies between, so the window falls back to k - 20.
                    // Example: k = 100 with a space at 85 gives s = 85.
                    int s = line.IndexOf(' ', ((k - stringOffset) > 0) ? k - stringOffset : 0);
                    if(s > k)
                    {
                        s = -1;
                    }
                    if (s == -1)
                    {
                        s = ((k - stringOffset) > 0) ? k - stringOffset : 0;
                    }
                    // Ends at the next space, at most 20 past the keyword. With no later space it
                    // ends 20 past the keyword, capped at the line length.
                    int e = line.IndexOf(' ', eIndex);
                    if(e > (eIndex + stringOffset))
                    {
                        e = (eIndex + stringOffset);
                    }
                    if(e == -1)
                    {
                        e = ((eIndex + stringOffset)) > line.Length ? line.Length : (eIndex + stringOffset);
                    }

                    if (s > 0 && string.IsNullOrWhiteSpace(newString))
                    {
                        newString = trailingtext;
                    }
                    newString += line.Substring(s, e - s);
                    newString += trailingtext;
                }
            }

            return newString;
        }
    }
}
