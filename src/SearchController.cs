/*
 * Drives a keyword search over a file or directory tree given by the command options. It lists
 * files, drops excluded ones and extracts pack files on a pool of worker threads. It then searches
 * file names, builds a resource list and searches file contents on a second pool. Workers share
 * state with the controller only through the locked job queues, error queue and result list in the
 * Thread Jobs region. When pack files are found, RunSearch hands off to RunExtracts, which calls
 * RunSearch again with isExtracted set, so the second pass searches the extracted output instead
 * of the packs. StartSearch wraps the run with removal of temp_extract folders, depending on which
 * block mode is active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Threading;

namespace BuildsKeyWordSearchTool
{
    internal class SearchController
    {
        /// <summary>
        /// Worker counts for the two pools; RunExtracts and RunFileSearch each create this many
        /// threads.
        /// </summary>
        readonly int NumberOfExtractThreads = 3;
        readonly int NumberOfSearchThreads = 8;

        /// <summary>
        /// The job queues, error queue and result list are shared with worker threads and are
        /// changed only through the Thread Jobs methods, each under a lock on the collection
        /// itself.
        /// </summary>
        Queue<SearchJobClass> _searchJobs;
        Queue<ExtractJobClass> _extractJobs;
        Queue<string> _extractErrors;
        List<ExtractThread> _extractionThreads;
        List<SearcherThread> _searcherThreads;
        List<ResultsClass> _results;
        SearchCriteriaClass _criteria;
        /// <summary>
        /// Suffixes that mark a pack file. GetPackType turns each one into a PackType name, so
        /// every entry needs a matching enum member. The constructor drops .clip unless clip
        /// extraction is enabled.
        /// </summary>
        List<String> _packExtensions = new List<String> { ".rpf", ".clip", ".zip" };

        /// <summary>
        /// Raised with every queued extract job and used as the denominator of the extraction
        /// progress line.
        /// </summary>
        int _totalExtractJobs = 0;
        /// <summary>
        /// Number of files handed to the content search in the last RunSearch pass; StartSearch
        /// passes it to the content results writer.
        /// </summary>
        int _totalFiles = 0;
        /// <summary>
        /// Creates the criteria, which loads the input lists, so the command options must already
        /// be available when this runs.
        /// </summary>
        internal SearchController()
        {
            _criteria = new SearchCriteriaClass();
            _extractJobs = new Queue<ExtractJobClass>();
            _searchJobs = new Queue<SearchJobClass>();
            _extractErrors = new Queue<string>();

            _extractionThreads = new List<ExtractThread>();
            _searcherThreads = new List<SearcherThread>();
            _results = new List<ResultsClass>();

            if (!BuildsKeyWordSearchToolApp.Current.CommandOpts.ExtractClips)
            {
                LogController.WriteInfo("Removing Clip from valid extraction types", true);
                _packExtensions.Remove(".clip");
            }
        }

        /// <summary>
        /// Starts a search on the configured path for the specified criteria
        /// </summary>
        internal void StartSearch()
        {
            // Start blocks and unblocked runs clear old extract folders first, while continue and
            // end blocks reuse what an earlier block extracted.
            if (!BuildsKeyWordSearchToolApp.Current.CommandOpts.IsContinueBlock && !BuildsKeyWordSearchToolApp.Current.CommandOpts.IsEndBlock)
            {
                CheckAndRemoveExtract();
            }

            // In continue and end blocks the files count as already extracted, so RunSearch skips
            // pack files and extracts nothing.
            bool isExtracted = BuildsKeyWordSearchToolApp.Current.CommandOpts.IsContinueBlock || BuildsKeyWordSearchToolApp.Current.CommandOpts.IsEndBlock;
            RunSearch(isExtracted);

            if (BuildsKeyWordSearchToolApp.Current.CommandOpts.SearchContents)
            {
                ResultWriter.WriteResults(_results, ResultType.CONTENT, _totalFiles);
            }

            // Extract folders are removed afterwards only by an end block or an unblocked run;
            // start and continue blocks leave them in place for the next block.
            if (!BuildsKeyWordSearchToolApp.Current.CommandOpts.IsStartBlock && !BuildsKeyWordSearchToolApp.Current.CommandOpts.IsContinueBlock)
            {
                CheckAndRemoveExtract();
            }
        }

        /// <summary>
        /// Lists candidate files and sorts them into pack files and searchable files. With
        /// isExtracted false and any pack file present it only extracts and returns, and
        /// RunExtracts then calls back here with true for the actual search.
        /// </summary>
        private void RunSearch(bool isExtracted)
        {
            string[] allFiles;

            // see if we are looking for one file
            if (File.Exists(BuildsKeyWordSearchToolApp.Current.CommandOpts.Paths))
            {
                // A single-file path searches that file on the first pass; on the extracted pass
                // it reads everything under a temp_extract folder beside the file instead.
                if (!isExtracted)
                {
                    
                    allFiles = new string[] { BuildsKeyWordSearchToolApp.Current.CommandOpts.Paths };
                }
                else
                {
                    string dir = new FileInfo(BuildsKeyWordSearchToolApp.Current.CommandOpts.Paths).Directory.FullName;
                    string extractFolder = Path.Combine(dir, "temp_extract");
                    allFiles = Directory.GetFiles(extractFolder, "*.*", SearchOption.AllDirectories);
                }
            }
            else
            {
                allFiles = Directory.GetFiles(BuildsKeyWordSearchToolApp.Current.CommandOpts.Paths, "*.*", SearchOption.AllDirectories);
            }

            // clean up the slashes
            allFiles = allFiles.Select(f => f.Replace('\\', '/')).ToArray();

            List<String> FilesToSearch = new List<string>();
            List<string> FilesToExtract = new List<string>();
            List<string> allExtensions = new List<string>();
            //find all the packfiles we need to extract
            foreach (string file in allFiles)
            {
                // Exclusions are tested on the lowercased path, while the pack suffix test below
                // uses the path with its case as listed.
                if (!CheckIfExcluded(file.ToLower()))
                {
                    //check if we are currently extracted, we don't want these files in that case
                    bool isPackFile = _packExtensions.Any(f => file.EndsWith(f));
                    // On the extracted pass pack files are dropped entirely, so they appear
                    // neither in the search list nor in the extension summary.
                    if (isExtracted && isPackFile)
                        continue;

                    if (isPackFile)
                    {
                        FilesToExtract.Add(file);
                        continue;
                    }
                    else
                    {
                        FilesToSearch.Add(file);
                        allExtensions.Add(Path.GetExtension(file));
                    }
                }
            }

            // The early return skips the file-name, resource and content searches here; they run
            // inside the RunSearch(true) call made at the end of RunExtracts.
            if (!isExtracted && FilesToExtract.Count > 0)
            {
                LogController.WriteInfo("Extracting Files", true);
                RunExtracts(FilesToExtract);
                return;
            }

            LogController.WriteInfo("\nFiles Found with Extensions: " + string.Join(",", allExtensions.Distinct()), true);

            // Resource generation sees allFiles, which still holds excluded and pack files.
            // File-name search narrows to FilesToSearch unless SearchExcludedNames is set.
            if (BuildsKeyWordSearchToolApp.Current.CommandOpts.GenerateResources)
                GenerateResources(allFiles);

            if (BuildsKeyWordSearchToolApp.Current.CommandOpts.SearchFileNames)
                SearchFileNames(BuildsKeyWordSearchToolApp.Current.CommandOpts.SearchExcludedNames ? allFiles : FilesToSearch.ToArray());

            if (BuildsKeyWordSearchToolApp.Current.CommandOpts.SearchContents)
                RunFileSearch(FilesToSearch);

            // Set after the searches, and on the extract path by the nested pass, so StartSearch
            // reads the count from the final pass.
            _totalFiles = FilesToSearch.Count;
            return;
        }

        /// <summary>
        /// Queues one job per pack file and starts the extract pool, then polls every 500 ms until
        /// no worker reports WORKING. It then flags the workers complete, aborts them, prints
        /// queued errors and re-runs the search over the extracted files. It runs at most once per
        /// StartSearch, so the thread list is filled only once.
        /// </summary>
        private void RunExtracts(List<String> FilesToExtract)
        {
            foreach (String file in FilesToExtract)
            {
                ProcessExtractFile(file);
            }

            for (int i = 0; i < NumberOfExtractThreads; i++)
            {
                _extractionThreads.Add(new ExtractThread());
            }

            foreach (ExtractThread t in _extractionThreads)
            {
                t.Start();
            }

            //Check for completion
            while (true)
            {
                // Completion is detected when no worker reports WORKING. A worker that has not run
                // yet reads WORKING, and the states are read under the lock that workers take a job
                // under, so a job just taken is not missed.
                List<bool> Statuses;
                lock (this)
                {
                    Statuses = _extractionThreads.Select(e => e.Extractor.CurState == ExtractState.WORKING).ToList();
                }
                bool Result = Statuses.Any(w => w == true);
                int NumberOfThreads = 0;

                foreach (bool b in Statuses)
                {
                    if (b)
                    {
                        NumberOfThreads++;
                    }
                }
                // The job figure counts queued plus in-progress jobs against all jobs ever queued;
                // for example, 5 queued and 2 active out of 12 shows Jobs 7/12.
                Console.Write($"\rActive Extracting Threads {NumberOfThreads}/{_extractionThreads.Count} Jobs {_extractJobs.Count + NumberOfThreads}/{_totalExtractJobs}     ");

                if (!Result)
                {
                    foreach (ExtractThread et in _extractionThreads)
                    {
                        et.Extractor.IsComplete = true;
                    }
                    break;
                }
                Thread.Sleep(500);
            }

            foreach (ExtractThread t in _extractionThreads)
            {
                t.Abort();
            }
            Console.Write("\n");

            if (_extractErrors.Count > 0)
            {
                // Queued error file names are printed in red, after which the console colour is
                // set to white.
                Console.ForegroundColor = ConsoleColor.Red;
                LogController.WriteError("Errors during Extractions:", true);
                while (_extractErrors.Count > 0)
                {
                    LogController.WriteError(_extractErrors.Dequeue(), true);
                }
                Console.ForegroundColor = ConsoleColor.White;
            }

            //restart search now we have extracted files
            RunSearch(true);
        }

        /// <summary>
        /// Builds an extract job from the file's pack suffix; a file whose suffix is not in
        /// _packExtensions gets PackType.NULL and is not queued.
        /// </summary>
        private void ProcessExtractFile(string file)
        {
            ExtractJobClass tempExtractJob = new ExtractJobClass();
            tempExtractJob.fileName = file;
            tempExtractJob.type = GetPackType(file);

            //Should never return NULL but to be safe
            if (tempExtractJob.type != PackType.NULL)
                AddExtractJob(tempExtractJob);
        }

        /// <summary>
        /// Queues a content job per file, but only when at least one keyword is loaded; with none,
        /// the pool still starts and finds an empty queue. The search type comes from the extension
        /// via GetSearchFileType.
        /// </summary>
        private void RunFileSearch(List<string> FilesToSearch)
        {
            foreach (string f in FilesToSearch)
            {
                SearchJobClass tempSearchJob = new SearchJobClass();
                tempSearchJob.filename = f;
                tempSearchJob.criteria = _criteria;
                tempSearchJob.searchFileType = GetSearchFileType(f);
                if (_criteria.Keywords.Count > 0)
                    AddSearchJob(tempSearchJob);
            }

            // Snapshot of the queue size before workers start taking jobs, used as the fixed
            // denominator of the progress line.
            int totalJobSize = _searchJobs.Count;
            for (int i = 0; i < NumberOfSearchThreads; i++)
            {
                _searcherThreads.Add(new SearcherThread());
            }

            LogController.WriteInfo("Searching Files", true);

            foreach (SearcherThread t in _searcherThreads)
            {
                t.Start();
            }

            //Check for completion
            while (true)
            {
                // Progress shows jobs still queued against the starting total; for example, 30
                // left of 100 shows Jobs 30/100.
                var Statuses = _searcherThreads.Select(e => e.Searcher.CurState == SearchState.WORKING).ToList();
                bool Result = Statuses.Any(w => w == true);
                int NumberOfThreads = 0;
                foreach (bool b in Statuses)
                {
                    if (b)
                    {
                        NumberOfThreads++;
                    }
                }
                if (!Result)
                {
                    foreach (SearcherThread st in _searcherThreads)
                    {
                        st.Searcher.IsComplete = true;
                    }
                    //finished writing so clear it and exit the loop
                    Console.Write($"\rActive Searcher Threads {NumberOfThreads}/{_searcherThreads.Count} Jobs {_searchJobs.Count}/{totalJobSize}     ");
                    break;
                }
                Console.Write($"\rActive Searcher Threads {NumberOfThreads}/{_searcherThreads.Count} Jobs {_searchJobs.Count}/{totalJobSize}     ");
                Thread.Sleep(500);
            }

            foreach (SearcherThread t in _searcherThreads)
            {
                t.Abort();
            }
            Console.Write("\n");

            LogController.WriteInfo($"Finished searching {FilesToSearch.Count} and reported {_results.Count} results", true);
        }

        /// <summary>
        /// Case-insensitive. A path is excluded if it contains any Exclusions entry anywhere or
        /// ends with any ExtensionExclusions entry, so an exclusion of 'test' also drops
        /// '/src/latest/a.cpp'. Empty lists exclude nothing.
        /// </summary>
        private bool CheckIfExcluded(string file)
        {
            if (_criteria.Exclusions.Any(s => file.ToLower().Contains(s.ToLower())))
                return true;

            if (_criteria.ExtensionExclusions.Any(s => file.ToLower().EndsWith(s.ToLower())))
                return true;

            return false;
        }

        /// <summary>
        /// Checks for the extraction output directory and removes it
        /// </summary>
        private void CheckAndRemoveExtract()
        {

            // A single-file Paths is reduced to its folder, which also covers a temp_extract
            // folder created beside that file.
            string dir = BuildsKeyWordSearchToolApp.Current.CommandOpts.Paths;
            if (File.Exists(dir))
            {
                // Its a single file so get the folder
                dir = new FileInfo(dir).Directory.FullName;
            }

            // Folders are found through the files under them, so a temp_extract folder with no
            // files anywhere in its tree is not found.
            string[] allFiles = Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories);

            // The greedy, case-insensitive group captures up to the last temp_extract in a path:
            // 'C:/a/temp_extract/b/temp_extract/x.txt' gives 'C:/a/temp_extract/b/temp_extract'.
            Regex splitRegex = new Regex(@"(.*temp_extract)", RegexOptions.IgnoreCase);

            //split into extraction locations and return the extraction path so we can clean up
            var allExtractFolders = allFiles.Where(f => f.ToLower().Contains("temp_extract")).Select(f => splitRegex.Match(f).Groups[1].Value).Distinct().ToArray();

            foreach (string folder in allExtractFolders)
            {
                // A nested folder can already be gone because its parent was deleted first, and a
                // match that ends inside a file name is not a folder; the existence check skips
                // both.
                if (Directory.Exists(folder))
                {
                    LogController.WriteInfo("Removing existing temp extract folder " + folder, true);
                    Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>
        /// The extension match is case-sensitive, so '.SC' or '.CPP' yield NONE. '.cs' maps to CODE
        /// here although it is absent from the criteria's SrcExtensions.
        /// </summary>
        private SearchFileType GetSearchFileType(string file)
        {
            string ext = Path.GetExtension(file);
            switch (ext)
            {
                case ".sc":
                case ".sch":
                    return SearchFileType.SCRIPT;
                case ".cpp":
                case ".h":
                case ".cs":
                    return SearchFileType.CODE;
                default:
                    return SearchFileType.NONE;
            }
        }

        /// <summary>
        /// Matches keywords as substrings of the lowercased path returned by SuppressFilePath;
        /// keywords loaded through GetFileLines are already lowercase. With NoMatchPaths only the
        /// text after the last '/' is tested, relying on the '/' separators produced in RunSearch.
        /// </summary>
        private void SearchFileNames(string[] allfiles)
        {
            List<ResultsClass> FileNameResults = new List<ResultsClass>();
            int FilesSearched = 0;
            LogController.WriteInfo("Searching Filenames", true);

            foreach (string file in allfiles)
            {
                string suppressedFile = FileUtilities.SuppressFilePath(file).ToLower();

                List<string> matches;

                if (!BuildsKeyWordSearchToolApp.Current.CommandOpts.NoMatchPaths)
                    matches = _criteria.Keywords.Where(k => suppressedFile.Contains(k)).ToList();
                else
                    matches = _criteria.Keywords.Where(k => suppressedFile.Split('/').Last().Contains(k)).ToList();

                // Sorting gives each result an alphabetical keyword order, whatever the order of
                // the keyword file.
                matches.Sort();

                if (matches.Count > 0)
                {
                    ResultsClass res = new ResultsClass();
                    res.FileName = suppressedFile;
                    res.keywords = matches;
                    FileNameResults.Add(res);
                }

                FilesSearched++;

                // Shows files remaining, counting down from the total.
                Console.Write($"\rSearching Filenames {allfiles.Length - FilesSearched} / {allfiles.Length}       ");
            }
            Console.Write("\n");

            LogController.WriteInfo($"Finished Searching {allfiles.Length} files for keywords. Total Results: {FileNameResults.Count}", true);

            ResultWriter.WriteResults(FileNameResults, ResultType.FILENAME, allfiles.Length);
        }

        /// <summary>
        /// Collects every file whose shortened path ends with a ResourceList entry, compared
        /// case-insensitively. Because it receives allFiles, this includes excluded and pack files,
        /// and the results carry no keywords.
        /// </summary>
        private void GenerateResources(string[] allFiles)
        {
            List<ResultsClass> allResources = new List<ResultsClass>();
            foreach (string file in allFiles)
            {
                string suppressedFile = FileUtilities.SuppressFilePath(file);
                if (_criteria.ResourceList.Any(s => suppressedFile.ToLower().EndsWith(s.ToLower())))
                {
                    ResultsClass newResource = new ResultsClass();
                    newResource.FileName = suppressedFile;
                    allResources.Add(newResource);
                }
            }

            ResultWriter.WriteResults(allResources, ResultType.RESOURCE, allFiles.Length);
        }

        #region Thread Jobs
        /// <summary>
        /// Each lock is on the collection it guards, so the search queue, extract queue, error
        /// queue and result list do not block one another.
        /// </summary>
        internal void AddSearchJob(SearchJobClass newJob)
        {
            lock (_searchJobs)
            {
                _searchJobs.Enqueue(newJob);
            }
        }

        /// <summary>
        /// _totalExtractJobs is raised under the same lock, so jobs queued while extraction is
        /// running also raise the progress total.
        /// </summary>
        internal void AddExtractJob(ExtractJobClass newJob)
        {
            lock (_extractJobs)
            {
                _totalExtractJobs++;
                _extractJobs.Enqueue(newJob);
            }
        }

        internal void AddExtractError(string filename)
        {
            lock (_extractErrors)
            {
                _extractErrors.Enqueue(filename);
            }
        }

        internal void AddResult(List<ResultsClass> curResults)
        {
            lock (_results)
            {
                _results.AddRange(curResults);
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the queue is empty.
        /// </summary>
        internal SearchJobClass GetSearchJob()
        {
            lock (_searchJobs)
            {
                if (_searchJobs.Count > 0)
                {
                    return _searchJobs.Dequeue();
                }
                return null;
            }
        }

        internal ExtractJobClass GetExtractJob()
        {
            lock (_extractJobs)
            {
                if (_extractJobs.Count > 0)
                {
                    return _extractJobs.Dequeue();
                }
                return null;
            }
        }

        #endregion
        /// <summary>
        /// Maps the first listed suffix that the name ends with to PackType by stripping the dot
        /// and uppercasing, so '.rpf' parses as RPF. Enum.Parse throws if no member has that name,
        /// and names with no pack suffix give NULL.
        /// </summary>
        internal PackType GetPackType(string filename)
        {
            PackType currentPackType = PackType.NULL;

            foreach (string packExtension in _packExtensions)
            {
                if (filename.EndsWith(packExtension))
                {
                    currentPackType = (PackType)Enum.Parse(typeof(PackType), packExtension.TrimStart('.').ToUpper());
                    break;
                }
            }
            return currentPackType;
        }

        /// <summary>
        /// Queues extraction jobs for all the packfiles in the given folder, if it exists
        /// </summary>
        /// <param name="directory"></param>
        internal void QueuePackFiles(string directory)
        {
            // A missing directory queues nothing. Otherwise, pack files anywhere below it pass
            // through the same exclusion check and ProcessExtractFile as in RunSearch, raising the
            // extract total.
            if (!Directory.Exists(directory))
                return;
            string[] allFiles = Directory.GetFiles(directory, "*.*", SearchOption.AllDirectories);
            //find all the packfiles we need to extract
            foreach (string file in allFiles)
            {
                if (!CheckIfExcluded(file.ToLower()))
                {
                    if (_packExtensions.Any(f => file.EndsWith(f)))
                    {
                        ProcessExtractFile(file);
                        continue;
                    }
                }
            }
        }
    }
}
