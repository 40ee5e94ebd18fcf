/*
 * Gives ProductConfig fixed answers for one product with the full media feature set. The timecode
 * panel, export, import, social media and the animation store creator are all on, and sessions
 * must be of the latest type. It supports every format from 1080p60 down to 720p24, plus
 * interlaced SD, but nothing above 1080. Getters are literals, and any member not listed inherits
 * its ProductConfig default.
 */
namespace Framework.UI.Admin
{
    class TC410PlusConfig : ProductConfig
    {
        public override string Name
        {
            get { return "TC410PLUS"; }
        }

        public override FrameWork.Versions.Base.CLR.ProductType ProductType
        {
            get { return FrameWork.Versions.Base.CLR.ProductType.eTCX410Plus; }
        }

        public override string VerboseName
        {
            get { return "TriCaster TC410 Plus"; }
        }

        public override string GenericName
        {
            get { return "TriCaster"; }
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

        public override bool RequiresLatestSessionType
        {
            get { return true; }
        }

        public override bool UsesAnimationStoreCreator
        {
            get { return true; }
        }

        /// <summary>
        /// 4Kp60, 4Kp30 and 1440p60 are all off, which makes 1080p60 the highest format offered.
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

        /// <summary>
        /// Unlike the other configs in these files, ProductID and UpdateVersion return digit
        /// strings rather than question marks or XX. They are still strings, not ints, so any
        /// comparison on them is textual.
        /// </summary>
        public override string ProductID
        {
            get { return "66"; }
        }

        public override string UpdateVersion
        {
            get { return "87"; }
        }

        public override string UpdateLevel
        {
            get { return "??"; }
        }

        public override int MinimumResX
        {
            get { return 1600; }
        }

        /// <summary>
        /// Together with MinimumResX this sets a minimum display of 1600 x 1050.
        /// </summary>
        public override int MinimumResY
        {
            get { return 1050; }
        }

        /// <summary>
        /// KVM is enabled, while HEVC stays at the base default of false because it is not
        /// overridden.
        /// </summary>
        public override bool SupportsKvm
        {
            get { return true; }
        }

        public override string LauncherScriptPath
        {
            get { return "TC410PLUS.xml"; }
        }

        public override string AppSplashPath
        {
            // Uses the same splash image as TCMiniXConfig, TCSConfig and TCXConfig;
            // AppSplashPathForThisCulture derives the localized variant from it.
            get { return "Images/AppSplashScreen.bmp"; }
        }

        public override string BrandingPath
        {
            get { return "Images/GenericZennoNiaLogo.PNG"; }
        }
    }
}
