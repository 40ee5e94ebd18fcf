/*
 * Supplies one product's fixed ProductConfig answers with the same capability pattern as
 * NDIRecConfig: imports on, every HD and UHD format off, and interlaced SD on. Unlike NDIRecConfig
 * it names a launcher script, while its splash and branding paths stay empty. Each member is a
 * literal getter, so instances hold no state. Anything not overridden comes from ProductConfig,
 * for example SupportLiveText true and SupportsPremiumAccess true.
 */
namespace Framework.UI.Admin
{
    class NDIXD400Config : ProductConfig
    {
        public override string Name
        {
            get { return "NDIXD400"; }
        }

        public override FrameWork.Versions.Base.CLR.ProductType ProductType
        {
            get { return FrameWork.Versions.Base.CLR.ProductType.eNDIXD400; }
        }

        public override string VerboseName
        {
            get { return "NDI ZennoNia Connect PRO"; }
        }

        public override string GenericName
        {
            get { return "ZennoNia Connect "; }
        }

        public override bool UsesTimecodePanel
        {
            get { return false; }
        }

        public override bool UsesExportMedia
        {
            get { return false; }
        }

        /// <summary>
        /// Import is the only media feature switched on; the timecode panel, export and social
        /// media stay off.
        /// </summary>
        public override bool UsesImportMedia
        {
            get { return true; }
        }

        public override bool UsesSocialMedia
        {
            get { return false; }
        }

        public override bool RequiresLatestSessionType
        {
            get { return false; }
        }

        public override bool UsesAnimationStoreCreator
        {
            get { return false; }
        }

        public override bool Supports4kp60
        {
            get { return false; }
        }

        public override bool Supports4kp30
        {
            get { return false; }
        }

        public override bool Supports1440_60p
        {
            get { return false; }
        }

        /// <summary>
        /// Every progressive HD flag from 1080p60 through 720p24 is false, as are the 4K and 1440p
        /// flags above.
        /// </summary>
        public override bool Supports1080_60p
        {
            get { return false; }
        }

        public override bool Supports1080_30p
        {
            get { return false; }
        }

        public override bool Supports1080_24p
        {
            get { return false; }
        }

        public override bool Supports720_30p
        {
            get { return false; }
        }

        public override bool Supports720_24p
        {
            get { return false; }
        }

        public override bool SupportsProgressiveSd
        {
            get { return false; }
        }

        public override bool SupportsInterlacedSd
        {
            get { return true; }
        }

        public override bool SupportsNtscJ
        {
            get { return false; }
        }

        public override string ProductID
        {
            get { return "XX"; }
        }

        public override string UpdateVersion
        {
            get { return "XX"; }
        }

        public override string UpdateLevel
        {
            get { return "??"; }
        }

        public override int MinimumResX
        {
            get { return 1600; }
        }

        public override int MinimumResY
        {
            // Pairs with MinimumResX for a required display of at least 1600 x 1050.
            get { return 1050; }
        }

        public override bool SupportsKvm
        {
            get { return false; }
        }

        public override string LauncherScriptPath
        {
            // This is the only non-empty path in the class. Like the other configs' launcher
            // scripts, it is a bare file name with no folder part.
            get { return "NDIViewer.xml"; }
        }

        public override string AppSplashPath
        {
            get { return string.Empty; }
        }

        public override string BrandingPath
        {
            get { return string.Empty; }
        }
    }
}
