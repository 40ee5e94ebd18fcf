namespace Framework.UI.Admin
{
    using FrameWork.Versions.Base.CLR;

    /// <summary>
    /// Defines the <see cref="VMC1OutConfig" />.
    /// </summary>
    internal class VMC1OutConfig : ProductConfig
    {
        /// <inheritdoc/>
        public override string Name => "VMC1OUT";

        /// <inheritdoc/>
        public override ProductType ProductType => ProductType.VMC1OUT;

        /// <inheritdoc/>
        public override string VerboseName => "VMC1OUT";

        /// <inheritdoc/>
        public override string GenericName => "VMC1OUT";

        /// <inheritdoc/>
        public override bool UsesTimecodePanel => false;

        /// <inheritdoc/>
        public override bool UsesExportMedia => false;

        /// <inheritdoc/>
        public override bool UsesImportMedia => false;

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
        public override string ProductID => "78";

        /// <inheritdoc/>
        public override string UpdateVersion => "??";

        /// <inheritdoc/>
        public override string UpdateLevel => "??";

        /// <inheritdoc/>
        public override int MinimumResX => 1600;

        /// <inheritdoc/>
        public override int MinimumResY => 1050;

        /// <inheritdoc/>
        public override bool SupportsKvm => false;

        /// <inheritdoc/>
        public override string LauncherScriptPath => "VMC1 OUT.xml";

        /// <inheritdoc/>
        public override string AppSplashPath => string.Empty;

        /// <inheritdoc/>
        public override string BrandingPath => string.Empty;
    }
}
