// Stand-in for the services library's source category (outside code).
namespace Components.UI.Services.Interfaces.Entities
{
    public class SourceCategory
    {
        public SourceCategory(string name, object tag)
        {
            Name = name;
            Tag = tag;
        }

        public string Name { get; }
        public object Tag { get; }
    }
}
