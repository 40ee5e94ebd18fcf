/*
 * Supplies the fixed settings for one product profile by overriding ProductConfig properties, each
 * returning a constant or a freshly built list. Nothing is computed or stored, so every read gives
 * the same answer and the order in which properties are read does not matter. Of the profile
 * classes here, only this one sets licensing app lists, the NTSC-O flag, a visual theme and a
 * palette, and hides the license agreement.
 */
namespace Framework.UI.Admin
{
    using System;
    using System.Collections.Generic;
    using Framework.VizLic.CLR;
    using FrameWork.Versions.Base.CLR;

    /// <summary>
    /// Defines the <see cref="vPCRSWConfig" />.
    /// </summary>
    internal class vPCRSWConfig : ProductConfig
    {
        /// <inheritdoc/>
        public override string Name => "vPCR_SW";

        /// <inheritdoc/>
        public override ProductType ProductType => ProductType.vPCR_SW;

        /// <inheritdoc/>
        public override string VerboseName => "Viz Vectar Plus with embedded Viz Engine";

        /// <inheritdoc/>
        public override string GenericName => "Vectar";

        /// <summary>
        /// Turns on the Selroto licensing flag; no other config here overrides it, so this profile
        /// follows a different licensing route from its siblings.
        /// </summary>
        public override bool SelrotoLicensing => true;

        /// <inheritdoc/>
        public override List<AppId> VizAppIds => new List<AppId>() { AppId.VIZ4RENDER, AppId.VIZ4SENSOR };

        /// <summary>
        /// This list and VizAppIds above are built anew on each read, so a caller that adds or
        /// removes entries changes only its own copy, and the next read again returns both entries.
        /// </summary>
        public override List<VizLicense> WibuAppIds => new List<VizLicense>() { VizLicense.VECTARPLUS, VizLicense.VECTARPLUS_LITE };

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

        /// <summary>
        /// Set on its own, separately from SupportsNtscJ: this profile reports NTSC-O support but
        /// not NTSC-J.
        /// </summary>
        public override bool SupportsNtscO => true;

        /// <inheritdoc/>
        public override bool SupportsHevc => true;

        /// <inheritdoc/>
        public override string ProductID => "??";

        /// <inheritdoc/>
        public override string UpdateVersion => "??";

        /// <inheritdoc/>
        public override string UpdateLevel => "??";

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
        public override bool ShowWatermarkWhenUnregistered => false;

        /// <inheritdoc/>
        public override bool SupportLiveText => false;

        /// <inheritdoc/>
        public override bool ShowZennoNiaStore => false;

        /// <summary>
        /// Together with the next flag, this skips the agreement screen but still asks for desktop
        /// apps to be validated.
        /// </summary>
        public override bool ShowLicenseAgreement => false;

        public override bool ValidateAppDesktopApps => true;

        /// <summary>
        /// String here is System.String, the same type as string; `using System` above is what
        /// makes this spelling compile.
        /// </summary>
        public override String LauncherScriptPath => "vPCR_SW.xml";

        /// <summary>
        /// A relative path, given in the same Images/ form as the branding path below.
        /// </summary>
        public override String AppSplashPath => "Images/VizVectarPlusSplashScreen.bmp";

        /// <summary>
        /// Only this profile uses this logo; the other branded profiles share
        /// GenericZennoNiaLogo.PNG.
        /// </summary>
        public override String BrandingPath => "Images/GenericSelrotoLogo.PNG";

        /// <summary>
        /// Theme is an enum nested in ProductConfig, so it is qualified here; the Topaz palette
        /// below is set alongside it.
        /// </summary>
        public override ProductConfig.Theme VisualTheme => ProductConfig.Theme.Verdi;

        /// <inheritdoc/>
        public override String UserInterfacePalette => "Topaz";
    }
}
