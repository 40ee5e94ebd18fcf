// Stand-in for the licence library's licence information (outside code).
using System;

namespace Framework.VizLic.CLR
{
    public class VizLicenseInfo
    {
        public VizLicense License { get; set; }
        public DateTime ExDate { get; set; }
        public bool IsLicensePermanent { get; set; }
    }
}
