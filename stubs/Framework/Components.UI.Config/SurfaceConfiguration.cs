// Stand-in for the config library's list of supported control surfaces (outside code): plain state.
using System.Collections.Generic;

namespace Components.UI.Config
{
    public static class SurfaceConfiguration
    {
        public static bool AreAllSurfacesSupported { get; set; }
        public static List<string> SupportedSurfaces { get; } = new List<string>();
        public static List<string> AdditionalSupportedSurfaces { get; } = new List<string>();

        public static void SetSupportedSurfaces(List<string> surfaces)
        {
            SupportedSurfaces.Clear();
            SupportedSurfaces.AddRange(surfaces);
        }

        public static void SetAdditionalSupportedSurfaces(List<string> surfaces)
        {
            AdditionalSupportedSurfaces.Clear();
            AdditionalSupportedSurfaces.AddRange(surfaces);
        }
    }
}
