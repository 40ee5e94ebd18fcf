// Stand-in for the shortcuts library's delegate option (outside code).
namespace Components.UI.Shortcuts
{
    public class DelegateOption
    {
        public DelegateOption(string prefix)
        {
            Prefix = prefix;
        }

        /// <summary>The shortcut prefix the option's shortcuts start with.</summary>
        public string Prefix { get; }
    }
}
