// Stand-in for the services library's service of the switcher's sources (outside code): plain state.
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;

namespace Components.UI.Services.Services
{
    public class ConnectionsService : IConnectionsService
    {
        public ConnectionsService(ISource[] sources, ISourceCategory[] categories, object destinations, object destinationCategories)
        {
            Sources = sources;
            SourceCategories = categories;
        }

        public ISource[] Sources { get; }
        public ISourceCategory[] SourceCategories { get; }
    }
}
