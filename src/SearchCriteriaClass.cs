/*
 * Loads the search criteria from text and XML files in an inputs folder next to the running
 * assembly: keywords, path and extension exclusions, resource types, debug line markers, debug
 * block markers and string exclusions. The constructor sets empty lists and then runs each loader
 * once, so the lists are filled by the time construction returns. Text lists pass through
 * GetFileLines, which trims, lowercases and drops blank lines, so the comparisons in
 * SearchController see lowercase entries. Loading the keywords reads the command options, which
 * must therefore exist first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BuildsKeyWordSearchTool
{
    internal class SearchCriteriaClass
    {
        /// <summary>
        /// Relative paths use backslashes and are joined to the assembly folder; only the keyword
        /// file can be overridden, from the command options.
        /// </summary>
        private string _keywordFile = Path.Combine(_executableDir,@"inputs\keywords.txt");
        private string _exclusionsFile = Path.Combine(_executableDir, @"inputs\exclusions.txt");
        private string _debugMarkersFile = Path.Combine(_executableDir, @"inputs\DebugMarkers.xml");
        private string _debugLineMarkersFile = Path.Combine(_executableDir, @"inputs\debuglinemarkers.txt");
        private string _stringExclusionsFile = Path.Combine(_executableDir, @"inputs\containsexclusions.xml");
        private string _extensionExclusionsFile = Path.Combine(_executableDir, @"inputs\extensionExclusions.txt");

        private string _resourceFile = Path.Combine(_executableDir, @"inputs\resourcetypes.txt");

        /// <summary>
        /// Static, so it is set before the instance field initializers above read it.
        /// </summary>
        private static readonly string _executableDir = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;

        internal List<string> Keywords { get; set; }

        internal List<string> Exclusions { get; set; }

        internal List<string> ExtensionExclusions { get; set; }
        internal List<string> Whitelist { get; set; }

        internal List<string> ResourceList { get; set; }

        /// <summary>
        /// Starts at 1000 and is lowered to the shortest keyword; with no keyword file it stays
        /// 1000. For example, keywords 'abc' and 'de' give 2.
        /// </summary>
        private int _minKeywordLength = 1000;
        internal int MinKeywordLength
        {
            get { return _minKeywordLength; }
        }

        private List<string> _srcExtensions = new List<string>() { ".sc", ".sch", ".cpp", ".h" };
        internal List<string> SrcExtensions
        {
            get { return _srcExtensions; }
        }

        internal DebugMarkers DebugBlockMarkers { get; set; }

        internal List<string> DebugLineMarkers { get; set; }

        internal StringExclusionDefinitions StringExclusions { get; set; }

        internal SearchCriteriaClass()
        {
            Keywords = new List<string>();
            Exclusions = new List<string>();
            Whitelist = new List<string>();
            ResourceList = new List<string>();
            DebugLineMarkers = new List<string>();
            ExtensionExclusions = new List<string>();
            SetUpCriteria();
        }

        /// <summary>
        /// Loads every list; a missing file leaves its list as the constructor set it.
        /// </summary>
        private void SetUpCriteria()
        {
            LoadKeywordFile();

            LoadDebugMarkersFile();

            LoadStringExclusionFile();

            LoadDebugLineMarkers();

            LoadExclusions();

            LoadExtensionExclusions();

            LoadResourceFile();
        }

        private void LoadKeywordFile()
        {
            // A non-blank KeywordFile option replaces the default path; if the chosen file does
            // not exist, Keywords stays empty.
            if (!string.IsNullOrWhiteSpace(BuildsKeyWordSearchToolApp.Current.CommandOpts.KeywordFile))
            {
                _keywordFile = BuildsKeyWordSearchToolApp.Current.CommandOpts.KeywordFile;
            }
                
            if (File.Exists(_keywordFile))
            {
                Keywords = GetFileLines(_keywordFile);
                // Lengths are measured on trimmed, lowercased lines, since GetFileLines has
                // already applied both.
                foreach (string keyword in Keywords)
                {
                    if (keyword.Length < _minKeywordLength)
                        _minKeywordLength = keyword.Length;
                }
            }
        }

        /// <summary>
        /// DebugBlockMarkers and StringExclusions are set from their parsers with no existence
        /// check here, unlike the text lists.
        /// </summary>
        private void LoadDebugMarkersFile()
        {
            DebugBlockMarkers = DebugMarkersParser.ParseXml(_debugMarkersFile);
        }

        private void LoadStringExclusionFile()
        {
            StringExclusions = StringExclusionsParser.ParseXml(_stringExclusionsFile);
        }

        private void LoadExclusions()
        {
            if (File.Exists(_exclusionsFile))
            {
                Exclusions = GetFileLines(_exclusionsFile);
            }
        }
        private void LoadDebugLineMarkers()
        {
            if (File.Exists(_debugLineMarkersFile))
            {
                // Passes allowHash so that marker lines starting with '#' are kept.
                DebugLineMarkers = GetFileLines(_debugLineMarkersFile, true);
            }
        }

        private void LoadExtensionExclusions()
        {
            if (File.Exists(_extensionExclusionsFile))
            {
                ExtensionExclusions = GetFileLines(_extensionExclusionsFile);
            }
        }

        private void LoadResourceFile()
        {
            if (File.Exists(_resourceFile))
            {
                ResourceList = GetFileLines(_resourceFile);
            }
        }

        /// <summary>
        /// Drops blank lines and, unless allowHash is set, lines whose first character is '#'. The
        /// hash test runs on the untrimmed line, so '  # x' is kept as '# x'. The remaining lines
        /// are trimmed and lowercased.
        /// </summary>
        List<string> GetFileLines(string file, Boolean allowHash = false)
        {
            var initList = File.ReadAllLines(file);
            if (!allowHash)
                return initList.Where(s => !string.IsNullOrWhiteSpace(s) && !s.StartsWith("#")).Select(s => s.Trim().ToLower()).ToList();
            else
                return initList.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim().ToLower()).ToList();
        }
    }
}
