namespace Framework.UI.Admin
{
    using FrameWork.Versions.Base.CLR;

    /// <summary>
    /// Configuration for the Vectar model.
    /// </summary>
    class VectarConfig : ProductConfig
    {
        public override string Name { get { return "Vectar"; } }
        public override ProductType ProductType { get { return ProductType.frameworks_VEC; } }
        public override string VerboseName { get { return "Vectar"; } }
        public override string GenericName { get { return "Vectar"; } }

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

        public override string LauncherScriptPath { get { return "Vectar.xml"; } }
        public override string AppSplashPath { get { return "Images/GenericAppSplashScreen.bmp"; } }
        public override string BrandingPath { get { return "Images/GenericZennoNiaLogo.PNG"; } }
    }
}
