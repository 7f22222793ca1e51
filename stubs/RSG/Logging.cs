// Stand-in for the outside library RSG.Base.Logging: the log interface and a console log.
using System;

namespace RSG.Base.Logging
{
    public interface ILog
    {
        void Message(string message);
        void Error(string message);
    }

    /// <summary>
    /// Writes messages to standard output and errors to standard error.
    /// </summary>
    internal class ConsoleLog : ILog
    {
        public void Message(string message)
        {
            Console.Out.WriteLine(message);
        }

        public void Error(string message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
