/*
 * Describes one product to ProductConfig, mostly with constants, plus a registry check in
 * LaunchDhcpLite. Its format set differs from the other configs in several ways. 4Kp30 is on and
 * DefaultsTo4kp30 returns true. The broad SupportsInterlaced and Supports24p switches are turned
 * off. SD is offered only as progressive. It also overrides the visual theme, the 4K display
 * count, HEVC and the launcher premium-access switch.
 */
namespace Framework.UI.Admin
{
    class TCMiniXConfig : ProductConfig
    {
        public override string Name
        {
            get { return "TCMINIX"; }
        }

        public override FrameWork.Versions.Base.CLR.ProductType ProductType
        {
            get { return FrameWork.Versions.Base.CLR.ProductType.eTCMiniX; }
        }

        public override string VerboseName
        {
            get { return "TriCaster Mini X"; }
        }

        public override string GenericName
        {
            get { return "TriCaster"; }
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

        public override bool Supports4kp60
        {
            get { return false; }
        }

        /// <summary>
        /// 4Kp30 is the only 4K mode here, and DefaultsTo4kp30 below also returns true.
        /// </summary>
        public override bool Supports4kp30
        {
            get { return true; }
        }

        public override bool Supports1440_60p
        {
            get { return false; }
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

        /// <summary>
        /// SD is offered only as progressive, the reverse of every other config in these files,
        /// which offer interlaced SD instead.
        /// </summary>
        public override bool SupportsProgressiveSd
        {
            get { return true; }
        }

        public override bool SupportsInterlacedSd
        {
            get { return false; }
        }

        /// <summary>
        /// These two overrides replace base defaults of true. The per-format 1080p24 and 720p24
        /// flags above are separate members and are not affected by them.
        /// </summary>
        public override bool SupportsInterlaced
        {
            get { return false; }
        }

        public override bool Supports24p
        {
            get { return false; }
        }

        public override bool SupportsNtscJ
        {
            get { return false; }
        }

        public override bool DefaultsTo4kp30
        {
            get { return true; }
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

        public override bool EnablePremiumAccessInLauncher
        {
            get { return true; }
        }

        public override bool SupportsKvm
        {
            get { return true; }
        }

        public override bool SupportsHevc
        {
            get { return true; }
        }

        /// <summary>
        /// Two 4K displays instead of the base default of one, the same as TCXConfig.
        /// </summary>
        public override int Maximum4KDisplaysSupported
        {
            get { return 2; }
        }

        public override string LauncherScriptPath
        {
            get { return "TCMiniX.xml"; }
        }

        public override string AppSplashPath
        {
            get { return "Images/AppSplashScreen.bmp"; }
        }

        public override string BrandingPath
        {
            get { return "Images/GenericZennoNiaLogo.PNG"; }
        }

        /// <summary>
        /// This is the only VisualTheme override among these configs.
        /// </summary>
        public override Theme VisualTheme
        {
            get
            {
                return Theme.Mini4k;
            }
        }

        /// <summary>
        /// Returns false only when the DHCPService value under the product's HKLM Software key
        /// equals Disabled, compared without regard to case, so DISABLED also counts. A missing
        /// key, a missing value or any exception gives true, so every failure path leads to
        /// launching.
        /// </summary>
        public override bool LaunchDhcpLite()
        {
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\");
                if (key != null)
                {
                    // A missing value yields the supplied string.Empty default, which does not
                    // match, so the result is true. A non-string value makes the as-cast null;
                    // Equals then throws, and the catch returns true.
                    return !(key.GetValue("DHCPService", string.Empty) as string).Equals("Disabled", System.StringComparison.OrdinalIgnoreCase);
                }
            }
            catch
            {
                return true;
            }

            return true;
        }
    }
}
