// Stand-in for the services library's LCD panels of a control surface (outside code).

namespace Components.UI.Services.Services
{
    public class SurfaceLcdPanels
    {
    }
}
