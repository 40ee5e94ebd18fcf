// Stand-in for the framework's product (registration) category enumeration (outside code).
namespace FrameWork.Versions.Base.CLR
{
    public enum ProductCategory
    {
        LegacyHardware,
        NC1IO,
        NonrotatingReducedRedundancy,
        DownloadsOrBackgroundingAndKeeperRedundancy,
        DownloadsOrNonrotatingAndKeeperRedundancy,
        JustTestImage,
        TrialVersion,
        LiveMountOnly
    }
}
