namespace Framework.UI.Admin
{
    using FrameWork.Versions.Base.CLR;

    /// <summary>
    /// Defines the <see cref="VS100Config" />.
    /// </summary>
    internal class VS100Config : ProductConfig
    {
        /// <inheritdoc/>
        public override string Name => "VS100";

        /// <inheritdoc/>
        public override ProductType ProductType => ProductType.VS100;

        /// <inheritdoc/>
        public override string VerboseName => "TalkShow VS-100";

        /// <inheritdoc/>
        public override string GenericName => "TalkShow";

        /// <inheritdoc/>
        public override bool UsesTimecodePanel => false;

        /// <inheritdoc/>
        public override bool UsesExportMedia => false;

        /// <inheritdoc/>
        public override bool UsesImportMedia => false;

        /// <inheritdoc/>
        public override bool UsesSocialMedia => false;

        /// <inheritdoc/>
        public override bool RequiresLatestSessionType => true;

        /// <inheritdoc/>
        public override bool UsesAnimationStoreCreator => false;

        /// <inheritdoc/>
        public override bool Supports4kp60 => false;

        /// <inheritdoc/>
        public override bool Supports4kp30 => false;

        /// <inheritdoc/>
        public override bool Supports1440_60p => false;

        /// <inheritdoc/>
        public override bool Supports1080_60p => false;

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
        public override bool SupportsNtscJ => true;

        /// <inheritdoc/>
        public override string ProductID => "57";

        /// <inheritdoc/>
        public override string UpdateVersion => "79";

        /// <inheritdoc/>
        public override string UpdateLevel => "1";

        /// <inheritdoc/>
        public override int MinimumResX => 1600;

        /// <inheritdoc/>
        public override int MinimumResY => 1050;

        /// <inheritdoc/>
        public override bool SupportsKvm => false;

        /// <inheritdoc/>
        public override string LauncherScriptPath => "TalkShow.xml";

        /// <inheritdoc/>
        public override string AppSplashPath => "Images/AppSplashScreen.bmp";

        /// <inheritdoc/>
        public override string BrandingPath => "Images/GenericZennoNiaLogo.PNG";
    }
}
