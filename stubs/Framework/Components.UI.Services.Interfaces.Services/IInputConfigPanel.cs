// Stand-in for the services library's view of the input settings panel (outside code).
using System.Collections;

namespace Components.UI.Services.Interfaces.Services
{
    public interface IInputConfigPanel
    {
        IList NetoutInputClones { get; }
        IList NetoutDDRClones { get; }
    }
}
