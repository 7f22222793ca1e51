/*
 * Writes info and error messages to the app's log through Current. By default it pauses the
 * calling thread for 10 ms after each message; passing delay false skips the pause.
 */
using RSG.Base.Logging;
using System.Threading;

namespace BuildsKeyWordSearchTool
{
    internal static class LogController
    {
        private static ILog _log
        {
            get
            {
                return BuildsKeyWordSearchToolApp.Current.AppLog;
            }
        }

        internal static void WriteInfo(string message, bool delay = true)
        {
            _log.Message(message);
            if (delay)
            {
                Thread.Sleep(10);
            }
        }

        internal static void WriteError(string message, bool delay = true)
        {
            _log.Error(message);
            if (delay)
            {
                Thread.Sleep(10);
            }
        }
    }
}
