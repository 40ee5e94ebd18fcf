/*
 * Gives ProductConfig fixed answers for one product with every format and media feature turned on.
 * The exception is SupportLiveText, which checks the disk on each read. The System.IO and
 * System.Reflection directives serve that one property.
 */
namespace Framework.UI.Admin
{
    using System.IO;
    using System.Reflection;

    internal class TCXConfig : ProductConfig
    {
        public override string Name => "TCX";

        public override FrameWork.Versions.Base.CLR.ProductType ProductType => FrameWork.Versions.Base.CLR.ProductType.eTCX;

        public override string VerboseName => "TriCaster TCX";

        public override string GenericName => "TriCaster";

        public override bool UsesTimecodePanel => true;

        public override bool UsesExportMedia => true;

        public override bool UsesImportMedia => true;

        public override bool UsesSocialMedia => true;

        public override bool RequiresLatestSessionType => true;

        public override bool UsesAnimationStoreCreator => true;

        public override bool Supports4kp60 => true;

        public override bool Supports4kp30 => true;

        public override bool Supports1440_60p => true;

        public override bool Supports1080_60p => true;

        public override bool Supports1080_30p => true;

        public override bool Supports1080_24p => true;

        public override bool Supports720_30p => true;

        public override bool Supports720_24p => true;

        public override bool SupportsProgressiveSd => false;

        public override bool SupportsInterlacedSd => true;

        public override bool SupportsNtscJ => false;

        public override string ProductID => "??";

        public override string UpdateVersion => "??";

        public override string UpdateLevel => "??";

        public override int MinimumResX => 1600;

        public override int MinimumResY => 1050;

        public override bool SupportsKvm => true;

        public override bool EnablePremiumAccessInLauncher => true;

        public override bool SupportsHevc => true;

        public override bool SupportsPremiumAccess => false;

        /// <summary>
        /// True only when LiveText.exe exists in a bin32\LiveText folder that is a sibling of the
        /// executing assembly's folder. For an assembly in C:\App\bin\, it checks
        /// C:\App\bin\..\bin32\LiveText\LiveText.exe, which resolves to
        /// C:\App\bin32\LiveText\LiveText.exe. File.Exists returns false rather than throwing for a
        /// missing file. The check runs on every get, so installing or removing the tool changes
        /// the answer without a restart.
        /// </summary>
        public override bool SupportLiveText
        {
            get
            {
                string livePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "..\\bin32\\LiveText\\");
                return File.Exists(Path.Combine(livePath, "LiveText.exe"));
            }
        }

        /// <summary>
        /// Two 4K displays, double the base default.
        /// </summary>
        public override int Maximum4KDisplaysSupported => 2;

        public override string LauncherScriptPath => "TCX.xml";

        public override string AppSplashPath => "Images/AppSplashScreen.bmp";

        public override string BrandingPath => "Images/GenericZennoNiaLogo.PNG";
    }
}
