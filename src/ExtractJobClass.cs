/*
 * One queued archive extraction: the archive path and its pack type.
 */
namespace BuildsKeyWordSearchTool
{
    class ExtractJobClass
    {
        internal string fileName { get; set; }
        internal PackType type { get; set; }
    }
}
