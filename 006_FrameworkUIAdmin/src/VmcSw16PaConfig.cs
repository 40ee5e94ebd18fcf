namespace Framework.UI.Admin
{
    using FrameWork.Versions.Base.CLR;

    /// <summary>
    /// Defines the <see cref="VmcSw16PaConfig" />.
    /// </summary>
    internal class VmcSw16PaConfig : ProductConfig
    {
        /// <inheritdoc/>
        public override string Name => "VMC_SW_16_PA";

        /// <inheritdoc/>
        public override ProductType ProductType => ProductType.VMC_SW_16_PA;

        /// <inheritdoc/>
        public override string VerboseName => "VMC";

        /// <inheritdoc/>
        public override string GenericName => "VMC";

        /// <inheritdoc/>
        public override bool UsesTimecodePanel => true;

        /// <inheritdoc/>
        public override bool UsesExportMedia => true;

        /// <inheritdoc/>
        public override bool UsesImportMedia => true;

        /// <inheritdoc/>
        public override bool UsesSocialMedia => true;

        /// <inheritdoc/>
        public override bool RequiresLatestSessionType => true;

        /// <inheritdoc/>
        public override bool UsesAnimationStoreCreator => true;

        /// <inheritdoc/>
        public override bool Supports4kp60 => true;

        /// <inheritdoc/>
        public override bool Supports4kp30 => true;

        /// <inheritdoc/>
        public override bool Supports1440_60p => true;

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
        public override string ProductID => "75";

        /// <inheritdoc/>
        public override string UpdateVersion => "43";

        /// <inheritdoc/>
        public override string UpdateLevel => "??";

        /// <inheritdoc/>
        public override bool ShowWatermarkWhenUnregistered => true;

        /// <inheritdoc/>
        public override int MinimumResX => 1600;

        /// <inheritdoc/>
        public override int MinimumResY => 1050;

        /// <inheritdoc/>
        public override bool SupportsKvm => true;

        /// <inheritdoc/>
        public override bool AllowsSessionsOnSystemDrive => true;

        /// <inheritdoc/>
        public override bool EnablePremiumAccessInLauncher => true;

        /// <inheritdoc/>
        public override bool SupportsHevc => true;

        /// <inheritdoc/>
        public override string LauncherScriptPath => "VMC_SW_16_PA.xml";

        /// <inheritdoc/>
        public override string AppSplashPath => "Images/GenericAppSplashScreen.bmp";

        /// <inheritdoc/>
        public override string BrandingPath => "Images/GenericZennoNiaLogo.PNG";
    }
}
