// Stand-in for the services library's source usage flags (outside code).
using System;

namespace Components.UI.Services.Interfaces.Constants
{
    [Flags]
    public enum SourceUsage
    {
        None = 0,
        RealSource = 1,
        VideoSource = 2,
        CrosspointSource = 4
    }
}
