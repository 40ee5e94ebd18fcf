// Stand-in for the services library's output settings panel (outside code).
using System.Collections;

namespace Components.UI.Services.Interfaces.Entities
{
    public interface IOutputConfigPanel
    {
        /// <summary>The network outputs that clone an output.</summary>
        IList NetoutOutputClones { get; }
    }
}
