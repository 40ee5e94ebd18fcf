/*
 * Supplies constant ProductConfig answers for one product which, like TCXConfig, has every
 * resolution flag from 4Kp60 down to 720p24 set to true, plus interlaced SD. It also sets a
 * default DPI and turns off live text and premium access. All members are literal getters, with no
 * state and no required call order.
 */
namespace Framework.UI.Admin
{
    class TCSConfig : ProductConfig
    {
        public override string Name
        {
            get { return "TCS"; }
        }

        public override FrameWork.Versions.Base.CLR.ProductType ProductType
        {
            get { return FrameWork.Versions.Base.CLR.ProductType.eTCS; }
        }

        public override string VerboseName
        {
            // Returns the same text as Name.
            get { return "TCS"; }
        }

        public override string GenericName
        {
            get { return "TriCaster"; }
        }

        /// <summary>
        /// Overrides the base default of -1 with 150; this is the only config in these files that
        /// sets a DPI.
        /// </summary>
        public override int DefaultDPI
        {
            get { return 150; }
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
        /// 4Kp60, 4Kp30 and 1440p60 are all on, so every progressive size in the table is
        /// available.
        /// </summary>
        public override bool Supports4kp60
        {
            get { return true; }
        }

        public override bool Supports4kp30
        {
            get { return true; }
        }

        public override bool Supports1440_60p
        {
            get { return true; }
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

        /// <summary>
        /// KVM is on, matching TCXConfig and TCMiniXConfig.
        /// </summary>
        public override bool SupportsKvm
        {
            get { return true; }
        }

        /// <summary>
        /// Live text is a fixed false here, whereas TCXConfig decides it by checking for an
        /// executable on disk.
        /// </summary>
        public override bool SupportLiveText
        {
            get { return false; }
        }

        /// <summary>
        /// Premium access is off, and EnablePremiumAccessInLauncher is left at its base default of
        /// false.
        /// </summary>
        public override bool SupportsPremiumAccess
        {
            get { return false; }
        }

        public override string LauncherScriptPath
        {
            get { return "TCS.xml"; }
        }

        public override string AppSplashPath
        {
            get { return "Images/AppSplashScreen.bmp"; }
        }

        public override string BrandingPath
        {
            get { return "Images/GenericZennoNiaLogo.PNG"; }
        }
    }
}
