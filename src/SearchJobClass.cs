namespace BuildsKeyWordSearchTool
{
    /// <summary>
    /// A queued unit of search work: the file, the criteria to search it with and its kind.
    /// </summary>
    class SearchJobClass
    {
        internal string filename { get; set; }
        internal SearchCriteriaClass criteria { get; set; }
        internal SearchFileType searchFileType { get; set; }
    }
}
