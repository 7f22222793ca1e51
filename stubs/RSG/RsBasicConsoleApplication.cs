// Stand-in for the outside library RSG.Editor.Controls: the base class of a console program that
// parses the registered long options, hands them out and runs ConsoleMain.
using System;
using System.Collections.Generic;
using RSG.Base.Logging;
using RSG.Base.OS;

namespace RSG.Editor.Controls
{
    public abstract class RsBasicConsoleApplication : ICommandLineArgumentProvider
    {
        private readonly Dictionary<string, LongOption> _options = new Dictionary<string, LongOption>();
        private readonly Dictionary<string, object> _arguments = new Dictionary<string, object>();
        private readonly ILog _log = new ConsoleLog();

        protected ILog Log
        {
            get { return _log; }
        }

        protected void RegisterCommandlineArg(LongOption option)
        {
            _options[option.Name] = option;
        }

        /// <summary>
        /// Hands out the parsed command line as ICommandLineArgumentProvider.
        /// </summary>
        protected T GetService<T>() where T : class
        {
            return this as T;
        }

        protected abstract int ConsoleMain();

        /// <summary>
        /// Parses "--name", "--name=value" for a Required or Optional option and, for a Required
        /// option, "--name value"; a bare option's value is true. A bad command line or an
        /// exception out of ConsoleMain is logged and gives 1.
        /// </summary>
        public int Run(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                int equals = arg.IndexOf('=');
                string name = arg.StartsWith("--") ? (equals < 0 ? arg.Substring(2) : arg.Substring(2, equals - 2)) : null;
                LongOption option;
                if (name == null || !_options.TryGetValue(name, out option))
                {
                    _log.Error("Unknown argument: " + arg);
                    return 1;
                }
                if (equals >= 0 && option.Type == LongOption.ArgType.None)
                {
                    _log.Error("Option --" + name + " takes no value");
                    return 1;
                }
                if (equals >= 0)
                {
                    _arguments[name] = arg.Substring(equals + 1);
                }
                else if (option.Type == LongOption.ArgType.Required)
                {
                    if (i + 1 >= args.Length)
                    {
                        _log.Error("Option --" + name + " needs a value");
                        return 1;
                    }
                    _arguments[name] = args[++i];
                }
                else
                {
                    _arguments[name] = true;
                }
            }

            try
            {
                return ConsoleMain();
            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
                return 1;
            }
        }

        bool ICommandLineArgumentProvider.ContainsOption(string name)
        {
            return _arguments.ContainsKey(name);
        }

        object ICommandLineArgumentProvider.this[string name]
        {
            get { return _arguments[name]; }
        }
    }
}
