namespace BuildsKeyWordSearchTool
{
    /// <summary>
    /// Named after the pack extensions; GetPackType parses the upper-cased extension into it.
    /// </summary>
    internal enum PackType
    {
        NULL,
        RPF,
        ZIP,
        CLIP
    }

    /// <summary>
    /// WORKING comes first so that a worker whose thread has not run yet counts as working.
    /// </summary>
    internal enum ExtractState
    {
        WORKING,
        IDLE
    }

    internal enum SearchState
    {
        WORKING,
        IDLE
    }

    internal enum ResultType
    {
        CONTENT,
        FILENAME,
        RESOURCE
    }

    internal enum SearchFileType
    {
        NONE,
        TEXT,
        SCRIPT,
        CODE
    }
}
