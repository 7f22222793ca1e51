using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BuildsKeyWordSearchTool
{
    /// <summary>
    /// Worker that pulls search jobs from the controller and hands it the keyword hits of each
    /// file, one result per matching line.
    /// </summary>
    class SearcherClass
    {
        public bool IsComplete { get; set; }
        public SearchState CurState;

        /// <summary>
        /// Busy-polls until someone outside sets IsComplete, reporting IDLE while the queue is
        /// empty.
        /// </summary>
        internal void BeginSearch()
        {
            CurState = SearchState.WORKING;
            IsComplete = false;

            while (IsComplete == false)
            {
                SearchJobClass curJob = BuildsKeyWordSearchToolApp.Current.SearchController.GetSearchJob();
                if (curJob != null)
                {
                    CurState = SearchState.WORKING;
                    Search(curJob);
                }
                else
                {
                    CurState = SearchState.IDLE;
                }
            }
        }

        private void Search(SearchJobClass curJob)
        {
            SearchCriteriaClass criteria = curJob.criteria;
            List<ResultsClass> results = new List<ResultsClass>();
            // Debug blocks and debug lines are skipped only in source files.
            bool isSource = criteria.SrcExtensions.Contains(Path.GetExtension(curJob.filename));
            List<DebugMarker> debugMarkers = criteria.DebugBlockMarkers.FileDebugMarkers ?? new List<DebugMarker>();
            List<StringExclusion> stringExclusions = criteria.StringExclusions.StringExclusions ?? new List<StringExclusion>();
            // Each keyword's exclusion strings, lower-cased once for the whole file.
            Dictionary<string, List<string>> keywordExclusions = criteria.Keywords.Distinct().ToDictionary(k => k,
                k => stringExclusions.Where(e => e.name.ToLower() == k).SelectMany(e => e.exclusions).Select(e => e.ToLower()).ToList());
            string endMarker = null;
            int lineNumber = 0;

            foreach (string fileLine in File.ReadLines(curJob.filename))
            {
                lineNumber++;
                string line = fileLine.ToLower();
                if (isSource)
                {
                    if (endMarker != null)
                    {
                        if (fileLine.Contains(endMarker))
                        {
                            endMarker = null;
                        }
                        continue;
                    }
                    DebugMarker startMarker = debugMarkers.FirstOrDefault(m => fileLine.Contains(m.startMarker));
                    if (startMarker != null)
                    {
                        endMarker = startMarker.endMarker;
                        continue;
                    }
                    if (criteria.DebugLineMarkers.Any(m => line.Contains(m)))
                    {
                        continue;
                    }
                }

                if (line.Length < criteria.MinKeywordLength)
                {
                    continue;
                }

                List<string> found = new List<string>();
                foreach (string keyword in criteria.Keywords)
                {
                    // The keyword's exclusion strings are taken out of the line before it is
                    // looked for, so "latest" is no hit for "test".
                    string searchLine = line;
                    foreach (string exclusion in keywordExclusions[keyword])
                    {
                        searchLine = searchLine.Replace(exclusion, "");
                    }
                    if (searchLine.Contains(keyword))
                    {
                        found.Add(keyword);
                    }
                }

                if (found.Count > 0)
                {
                    found.Sort();
                    ResultsClass res = new ResultsClass();
                    res.FileName = FileUtilities.SuppressFilePath(curJob.filename);
                    res.keywords = found;
                    res.line = line;
                    res.LineNumber = lineNumber;
                    // Lines of files of no known kind are cut as text when long.
                    res.searchFileType = (curJob.searchFileType == SearchFileType.NONE) ? SearchFileType.TEXT : curJob.searchFileType;
                    results.Add(res);
                }
            }

            BuildsKeyWordSearchToolApp.Current.SearchController.AddResult(results);
        }
    }
}
