/*
 * Defines the contract that every product configuration fulfils. Abstract members must be answered
 * by each product: names, ProductType, feature switches, per-format support, minimum screen size
 * and resource paths. Virtual members carry defaults that a product overrides only where it
 * differs. The only logic here builds a culture-specific splash path, checks for session folders
 * and returns fresh lists of licence identifiers. No member keeps state, so a config can be
 * queried in any order and as often as needed.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Framework.VizLic.CLR;

namespace Framework.UI.Admin
{
    public abstract class ProductConfig
    {
        public abstract string Name { get; }
        public abstract FrameWork.Versions.Base.CLR.ProductType ProductType { get; }
        public abstract string VerboseName { get; }
        public abstract string GenericName { get; }
        public abstract bool UsesTimecodePanel { get; }
        public abstract bool UsesExportMedia { get; }
        public abstract bool UsesImportMedia { get; }
        public abstract bool UsesSocialMedia { get; }
        public abstract bool RequiresLatestSessionType { get; }
        public abstract bool UsesAnimationStoreCreator { get; }
        public abstract bool Supports4kp60 { get; }
        public abstract bool Supports4kp30 { get; }
        public abstract bool Supports1440_60p { get; }
        public abstract bool Supports1080_60p { get; }
        public abstract bool Supports1080_30p { get; }
        public abstract bool Supports1080_24p { get; }
        public abstract bool Supports720_30p { get; }
        public abstract bool Supports720_24p { get; }
        public abstract bool SupportsProgressiveSd { get; }
        public abstract bool SupportsInterlacedSd { get; }
        public abstract bool SupportsNtscJ { get; }
        public abstract string ProductID { get; }
        public abstract string UpdateVersion { get; }
        public abstract string UpdateLevel { get; }
        public abstract int MinimumResX { get; }
        public abstract int MinimumResY { get; }
        public abstract bool SupportsKvm { get; }
        public abstract string LauncherScriptPath { get; }
        public abstract string AppSplashPath { get; }
        public abstract string BrandingPath { get; }
        
        /// <summary>
        /// The default is -1; TCSConfig overrides it with 150.
        /// </summary>
        public virtual int DefaultDPI
        {
            get { return -1; }
        }
        public virtual bool DefaultsTo4kp30
        {
            get { return false; }
        }

        public virtual bool SupportsInterlaced 
        {
            get {return true;}
        }

        public virtual bool Supports24p 
        {
            get {return true;}
        }

        public virtual bool EnablePremiumAccessInLauncher
        {
            get { return false; }
        }

        public virtual bool AllowsSessionsOnSystemDrive
        {
            get { return false; }
        }

        public virtual bool UsingMatroxSdiCard
        {
            get { return false; }
        }

        public virtual bool ShowWatermarkWhenUnregistered
        {
            get { return false; }
        }

        public virtual bool SupportLiveText
        {
            get { return true; }
        }

        public virtual bool ShowZennoNiaStore
        {
            get { return true; }
        }

        public virtual bool ShowLicenseAgreement
        {
            get { return true; }
        }

        public virtual bool ShowAutomationGuide
        {
            get { return false; }
        }

        public virtual bool CanRunVerdiConfigTool
        {
            get { return false; }
        }

        public virtual bool SupportsHevc
        {
            get { return false; }
        }

        public virtual bool SupportsPremiumAccess
        {
            get { return true; }
        }

        public virtual bool ValidateAppDesktopApps
        {
            get { return false; }
        }

        public virtual bool SupportsSessionCleanup
        {
            get { return false; }
        }

        /// <summary>
        /// The default is one; TCMiniXConfig and TCXConfig raise it to two.
        /// </summary>
        public virtual int Maximum4KDisplaysSupported
        {
            get { return 1; }
        }

        public virtual bool SelrotoLicensing
        {
            get { return false; }
        }

        public virtual bool SupportsNtscO
        {
            get { return false; }
        }


        /// <summary>
        /// Each get builds a new list, so a caller can add or remove entries without changing what
        /// the next caller receives.
        /// </summary>
        public virtual List<AppId> VizAppIds
        {
            get { return new List<AppId>(){AppId.Default}; }
        }

        public virtual List<VizLicense> WibuAppIds
        {
            get { return new List<VizLicense> { VizLicense.DEFAULT }; }
        }

        /// <summary>
        /// Empty by default: each call returns a new empty list, never null.
        /// </summary>
        public virtual List<VizLicense> VizAdditionalLicenses
        {
            get { return new List<VizLicense>(); }
        }
        /// <summary>
        /// Inserts the UI culture name of the calling thread before the extension of AppSplashPath.
        /// For example, with Images/AppSplashScreen.bmp and culture de-DE, the directory is Images
        /// and the bare name is AppSplashScreen. Path.Combine on Windows joins them with a
        /// backslash, which gives Images\AppSplashScreen.de-DE.bmp. The result is not checked for
        /// existence.
        /// </summary>
        public string AppSplashPathForThisCulture
        {
            get
            {
                return Path.Combine(Path.GetDirectoryName(AppSplashPath), Path.GetFileNameWithoutExtension(AppSplashPath)) + "." + Thread.CurrentThread.CurrentUICulture.Name + Path.GetExtension(AppSplashPath);
            }
        }

        /// <summary>
        /// The base version ignores its arguments and returns false.
        /// </summary>
        public virtual bool CustomizeLauncherScript(string launcherPath, string sessionPath, string sessionName)
        {
            return false;
        }

        /// <summary>
        /// Builds the folder path by plain concatenation, so sessionPath must already end with a
        /// separator. D:\Sessions\ plus Show1 gives D:\Sessions\Show1\, but D:\Sessions would give
        /// D:\SessionsShow1\. The name counts as unique when that folder does not exist.
        /// </summary>
        public virtual bool IsSessionNameUnique(string sessionPath, string sessionName)
        {
            return (false == Directory.Exists(sessionPath + sessionName + @"\"));
        }

        public virtual bool CreateNewSession(string sessionPath, string sessionName)
        {
            return true;
        }

        /// <summary>
        /// No spanned disks by default; the method returns a fresh empty list, not null.
        /// </summary>
        public virtual List<string> GetDiskSpanningPaths(string sessionPath, string sessionName)
        {
            return new List<string>();
        }

        /// <summary>
        /// Defaults to true, which fits the empty list returned by GetDiskSpanningPaths.
        /// </summary>
        public virtual bool AreAllSpannedDisksMounted(string sessionPath, string sessionName)
        {
            return true;
        }

        public virtual bool CanUseMultidrive()
        {
            return true;
        }

        public virtual bool LaunchDhcpLite()
        {
            return false;
        }
        /// <summary>
        /// These are the values VisualTheme can return; among these configs only TCMiniXConfig
        /// overrides it, choosing Mini4k.
        /// </summary>
        public enum Theme
        {
            Default,
            Verdi,
            Mini4k
        }

        public virtual Theme VisualTheme
        {
            get
            {
                return Theme.Default;
            }
        }

        public virtual string UserInterfacePalette
        {
            get
            {
                return "Onyx";
            }
        }


    }
}
