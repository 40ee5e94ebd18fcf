// Stand-in for the licence library's controller (outside code): this machine has no licence containers
// and every lease is refused.
using System;
using System.Collections.Generic;

namespace Framework.VizLic.CLR
{
    public class VizLicenseController
    {
        public VizLicenseController(AppId app, VizLicense license)
        {
            App = app;
            License = license;
        }

        public AppId App { get; }
        public VizLicense License { get; }

        public IReadOnlyList<Container> GetContainers()
        {
            return new List<Container>();
        }

        /// <summary>Returns the licences that could not be leased: here the main one and every additional one.</summary>
        public List<VizLicenseInfo> Lease(Container container, List<VizLicense> additionalLicenses)
        {
            var refused = new List<VizLicenseInfo> { new VizLicenseInfo { License = License } };
            foreach (var license in additionalLicenses)
                refused.Add(new VizLicenseInfo { License = license });
            return refused;
        }

        public VizLicenseInfo GetLicenseInfo(Container container, VizLicense license)
        {
            throw new InvalidOperationException("No licence " + license + " is leased.");
        }
    }
}
