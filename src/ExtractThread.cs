/*
 * Runs one ExtractionClass job loop on its own thread. Join returns only after the loop ends,
 * which needs Extractor.IsComplete to be set true from outside.
 */
using System.Linq;
using System.Threading;

namespace BuildsKeyWordSearchTool
{
    class ExtractThread
    {
        private Thread _thread;
        private ExtractionClass _extractor;

        internal ExtractThread()
        {
            _extractor = new ExtractionClass();

            _thread = new Thread(() =>
            {
                _extractor.BeginExtraction();
            });
        }

        internal void Start()
        {
            _thread.Start();
            return;
        }

        internal void Join()
        {
            _thread.Join();
            return;
        }

        internal bool IsAlive
        {
            get { return _thread.IsAlive; }
        }

        internal void Abort()
        {
            _thread.Abort();
        }
        
        internal ExtractionClass Extractor
        {
            get { return _extractor; }
        }
    }
}
