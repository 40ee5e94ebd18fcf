// Stand-in for the services library's source service (outside code).
namespace Components.UI.Services.Interfaces.Services
{
    public interface ISourceService
    {
        /// <summary>Set once the sources have loaded.</summary>
        bool LoadCompleted { get; set; }
    }
}
