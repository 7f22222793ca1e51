// Stand-in for the outside library RSG.Base.OS: long option definitions and the parsed arguments.
namespace RSG.Base.OS
{
    public class LongOption
    {
        public enum ArgType
        {
            None,
            Required,
            Optional
        }

        public LongOption(string name, ArgType argType, string description)
        {
            Name = name;
            Type = argType;
        }

        public string Name { get; private set; }
        public ArgType Type { get; private set; }
    }

    public interface ICommandLineArgumentProvider
    {
        bool ContainsOption(string name);

        /// <summary>
        /// The option's value: its text, or the boolean true for a bare option.
        /// </summary>
        object this[string name] { get; }
    }
}
