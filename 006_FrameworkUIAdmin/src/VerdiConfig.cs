namespace Framework.UI.Admin
{
    using FrameWork.Versions.Base.CLR;

    /// <summary>
    /// Configuration for the Verdi model (the "Verdi" product family), with its own theme and configuration tool.
    /// </summary>
    class VerdiConfig : ProductConfig
    {
        public override string Name { get { return "Verdi"; } }
        public override ProductType ProductType { get { return ProductType.frameworks_VERDI; } }
        public override string VerboseName { get { return "Verdi"; } }
        public override string GenericName { get { return "Verdi"; } }

        public override bool UsesTimecodePanel { get { return true; } }
        public override bool UsesExportMedia { get { return true; } }
        public override bool UsesImportMedia { get { return true; } }
        public override bool UsesSocialMedia { get { return true; } }
        public override bool RequiresLatestSessionType { get { return true; } }
        public override bool UsesAnimationStoreCreator { get { return true; } }

        public override bool Supports4kp60 { get { return true; } }
        public override bool Supports4kp30 { get { return true; } }
        public override bool Supports1440_60p { get { return true; } }
        public override bool Supports1080_60p { get { return true; } }
        public override bool Supports1080_30p { get { return true; } }
        public override bool Supports1080_24p { get { return true; } }
        public override bool Supports720_30p { get { return true; } }
        public override bool Supports720_24p { get { return true; } }
        public override bool SupportsProgressiveSd { get { return false; } }
        public override bool SupportsInterlacedSd { get { return true; } }
        public override bool SupportsNtscJ { get { return false; } }
        public override bool SupportsHevc { get { return true; } }

        public override string ProductID { get { return "??"; } }
        public override string UpdateVersion { get { return "??"; } }
        public override string UpdateLevel { get { return "??"; } }

        public override int MinimumResX { get { return 1920; } }
        public override int MinimumResY { get { return 1080; } }

        public override bool SupportsKvm { get { return true; } }
        public override bool CanRunVerdiConfigTool { get { return true; } }
        public override Theme VisualTheme { get { return Theme.Verdi; } }

        public override string LauncherScriptPath { get { return "Verdi.xml"; } }
        public override string AppSplashPath { get { return "Images/GenericAppSplashScreen.bmp"; } }
        public override string BrandingPath { get { return "Images/GenericZennoNiaLogo.PNG"; } }
    }
}
