/*
 * Turns the parsed command-line arguments into a fixed set of options for the rest of the tool.
 * The constructor checks each option name from Commands once. A flag becomes true when its option
 * is present and stays false otherwise. A value option keeps the argument's string form and stays
 * null when absent. No member changes the fields after construction, so every reader sees the
 * values the constructor set.
 */
using System;
using RSG.Base.OS;

namespace BuildsKeyWordSearchTool
{
    internal class CommandOptionsClass
    {

        #region Member Variables

        private ICommandLineArgumentProvider _commandArgs;
        private bool _searchContents;
        private bool _searchFileNames;
        private bool _noMatchPaths;
        private bool _LineNumbers;
        /// <summary>
        /// The root folder passed with the path option. FileUtilities combines it with temp_extract
        /// to recognise and shorten paths inside extracted archives, so it must match the form of
        /// those paths.
        /// </summary>
        private string _paths;
        /// <summary>
        /// The base name of the output files. ResultWriter appends a suffix and writes under a
        /// results folder beside the executable; for example, sub/run1 yields
        /// results/sub/run1_content.txt.
        /// </summary>
        private string _resultsPath;
        private bool _searchExcludedNames;
        private bool _generateResources;
        private string _keywordFileOverride;
        /// <summary>
        /// Each of the start, continue and end flags is set independently; nothing here rejects
        /// combining them.
        /// </summary>
        private bool _startBlock;
        private bool _continueBlock;
        private bool _endBlock;
        private bool _disableCSV;
        /// <summary>
        /// Set by nosupressextract. SuppressFilePath then keeps the extraction root in reported
        /// paths, though it still shortens the timestamp prefix.
        /// </summary>
        private bool _noSupressExtractionPath;
        private bool _extractClips;
        /// <summary>
        /// _ambiguousLocation switches on folder masking in ResultWriter. When
        /// _ambiguousLocationString is not null, it replaces the default folder list with one name.
        /// </summary>
        private bool _ambiguousLocation;
        private string _ambiguousLocationString;
        #endregion Member Variables

        #region Public Members

        internal bool SearchContents
        {
            get { return _searchContents; }
        }

        internal bool SearchFileNames
        {
            get { return _searchFileNames; }
        }

        internal bool NoMatchPaths
        {
            get { return _noMatchPaths; }
        }

        internal bool LineNumbers
        {
            get { return _LineNumbers; }
        }

        internal string Paths
        {
            get { return _paths; }
        }

        internal string ResultsPath
        {
            get { return _resultsPath; }
        }

        internal bool SearchExcludedNames
        {
            get { return _searchExcludedNames; }
        }

        internal bool GenerateResources
        {
            get { return _generateResources; }
        }
      
        internal string KeywordFile
        {
            get { return _keywordFileOverride; }
        }

        internal bool IsStartBlock
        {
            get { return _startBlock; }
        }

        internal bool IsContinueBlock
        {
            get { return _continueBlock; }
        }

        internal bool IsEndBlock
        {
            get { return _endBlock; }
        }

        internal bool DisableCSV
        {
            get { return _disableCSV; }
        }
        internal bool NoSupressExtractionPath
        {
            get { return _noSupressExtractionPath; }
        }

        internal bool ExtractClips
        {
            get { return _extractClips; }
        }

        internal bool AmbiguousLocation
        {
            get { return _ambiguousLocation; }
        }

        internal string AmbiguousLocationString
        {
            get { return _ambiguousLocationString; }
        }
        #endregion Public Members

        #region Methods

        internal CommandOptionsClass(ICommandLineArgumentProvider commandLineArgs)
        {
            if (commandLineArgs.ContainsOption(Commands.ContentsArg))
            {
                this._searchContents = true;
            }

            if (commandLineArgs.ContainsOption(Commands.FileNamesArg))
            {
                this._searchFileNames = true;
            }

            if (commandLineArgs.ContainsOption(Commands.NoMatchPathsArg))
            {
                this._noMatchPaths = true;
            }

            if (commandLineArgs.ContainsOption(Commands.LineNumbersArg))
            {
                this._LineNumbers = true;
            }

            if (commandLineArgs.ContainsOption(Commands.PathArg))
            {
                // The value is used as given, with no trimming and no check that the folder
                // exists.
                this._paths = commandLineArgs[Commands.PathArg].ToString();
            }
            if (commandLineArgs.ContainsOption(Commands.ResultPathArg))
            {
                this._resultsPath = commandLineArgs[Commands.ResultPathArg].ToString();
            }
            if (commandLineArgs.ContainsOption(Commands.SearchExcludedArg))
            {
                _searchExcludedNames = true;
            }

            if (commandLineArgs.ContainsOption(Commands.ResourcesArg))
            {
                this._generateResources = true;
            }

            if(commandLineArgs.ContainsOption(Commands.KeywordFileArg))
            {
                this._keywordFileOverride = commandLineArgs[Commands.KeywordFileArg].ToString();
            }

            if(commandLineArgs.ContainsOption(Commands.StartBlockArg))
            {
                this._startBlock = true;
            }
            
            if(commandLineArgs.ContainsOption(Commands.ContinueBlockArg))
            {
                this._continueBlock = true;
            }
            
            if(commandLineArgs.ContainsOption(Commands.EndBlockArg))
            {
                this._endBlock = true;
            }

            if(commandLineArgs.ContainsOption(Commands.DisableCSVArg))
            {
                _disableCSV = true;
            }

            if(commandLineArgs.ContainsOption(Commands.ExtractionPathArg))
            {
                _noSupressExtractionPath = true;
            }

            if(commandLineArgs.ContainsOption(Commands.ExtractClips))
            {
                _extractClips = true;
            }

            if(commandLineArgs.ContainsOption(Commands.AmbiguousLocation))
            {
                _ambiguousLocation = true;
                // Example: a parsed value DEV_NG yields dev_ng, so ResultWriter masks /dev_ng/
                // segments. A parsed value of exactly "True" leaves the string null, and the
                // default list applies. The comparison is case-sensitive, so "true" would be taken
                // as a folder name.
                if (commandLineArgs[Commands.AmbiguousLocation].ToString() != "True")
                {
                    _ambiguousLocationString = commandLineArgs[Commands.AmbiguousLocation].ToString().ToLower();
                }
                else
                {
                    _ambiguousLocationString = null;
                }
            }
        }
        #endregion Methods
    }
}
