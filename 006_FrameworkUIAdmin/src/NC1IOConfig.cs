/*
 * Answers ProductConfig for one product with constants, except Name, which depends on a registry
 * lookup. IsMatrox reads a hardware-type value from HKLM, and Name becomes NC1IOSDI when the value
 * matches and NC1IO otherwise. The lookup runs again on every read of Name, so a registry change
 * shows up without a restart, and any failure falls back to the plain name.
 */
namespace Framework.UI.Admin
{
    using Microsoft.Win32;

    internal class NC1IOConfig : ProductConfig
    {
        public override string Name => IsMatrox ? "NC1IOSDI" : "NC1IO";

        public override FrameWork.Versions.Base.CLR.ProductType ProductType => FrameWork.Versions.Base.CLR.ProductType.eNC1IO;

        public override string VerboseName => "ZennoNia NC1 IO";

        public override string GenericName => "NC1 Studio SDI";

        public override bool UsesTimecodePanel => false;

        public override bool UsesExportMedia => false;

        public override bool UsesImportMedia => true;

        public override bool UsesSocialMedia => false;

        public override bool RequiresLatestSessionType => false;

        public override bool UsesAnimationStoreCreator => false;

        public override bool Supports4kp60 => false;

        public override bool Supports4kp30 => false;

        public override bool Supports1440_60p => false;

        public override bool Supports1080_60p => true;

        public override bool Supports1080_30p => true;

        public override bool Supports1080_24p => true;

        public override bool Supports720_30p => true;

        public override bool Supports720_24p => true;

        public override bool SupportsProgressiveSd => false;

        public override bool SupportsInterlacedSd => true;

        public override bool SupportsNtscJ => false;

        public override string ProductID => "XX";

        public override string UpdateVersion => "XX";

        public override string UpdateLevel => "??";

        public override int MinimumResX => 1600;

        public override int MinimumResY => 1050;

        public override bool SupportsKvm => true;

        /// <summary>
        /// Turns on one of the base defaults; HEVC support is false unless a config overrides it.
        /// </summary>
        public override bool SupportsHevc => true;

        /// <summary>
        /// Only an exact, case-sensitive match of the value's string form gives true. A missing
        /// key, a missing value, a different value or any exception while reading all give false,
        /// so readers of Name never see an exception from here.
        /// </summary>
        private bool IsMatrox
        {
            get
            {
                try
                {
                    // Opened read-only. OpenSubKey returns null rather than throwing when the key
                    // is absent, which is why the null check follows.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZennoNia\Version", false);
                    if (key != null)
                    {
                        var type = key.GetValue("hardware_type");
                        if (type != null)
                        {
                            // GetValue returns object, so ToString is needed before comparing; a
                            // numeric registry value becomes digits and therefore never matches.
                            return type.ToString() == "Matrox";
                        }
                    }
                }
                catch
                {
                    return false;
                }

                return false;
            }
        }

        public override string LauncherScriptPath => "NC1IO.xml";

        public override string AppSplashPath => "Images/NC1IO_splash.bmp";

        public override string BrandingPath => string.Empty;
    }
}
