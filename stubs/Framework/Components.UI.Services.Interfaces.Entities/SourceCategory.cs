// Stand-in for the services library's category of sources (outside code).
namespace Components.UI.Services.Interfaces.Entities
{
    public class SourceCategory : ISourceCategory
    {
        public SourceCategory(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public object Tag { get; set; }
        /// <summary>The category's sources; empty until set.</summary>
        public ISource[] Sources { get; set; } = new ISource[0];
    }
}
