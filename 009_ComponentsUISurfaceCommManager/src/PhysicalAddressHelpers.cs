/*
 * Extension that renders a PhysicalAddress as uppercase two-digit hex bytes joined by a separator,
 * so bytes 0, 26, 43 become "00-1A-2B" by default.
 */
using System.Linq;
using System.Net.NetworkInformation;

namespace Components.UI.SurfaceCommManager
{
    public static class PhysicalAddressHelpers
    {
        public static string Format(this PhysicalAddress address, string separator = "-")
        {
            return string.Join(separator, address
                .GetAddressBytes()
                .Select(b => b.ToString("X2"))
                .ToArray());
        }
    }
}
