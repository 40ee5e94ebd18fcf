// Stand-in for the services library's service of the switcher's sources and their categories (outside code).
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Services.Interfaces.Services
{
    public interface IConnectionsService
    {
        ISource[] Sources { get; }
        ISourceCategory[] SourceCategories { get; }
    }
}
