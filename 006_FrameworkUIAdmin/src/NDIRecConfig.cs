/*
 * Gives ProductConfig fixed answers for one product whose format table is almost empty: every HD
 * and higher format flag is false, and only interlaced SD is true. The three resource paths return
 * empty strings instead of file names. All getters are literals, so there is no state or call
 * order to respect, and any member not overridden uses the ProductConfig default.
 */
namespace Framework.UI.Admin
{
    class NDIRecConfig : ProductConfig
    {
        public override string Name
        {
            get { return "NDIRec"; }
        }

        public override FrameWork.Versions.Base.CLR.ProductType ProductType
        {
            get { return FrameWork.Versions.Base.CLR.ProductType.eNDIRec; }
        }

        public override string VerboseName
        {
            // VerboseName and GenericName return the same text, so whichever one a caller reads
            // yields an identical label.
            get { return "ZennoNia IsoCorder"; }
        }

        public override string GenericName
        {
            get { return "ZennoNia IsoCorder"; }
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
        /// Import is the only media feature turned on; export, social media and the timecode panel
        /// are all off.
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
        /// From here down to Supports720_24p every HD format returns false, as do the 4K and 1440p
        /// flags above, so interlaced SD is the only format flag that is true.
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
            // Together with MinimumResX this requires at least a 1600 x 1050 screen.
            get { return 1050; }
        }

        public override bool SupportsKvm
        {
            // KVM is off, as it is in HLC100Config and NDIXD400Config.
            get { return false; }
        }

        public override string LauncherScriptPath
        {
            get { return string.Empty; }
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
