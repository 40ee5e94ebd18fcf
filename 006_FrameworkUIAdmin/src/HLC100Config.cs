/*
 * Fills in ProductConfig for one product with constant answers: display names, the ProductType
 * enum value, which UI features are on, which video formats it offers, the minimum screen size,
 * and the launcher script, splash and branding image paths. Every getter returns a literal, so
 * nothing is cached, read from disk or tied to call order. Members it does not override keep the
 * ProductConfig defaults, for example SupportsHevc false and Maximum4KDisplaysSupported 1.
 */
namespace Framework.UI.Admin
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class HLC100Config : ProductConfig
    {
        public override string Name
        {
            get { return "HLC100"; }
        }

        public override FrameWork.Versions.Base.CLR.ProductType ProductType
        {
            get { return FrameWork.Versions.Base.CLR.ProductType.eHLC100; }
        }

        public override string VerboseName
        {
            get { return "Lorvolin AV-HLC100"; }
        }

        public override string GenericName
        {
            get { return "AV-HLC100"; }
        }

        public override bool UsesTimecodePanel
        {
            get { return false; }
        }

        public override bool UsesExportMedia
        {
            get { return false; }
        }

        public override bool UsesImportMedia
        {
            get { return false; }
        }

        public override bool UsesSocialMedia
        {
            get { return false; }
        }

        public override bool RequiresLatestSessionType
        {
            get { return true; }
        }

        public override bool UsesAnimationStoreCreator
        {
            get { return false; }
        }

        /// <summary>
        /// The 4Kp60, 4Kp30 and 1440p60 flags are all off, so 1080p60 is the highest format this
        /// product reports.
        /// </summary>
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

        public override bool Supports1080_60p
        {
            get { return true; }
        }

        public override bool Supports1080_30p
        {
            get { return true; }
        }

        public override bool Supports1080_24p
        {
            get { return true; }
        }

        public override bool Supports720_30p
        {
            get { return true; }
        }

        public override bool Supports720_24p
        {
            get { return true; }
        }

        /// <summary>
        /// For standard definition only the interlaced form is offered; progressive SD and NTSC-J
        /// are both off.
        /// </summary>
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
            get { return "??"; }
        }

        public override string UpdateVersion
        {
            get { return "??"; }
        }

        public override string UpdateLevel
        {
            get { return "??"; }
        }

        public override int MinimumResX
        {
            // Together with MinimumResY this asks for at least a 1600 x 900 display; the other
            // configs in these files ask for 1600 x 1050.
            get { return 1600; }
        }

        public override int MinimumResY
        {
            get { return 900; }
        }

        public override bool SupportsKvm
        {
            get { return false; }
        }

        public override string LauncherScriptPath
        {
            get { return "HLC100.xml"; }
        }

        /// <summary>
        /// AppSplashPathForThisCulture derives a localized name from this path: for culture en-US
        /// it gives Images\GenericAppSplashScreen.en-US.bmp.
        /// </summary>
        public override string AppSplashPath
        {
            get { return "Images/GenericAppSplashScreen.bmp"; }
        }

        public override string BrandingPath
        {
            get { return "Images/GenericZennoNiaLogo.PNG"; }
        }
    }
}
