/*
 * Supplies fixed settings for one product type by overriding ProductConfig, including the
 * licensing overrides that the other configs here leave to the base: SelrotoLicensing is off and
 * each licensing list names this product's single entry. Most feature switches are off, and only
 * 1080 and 720 progressive formats plus interlaced SD are supported.
 */
namespace Framework.UI.Admin
{
    using Framework.VizLic.CLR;
    using System.Collections.Generic;
    using FrameWork.Versions.Base.CLR;
    using FrameWork.Versions;
    using FrameWork.Debug.CLR;

    class VS4000SWConfig : ProductConfig
    {
        public override string Name { get { return "VS4000SW"; } }
        public override FrameWork.Versions.Base.CLR.ProductType ProductType { get { return FrameWork.Versions.Base.CLR.ProductType.VS4000SW; } }
        public override string VerboseName { get { return "TalkShow VS-4000 Software"; } }
        public override string GenericName { get { return "TalkShow"; } }

        public override bool SelrotoLicensing { get { return false; } }
        /// <summary>
        /// Each read returns a new one-entry list, so a caller that changes it doesn't affect later
        /// reads.
        /// </summary>
        public override List<AppId> VizAppIds { get { return new List<AppId> { AppId.VS4000SW }; } }
        public override List<VizLicense> WibuAppIds { get { return new List<VizLicense> { VizLicense.VS4000SW }; } }

        public override bool UsesTimecodePanel { get { return false; } }

        public override bool UsesExportMedia { get { return false; } }
        public override bool UsesImportMedia { get { return false; } }
        public override bool UsesSocialMedia { get { return false; } }
        public override bool RequiresLatestSessionType { get { return false; } }

        public override bool UsesAnimationStoreCreator { get { return false; } }

        /// <summary>
        /// Nothing above 1080 is supported by this type.
        /// </summary>
        public override bool Supports4kp60 { get { return false; } }
        public override bool Supports4kp30 { get { return false; } }
        public override bool Supports1440_60p { get { return false; } }
        public override bool Supports1080_60p { get { return true; } }
        public override bool Supports1080_30p { get { return true; } }
        public override bool Supports1080_24p { get { return true; } }
        public override bool Supports720_30p { get { return true; } }
        public override bool Supports720_24p { get { return true; } }

        public override bool SupportsProgressiveSd { get { return false; } }
        public override bool SupportsInterlacedSd { get { return true; } }

        public override bool SupportsNtscJ { get { return false; } }

        public override string ProductID { get { return "74"; } }

        public override string UpdateVersion { get { return "??"; } }
        public override string UpdateLevel { get { return "??"; } }

        public override int MinimumResX { get { return 1600; } }
        public override int MinimumResY { get { return 1050; } }

        /// <summary>
        /// KVM is off unconditionally here, unlike the Mini configs, which test the OS version.
        /// </summary>
        public override bool SupportsKvm { get { return false; } }

        /// <summary>
        /// Names the launcher script, while the splash and branding paths below are empty strings
        /// rather than image files.
        /// </summary>
        public override string LauncherScriptPath { get { return "TalkShow_SW.xml"; } }
        public override string AppSplashPath { get { return string.Empty; } }
        public override string BrandingPath { get { return string.Empty; } }
    }
}
