// Stand-in for the services library's grab (still capture) service (outside code).
using System.Collections;

namespace Components.UI.Services.Interfaces.Services
{
    public interface IGrabService
    {
        /// <summary>The outputs a grab can be taken from.</summary>
        IEnumerable GetOutputGrabSources();
    }
}
