/*
 * Registers the tool's command-line options, then builds the parsed options and a search
 * controller and starts the search. Main creates the one instance, which publishes itself through
 * the static Current property. Other classes use Current to reach the options, the search
 * controller and the log from any thread. ConsoleMain stores the options before it creates and
 * starts the controller, so code that reads Current.CommandOpts during the search finds them set.
 */
using System;
using RSG.Base.Logging;
using RSG.Base.OS;
using RSG.Editor.Controls;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace BuildsKeyWordSearchTool
{
    internal class BuildsKeyWordSearchToolApp : RsBasicConsoleApplication
    {
        #region instance members
        private CommandOptionsClass _CommandOpts;
        private SearchController _searchController;
        /// <summary>
        /// Set in the constructor and never cleared; Current returns null until Main has
        /// constructed the app, so helpers that read it must run after that.
        /// </summary>
        private static BuildsKeyWordSearchToolApp _sInstance;
        #endregion instance members

        #region Public members
        internal static BuildsKeyWordSearchToolApp Current
        {
            get { return _sInstance; }
        }

        internal CommandOptionsClass CommandOpts
        {
            get { return _CommandOpts; }
        }

        internal SearchController SearchController
        {
            get { return _searchController; }
        }
        /// <summary>
        /// Exposes the base class's Log so static helpers such as LogController can write through
        /// the single app instance.
        /// </summary>
        internal ILog AppLog
        {
            get { return Log; }
        }
        #endregion Public members

        private BuildsKeyWordSearchToolApp()
        {
            _sInstance = this;

            // Every option name comes from the Commands constants, which CommandOptionsClass also
            // uses to read the parsed values back, so registration and lookup stay in step.
            // ArgType None options are plain flags that are only checked for presence.
            base.RegisterCommandlineArg(new LongOption(
                Commands.ContentsArg,
                LongOption.ArgType.None,
                "Flag to search the files contents"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.ContinueBlockArg,
                LongOption.ArgType.None,
                "Denotes that this is a search of existing extracted files and not to clean up after"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.DisableCSVArg,
                LongOption.ArgType.None,
                "Flag to disable csv output"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.FileNamesArg,
                LongOption.ArgType.None,
                "Flag to search the names of files"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.EndBlockArg,
                LongOption.ArgType.None,
                "Denotes that this is a search of existing extracted file and deleted them after searching"
                ));

            // Required options carry a value. CommandOptionsClass reads keywords, path and result
            // through ToString, and leaves those strings null when the option is absent.
            base.RegisterCommandlineArg(new LongOption(
                Commands.KeywordFileArg,
                LongOption.ArgType.Required,
                "Override default keyword file with passed one"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.NoMatchPathsArg,
                LongOption.ArgType.None,
                "Flag to disable matching hits in file paths"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.ExtractionPathArg,
                LongOption.ArgType.None,
                "Flag to force outputting of the extracted root folders in the file paths"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.LineNumbersArg,
                LongOption.ArgType.None,
                "Flag to enable line numbers in the hit list"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.PathArg,
                LongOption.ArgType.Required,
                "Path to run the search tool on"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.ResourcesArg,
                LongOption.ArgType.None,
                "Flag to enable outputting found resource lists"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.ResultPathArg,
                LongOption.ArgType.Required,
                "Name of the file to write the results to"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.SearchExcludedArg,
                LongOption.ArgType.None,
                "Flag to enable searching of excluded files for filename hits"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.StartBlockArg,
                LongOption.ArgType.None,
                "Denotes that this is a search whereby once searching is complete do not delete the extracted files after"
                ));

            base.RegisterCommandlineArg(new LongOption(
                Commands.ExtractClips,
                LongOption.ArgType.None,
                "Flag to enable extraction of clip files"
                ));

            // This is the only option with an optional value. CommandOptionsClass treats a parsed
            // value of exactly "True" as no folder name given; any other value becomes the single
            // folder name to mask.
            base.RegisterCommandlineArg(new LongOption(
                Commands.AmbiguousLocation,
                LongOption.ArgType.Optional,
                "Flag to remove dev/dev_live from output"
                ));
        }
        #region Main
        [STAThread]
        static int Main(string[] args)
        {
            BuildsKeyWordSearchToolApp app = new BuildsKeyWordSearchToolApp();
            Console.ForegroundColor = ConsoleColor.White;
            return app.Run(args);
        }
        #endregion Main

        #region IApplication Interface Implementation
        /// <summary>
        /// The order matters. _CommandOpts is assigned before the controller exists, because path
        /// and result helpers read Current.CommandOpts. _searchController is assigned before
        /// StartSearch, because extraction threads lock on Current.SearchController and a null lock
        /// target throws. Returns 0 once StartSearch returns; exceptions from it are not caught
        /// here.
        /// </summary>
        protected override int ConsoleMain()
        {
            Console.ForegroundColor = ConsoleColor.White;
            Log.Message("Initializing app");
            ICommandLineArgumentProvider commandProvider = GetService<ICommandLineArgumentProvider>();
            _CommandOpts = new CommandOptionsClass(commandProvider);
            _searchController = new SearchController();
            _searchController.StartSearch();
            return 0;
        }
        #endregion IApplication Interface Implementation
    }
}
