// Stand-in for the framework's licence/registration server result codes (outside code).
namespace FrameWork.Versions.Base.CLR
{
    public enum ZennoNiaLrsError
    {
        OK,
        GracePeriod,
        LicenseNotValidForDevice,
        NoActiveLicenseForSerial,
        SubscriptionExpired,
        ServerUnavailable,
        RequiresLegacyRegistration,
        UnknownError
    }
}
