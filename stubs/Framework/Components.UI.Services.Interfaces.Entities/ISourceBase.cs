// Stand-in for the services library's source description (outside code).
namespace Components.UI.Services.Interfaces.Entities
{
    public interface ISourceBase
    {
        string Name { get; }
        string URL { get; }
    }
}
