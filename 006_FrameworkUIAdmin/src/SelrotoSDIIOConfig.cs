namespace Framework.UI.Admin
{
    using Framework.VizLic.CLR;
    using FrameWork.Versions.Base.CLR;

    /// <summary>
    /// Defines the <see cref="SelrotoSDIIOConfig" />.
    /// </summary>
    internal class SelrotoSDIIOConfig : ProductConfig
    {
        /// <inheritdoc/>
        public override string Name => "SELROTO_SDI_IO";

        /// <inheritdoc/>
        public override ProductType ProductType => ProductType.SELROTO_SDI_IO;

        /// <inheritdoc/>
        public override string VerboseName => "Viz SDI IO Module";

        /// <inheritdoc/>
        public override string GenericName => "Selroto SDI IO";

        /// <inheritdoc/>
        public override bool UsesTimecodePanel => false;

        /// <inheritdoc/>
        public override bool UsesExportMedia => false;

        /// <inheritdoc/>
        public override bool UsesImportMedia => true;

        /// <inheritdoc/>
        public override bool UsesSocialMedia => false;

        /// <inheritdoc/>
        public override bool RequiresLatestSessionType => false;

        /// <inheritdoc/>
        public override bool UsesAnimationStoreCreator => false;

        /// <inheritdoc/>
        public override bool Supports4kp60 => false;

        /// <inheritdoc/>
        public override bool Supports4kp30 => false;

        /// <inheritdoc/>
        public override bool Supports1440_60p => false;

        /// <inheritdoc/>
        public override bool Supports1080_60p => true;

        /// <inheritdoc/>
        public override bool Supports1080_30p => true;

        /// <inheritdoc/>
        public override bool Supports1080_24p => true;

        /// <inheritdoc/>
        public override bool Supports720_30p => true;

        /// <inheritdoc/>
        public override bool Supports720_24p => true;

        /// <inheritdoc/>
        public override bool SupportsProgressiveSd => false;

        /// <inheritdoc/>
        public override bool SupportsInterlacedSd => true;

        /// <inheritdoc/>
        public override bool SupportsNtscJ => false;

        /// <inheritdoc/>
        public override string ProductID => "XX";

        /// <inheritdoc/>
        public override string UpdateVersion => "XX";

        /// <inheritdoc/>
        public override string UpdateLevel => "??";

        /// <inheritdoc/>
        public override int MinimumResX => 1600;

        /// <inheritdoc/>
        public override int MinimumResY => 1050;

        /// <inheritdoc/>
        public override bool SupportsKvm => true;

        /// <inheritdoc/>
        public override bool SupportsHevc => true;

        /// <inheritdoc/>
        public override string LauncherScriptPath => "NC1IO.xml";

        /// <inheritdoc/>
        public override string AppSplashPath => "Images/Viz_SDI_IO_Splash.bmp";

        /// <inheritdoc/>
        public override string BrandingPath => string.Empty;
    }
}
