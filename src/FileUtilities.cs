using System;
using System.IO;
using System.Text.RegularExpressions;

namespace BuildsKeyWordSearchTool
{
    internal static class FileUtilities
    {
        /// <summary>
        /// Shortens extracted paths: the temp_extract root becomes "root..." unless kept by option,
        /// and time prefixes such as "/14-05-09_" become "/..._".
        /// </summary>
        internal static string SuppressFilePath(string filePath)
        {
            var supressionString = Path.Combine(BuildsKeyWordSearchToolApp.Current.CommandOpts.Paths, "temp_extract").Replace('\\','/');
            var newstring = (BuildsKeyWordSearchToolApp.Current.CommandOpts.NoSupressExtractionPath) ? filePath : Regex.Replace(filePath, Regex.Escape(supressionString), "root...");
            var newostring = Regex.Replace(newstring, @"\/[0-9]{2}-[0-9]{2}-[0-9]{2}_", "/..._");
            return newostring;
        }
    }
}
