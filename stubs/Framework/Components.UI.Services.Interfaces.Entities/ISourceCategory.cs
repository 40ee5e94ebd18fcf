// Stand-in for the services library's category of sources contract (outside code).
namespace Components.UI.Services.Interfaces.Entities
{
    public interface ISourceCategory
    {
        string Name { get; }
        ISource[] Sources { get; }
    }
}
