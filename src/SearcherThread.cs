using System.Threading;

namespace BuildsKeyWordSearchTool
{
    /// <summary>
    /// Wraps one SearcherClass on its own thread; its loop stops only when IsComplete is set or
    /// the thread is aborted.
    /// </summary>
    class SearcherThread
    {
        private Thread _thread;
        private SearcherClass _searcher;

        internal SearcherThread()
        {
            _searcher = new SearcherClass();

            _thread = new Thread(() =>
            {
                _searcher.BeginSearch();
            });
        }

        internal void Start()
        {
            _thread.Start();
            return;
        }

        internal void Abort()
        {
            _thread.Abort();
        }

        internal SearcherClass Searcher
        {
            get { return _searcher; }
        }
    }
}
