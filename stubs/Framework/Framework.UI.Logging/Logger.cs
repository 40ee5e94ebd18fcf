// Stand-in for the framework's trace logger (outside code): writes to the debug output.
namespace Framework.UI.Logging
{
    public class Logger
    {
        public Logger(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Trace(string key, string text, int level)
        {
            System.Diagnostics.Debug.WriteLine(Name + " [" + level + "] " + key + ": " + text);
        }
    }
}
