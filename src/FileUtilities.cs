/*
 * Shortens reported paths for output.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace BuildsKeyWordSearchTool
{
    internal static class FileUtilities
    {
        /// <summary>
        /// Example: with Paths X:/build, the path X:/build/temp_extract/14-03-07_a.rpf/b.txt
        /// becomes root.../..._a.rpf/b.txt. Matching is case-sensitive on forward slashes.
        /// </summary>
        internal static string SuppressFilePath(string filePath)
        {
            var supressionString = Path.Combine(BuildsKeyWordSearchToolApp.Current.CommandOpts.Paths, "temp_extract").Replace('\\','/');
            var rootSuppressed = (BuildsKeyWordSearchToolApp.Current.CommandOpts.NoSupressExtractionPath) ? filePath : Regex.Replace(filePath, Regex.Escape(supressionString), "root...");
            return Regex.Replace(rootSuppressed, @"\/[0-9]{2}-[0-9]{2}-[0-9]{2}_", "/..._");
        }
    }
}
