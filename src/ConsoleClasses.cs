/*
 * Holds the data shared across the tool: one record per search hit, and the option names used both
 * when registering command-line options and when reading them back.
 */
using System.Collections.Generic;

namespace BuildsKeyWordSearchTool
{
    /// <summary>
    /// One hit. ResultWriter sorts content hits by the comma-joined keywords and then FileName, and
    /// slices line only when searchFileType is TEXT.
    /// </summary>
    class ResultsClass
    {
        internal string FileName { get; set; }
        internal List<string> keywords { get; set; }
        internal string line { get; set; }
        internal int LineNumber { get; set; }
        internal SearchFileType searchFileType { get; set; }
    }

    /// <summary>
    /// Changing a value here renames the option on the command line, since registration and lookup
    /// both read these fields.
    /// </summary>
    internal static class Commands
    {
        internal static readonly string ContentsArg = "contents";
        internal static readonly string FileNamesArg = "filenames";
        internal static readonly string NoMatchPathsArg = "nomatchpaths";
        internal static readonly string LineNumbersArg = "lines";
        internal static readonly string PathArg = "path";
        internal static readonly string ResultPathArg = "result";
        internal static readonly string SearchExcludedArg = "searchExcludes";
        internal static readonly string ResourcesArg = "resources";
        internal static readonly string KeywordFileArg = "keywords";
        internal static readonly string StartBlockArg = "start";
        internal static readonly string ContinueBlockArg = "continue";
        internal static readonly string EndBlockArg = "end";
        internal static readonly string DisableCSVArg = "nocsv";
        internal static readonly string ExtractionPathArg = "nosupressextract";
        internal static readonly string ExtractClips = "clips";
        internal static readonly string AmbiguousLocation = "ambiguous";
    }
}
