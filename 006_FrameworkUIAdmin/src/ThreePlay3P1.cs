/*
 * Answers one product's settings with constants and carries one piece of per-instance state:
 * NumInputs, read and written through the _numInputs field. That field starts at 4 and changes
 * only when a caller assigns it. This is the only config in these files that offers NTSC-J. It
 * uses its own launcher script, splash image and branding image rather than the shared ones.
 */
namespace Framework.UI.Admin
{
    public class ThreePlay3P1 : ThreePlayBaseConfig
    {
        /// <summary>
        /// A set changes only this instance, since _numInputs is an instance field. No range check
        /// is made, so zero or negative values are stored as given.
        /// </summary>
        public override int NumInputs
        {
            get { return _numInputs; }
            set { _numInputs = value; }
        }
        public override string Name
        {
            get { return "3P1"; }
        }

        public override FrameWork.Versions.Base.CLR.ProductType ProductType
        {
            get { return FrameWork.Versions.Base.CLR.ProductType.e3Play3P1; }
        }

        public override string VerboseName
        {
            get { return "3Play 3P1"; }
        }

        public override string GenericName
        {
            get { return "3Play"; }
        }

        public override bool UsesTimecodePanel
        {
            get { return true; }
        }

        public override bool UsesExportMedia
        {
            get { return true; }
        }

        public override bool UsesImportMedia
        {
            get { return true; }
        }

        public override bool UsesSocialMedia
        {
            get { return true; }
        }

        /// <summary>
        /// Unlike the other configs with full media features, this one does not require the latest
        /// session type and keeps the animation store creator off.
        /// </summary>
        public override bool RequiresLatestSessionType
        {
            get { return false; }
        }

        public override bool UsesAnimationStoreCreator
        {
            get { return false; }
        }

        /// <summary>
        /// Nothing above 1080 is offered; 1080p60 through 720p24 are all on.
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

        public override bool SupportsInterlacedSd
        {
            get { return true; }
        }

        public override bool SupportsProgressiveSd
        {
            get { return false; }
        }

        /// <summary>
        /// The only config in these files that returns true for NTSC-J.
        /// </summary>
        public override bool SupportsNtscJ
        {
            get { return true; }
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
            get { return 1600; }
        }

        public override int MinimumResY
        {
            get { return 1050; }
        }

        public override bool SupportsKvm
        {
            get { return true; }
        }

        public override string LauncherScriptPath
        {
            get { return "3Play.xml"; }
        }

        public override string AppSplashPath
        {
            get { return "Images/3PLAY_AppSplashScreen.bmp"; }
        }

        public override string BrandingPath
        {
            get { return "Images/3PLAY_Horizontal.PNG"; }
        }

        /// <summary>
        /// The starting input count for each new instance; the NumInputs setter replaces it.
        /// </summary>
        private int _numInputs = 4;
    }
}
