// Stand-in for the framework's online subscription check (outside code, a licence server): it always refuses.
namespace FrameWork.Versions.Base.CLR
{
    public static class ZennoNiaSubscriptionCheck
    {
        /// <summary>Refuses every serial for this device: no days granted.</summary>
        public static int GetDaysLeft(string serial, string hardwareId, out ZennoNiaLrsError error, out string errorText)
        {
            error = ZennoNiaLrsError.LicenseNotValidForDevice;
            errorText = "<response><error>serial not valid for this device</error></response>";
            return 0;
        }

        /// <summary>Refuses the user's details for licence creation: nothing is accepted.</summary>
        public static bool SendUserInfo(string serial, string hardwareId, string name, string email, bool toAllPartners)
        {
            return false;
        }
    }
}
