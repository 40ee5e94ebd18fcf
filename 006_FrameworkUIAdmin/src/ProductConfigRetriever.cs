/*
 * Works out which product the program is running as and hands out the matching capability
 * description. A static constructor reads a software-only flag from the machine registry once.
 * ProductName derives a short generic name and caches it, taking it from a registry value, from
 * the currently selected configuration, or from the install directory. The GetProductConfig
 * overloads build a fresh list of every configuration object, pick one by name or by ProductType,
 * and store it as the shared current selection. The parameterless overload and ProductName both
 * read that selection. The remaining classes are ProductConfig subclasses whose overrides are
 * fixed answers about one model's formats, media features, minimum screen size and resource files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FrameWork.Versions.Base.CLR;
using Microsoft.Win32;

namespace Framework.UI.Admin
{
  /// <summary>
  /// All state here is static and shared by every caller in the process, so a selection made by one
  /// caller is what every later ProductName or parameterless GetProductConfig call sees.
  /// </summary>
  public class ProductConfigRetriever 
  {
    /// <summary>
    /// Current selection. Each GetProductConfig overload that takes an argument sets it or clears
    /// it to null. The parameterless overload returns it unchanged, and ProductName uses it as a
    /// fallback source of the generic name.
    /// </summary>
    static ProductConfig m_ProductConfig = null;
    /// <summary>
    /// Cached result of ProductName. Once it holds a non-empty string, the getter returns it at
    /// once and never reads the registry, the selection or the directory again.
    /// </summary>
    static string m_ProductName;
    /// <summary>
    /// Software-only flag, read once by the static constructor. It is null when the key or value is
    /// missing or the value is not stored as an integer. Code here treats only a value above zero
    /// as set, since a lifted comparison against null is false.
    /// </summary>
    private static int? _is_sw_only;

    /// <summary>
    /// Runs once before the class is first used, so the flag stays fixed for the life of the
    /// process even if the registry changes afterwards.
    /// </summary>
    static ProductConfigRetriever()
    {
      // OpenSubKey returns null when the key does not exist, which leaves the flag null. For
      // example, a DWORD value of 1 unboxes through the as int? cast to 1 and marks the install as
      // software only, while a value stored as a string yields null.
      using (RegistryKey verKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ZennoNia\\Version\\"))
      {
        if (verKey != null)
          _is_sw_only = verKey.GetValue("is_software_only") as int?;
      }
    }

    /// <summary>
    /// Resolution order is: cached value, then the registry product value, then the GenericName of
    /// the current selection, then the entry assembly's directory path. Because the result is
    /// cached, a GetProductConfig call made after the first resolution no longer changes the name.
    /// </summary>
    public static string ProductName
    {
      get
      {
        //Returns what is installed (supercedes local install context, useful for "context testing")
        if (!string.IsNullOrEmpty(m_ProductName)) return m_ProductName;
        // Any exception from the registry work is swallowed, so a failed read is treated like an
        // absent value and resolution moves on to the fallbacks.
        try
        {
          // A missing key (null through ?.) and a missing value (default null) both leave the name
          // null here. A non-string value also gives null through the as cast.
          using (RegistryKey verKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ZennoNia\\Version\\"))
          {
            m_ProductName = verKey?.GetValue("product", null) as string;
            // The raw registry string is narrowed to a short generic name by ordered substring
            // tests. The first branch that matches wins, so a value holding tokens for two
            // branches maps to the earlier one. Contains is ordinal and case-sensitive, while the
            // single Equals check ignores case. In the third branch the software-only flag picks
            // between two names: a flag of 1 gives the first, a null or 0 flag gives the second. A
            // value matching no branch becomes null so the fallbacks below run.
            if (!string.IsNullOrEmpty(m_ProductName))
            {
              if (m_ProductName.Contains("VMC1") || m_ProductName.Equals("VMC", StringComparison.OrdinalIgnoreCase)) m_ProductName = "VMC";
              else if (m_ProductName.Contains("Verdi")) m_ProductName = "Verdi";
              else if (m_ProductName.Contains("Vectar") || m_ProductName.Contains("vPCR")) m_ProductName = _is_sw_only.HasValue && _is_sw_only > 0 ? "Vectar Plus" : "Vectar";
              else m_ProductName = null;
            }
          }
        }
        catch { }

        // Getting past this point means the registry gave no recognised name, either because it
        // was absent, unreadable or unmatched.
        if (!string.IsNullOrEmpty(m_ProductName))
          return m_ProductName;

        // With no selection stored, the name is guessed from the install location instead. The
        // else branch below ensures this path always produces a non-empty name that the cache
        // keeps.
        if (m_ProductConfig == null)
        {
          string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
          DirectoryInfo di = new DirectoryInfo(path);

          // FullName is the whole directory path, so a match can come from any folder along it.
          // The tests are case-sensitive and checked in priority order, with a fixed default when
          // nothing matches.
          if (di.FullName.Contains("VMC1")) { m_ProductName = "VMC"; }
          else if (di.FullName.Contains("Verdi")) { m_ProductName = "Verdi"; }
          else if (di.FullName.Contains("Vectar")) { m_ProductName = "Vectar"; }
          else { m_ProductName = "TriCaster"; }
        }
        else
        {
          // A selection made earlier by a GetProductConfig overload takes priority over the
          // install directory. Its GenericName is cached as is; if it were empty, the next call
          // would resolve again from the start.
          m_ProductName = m_ProductConfig.GenericName;
        }

        return m_ProductName;
      }
    }

    /// <summary>
    /// Matches on the Name string with ordinal, case-sensitive ==, returning the first match in
    /// list order, or null when none matches. Either way the result replaces the shared selection.
    /// </summary>
    public static ProductConfig GetProductConfig(string productName)
    {
      List<ProductConfig> ret = GenerateProductConfigs();
      // Cleared before the search so that a lookup finding nothing does not leave an earlier
      // selection in place.
      m_ProductConfig = null;

      // When the software-only flag is set, the requested name gets a _SW suffix unless it already
      // ends with one. For example, passing TC1Config's Name produces a string that no longer
      // equals that Name, so that entry cannot be selected this way. Only the local parameter is
      // reassigned.
      if (_is_sw_only.HasValue && _is_sw_only > 0)
      {
        if (!productName.EndsWith("_SW")) productName += "_SW";
      }

      foreach (ProductConfig config in ret)
      {
        if (config.Name == productName)
        {
          m_ProductConfig = config;
          return m_ProductConfig;
        }
      }

      return m_ProductConfig;
    }

    /// <summary>
    /// Matches on ProductType and, unlike the name overload, keeps scanning after a hit. When
    /// several entries share a ProductType, the last one in GenerateProductConfigs order becomes
    /// the selection. The software-only flag plays no part here, and null is stored and returned
    /// when nothing matches.
    /// </summary>
    public static ProductConfig GetProductConfig(ProductType productType)
    {
      List<ProductConfig> ret = GenerateProductConfigs();
      m_ProductConfig = null;

      foreach (ProductConfig config in ret)
      {
        if (config.ProductType == productType)
        {
          m_ProductConfig = config;
        }
      }

      return m_ProductConfig;
    }

    /// <summary>
    /// Performs no lookup of its own. It is null until one of the other overloads has found a
    /// match, and null again after one of them fails.
    /// </summary>
    public static ProductConfig GetProductConfig()
    {
      return m_ProductConfig;
    }


    /// <summary>
    /// Every call creates new instances, so a setting changed on one returned object, such as
    /// NumInputs, does not carry over to the next call; only the object held as the selection keeps
    /// it. List order matters: the name lookup takes the first match and the ProductType lookup the
    /// last.
    /// </summary>
    public static List<ProductConfig> GenerateProductConfigs()
    {
      List<ProductConfig> ret = new List<ProductConfig>
      {
        new HLC100Config(),
        new TC1Config(),
        new VMC1Config(),
        new TC410PlusConfig(),
        new TCXConfig(),
        new TC1EliteConfig(),
        new TC2CoreConfig(),
        new TC2EliteConfig(),
        new TCMiniXConfig(),
        new XD40HdmiConfig(),
        new XDMiniSdiConfig(),
        new VmcSw44PaConfig(),
        new VmcSw16Config(),
        new VmcSw16PaConfig(),
        new VerdiSWConfig(),
        new VectarSWConfig(),
        new vPCRSWConfig(),
        new VizSDIIOSwConfig(),
        new Viz2110IOSwConfig(),
        new VSE2Config(),
        new VS100Config(),
        new NDIXD400Config(),
        new NDIRecConfig(),
        new VMC1InConfig(),
        new VMC1OutConfig(),
        new NC1IOConfig(),
        new NC2IOConfig(),
        new NC1IOIPConfig(),
        new VS4000Config(),
        new VS4000SWConfig(),
        new Mds1Config(),
        new ThreePlay440Config(),
        new ThreePlay3P1(),
        new ThreePlay3P2(),
        new ThreePlay440HDMIConfig(),
        new ThreePlay830Config(),
        new ThreePlay3PlayProConfig(),
        new TcMini4kConfig(),
        new TCSConfig(),
        new VerdiConfig(),
        new VectarConfig(),
        new SelrotoSDIIOConfig(),
        new Selroto2110IOConfig()
      };

      return ret;
    }
  }

  /// <summary>
  /// Declared without an access modifier, so it is internal to its assembly and reachable from
  /// outside only through the ProductConfig base type. Its Name and GenericName are the same
  /// string, so the name lookup and ProductName both see that value.
  /// </summary>
  class TC1Config : ProductConfig
  {
    public override string Name
    {
      get
      {
        return "TC1";
      }
    }

    public override ProductType ProductType
    {
      get
      {
        return ProductType.TC1;
      }
    }

    public override string VerboseName
    {
      get
      {
        return "TC1";
      }
    }

    public override string GenericName
    {
      get
      {
        return "TC1";
      }
    }

    public override bool UsesTimecodePanel
    {
      get
      {
        return true;
      }
    }

    public override bool UsesExportMedia
    {
      get
      {
        return true;
      }
    }

    public override bool UsesImportMedia
    {
      get
      {
        return true;
      }
    }

    public override bool UsesSocialMedia
    {
      get
      {
        return true;
      }
    }

    public override bool RequiresLatestSessionType
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The only class in this file that turns on the animation store creator; every replay
    /// configuration below returns false.
    /// </summary>
    public override bool UsesAnimationStoreCreator
    {
      get
      {
        return true;
      }
    }

    public override bool Supports4kp60
    {
      get
      {
        return true;
      }
    }

    public override bool Supports4kp30
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1440_60p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_60p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_30p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_24p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports720_30p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports720_24p
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Among the SD flags, only interlaced SD is on for this model; progressive SD and the NTSC-J
    /// variant are off.
    /// </summary>
    public override bool SupportsProgressiveSd
    {
      get
      {
        return false;
      }
    }

    public override bool SupportsInterlacedSd
    {
      get
      {
        return true;
      }
    }

    public override bool SupportsNtscJ
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// ProductID, UpdateVersion and UpdateLevel all return the literal ?? here. ThreePlay440Config,
    /// ThreePlay440HDMIConfig and ThreePlay830Config below return digit strings instead.
    /// </summary>
    public override string ProductID
    {
      get
      {
        return "??";
      }
    }

    public override string UpdateVersion
    {
      get
      {
        return "??";
      }
    }

    public override string UpdateLevel
    {
      get
      {
        return "??";
      }
    }

    /// <summary>
    /// Requires at least 1920 by 1080, larger than the 1600 by 1050 every replay configuration in
    /// this file asks for.
    /// </summary>
    public override int MinimumResX
    {
      get
      {
        return 1920;
      }
    }

    public override int MinimumResY
    {
      get
      {
        return 1080;
      }
    }

    public override bool SupportsKvm
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// SupportsHevc is overridden only here among the classes in this file.
    /// </summary>
    public override bool SupportsHevc
    {
      get
      {
        return true;
      }
    }

    public override string LauncherScriptPath
    {
      get
      {
        return "TC1.xml";
      }
    }

    public override string AppSplashPath
    {
      get
      {
        return "Images/GenericAppSplashScreen.bmp";
      }
    }

    public override string BrandingPath
    {
      get
      {
        return "Images/GenericZennoNiaLogo.PNG";
      }
    }
  }

  /// <summary>
  /// Besides its own Name and ProductType, this class differs from the other replay configurations
  /// here in several ways: it enables session cleanup, turns off the unregistered watermark, and
  /// requires the latest session type.
  /// </summary>
  public class ThreePlay3P2 : ThreePlayBaseConfig
  {
    /// <summary>
    /// NumInputs is the only writable member in these classes. The setter stores into a
    /// per-instance field, so changing the input count on the selected object does not affect the
    /// fresh instances GenerateProductConfigs builds.
    /// </summary>
    public override int NumInputs
    {
      get
      {
        return _numInputs;
      }
      set
      {
        _numInputs = value;
      }
    }

    public override string Name
    {
      get
      {
        return "3P2";
      }
    }

    public override ProductType ProductType
    {
      get
      {
        return ProductType.ThreePlay3P2;
      }
    }

    public override string VerboseName
    {
      get
      {
        return "3Play 3P2";
      }
    }

    public override string GenericName
    {
      get
      {
        return "3Play";
      }
    }

    public override bool UsesTimecodePanel
    {
      get
      {
        return true;
      }
    }

    public override bool UsesExportMedia
    {
      get
      {
        return true;
      }
    }

    public override bool UsesImportMedia
    {
      get
      {
        return true;
      }
    }

    public override bool UsesSocialMedia
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The only replay configuration in this file that requires the latest session type; the other
    /// four return false.
    /// </summary>
    public override bool RequiresLatestSessionType
    {
      get
      {
        return true;
      }
    }

    public override bool UsesAnimationStoreCreator
    {
      get
      {
        return false;
      }
    }

    public override bool Supports4kp60
    {
      get
      {
        return true;
      }
    }

    public override bool Supports4kp30
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1440_60p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_60p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_30p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_24p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports720_30p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports720_24p
    {
      get
      {
        return true;
      }
    }

    public override bool SupportsInterlacedSd
    {
      get
      {
        return true;
      }
    }

    public override bool SupportsProgressiveSd
    {
      get
      {
        return false;
      }
    }

    public override bool SupportsNtscJ
    {
      get
      {
        return true;
      }
    }

    public override string ProductID
    {
      get
      {
        return "??";
      }
    }

    public override string UpdateVersion
    {
      get
      {
        return "??";
      }
    }

    public override string UpdateLevel
    {
      get
      {
        return "??";
      }
    }

    /// <summary>
    /// Requires at least 1600 by 1050, the same minimum used by every replay configuration in this
    /// file.
    /// </summary>
    public override int MinimumResX
    {
      get
      {
        return 1600;
      }
    }

    public override int MinimumResY
    {
      get
      {
        return 1050;
      }
    }

    public override bool SupportsKvm
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// SupportsSessionCleanup and ShowWatermarkWhenUnregistered are overridden only in this class
    /// within this file.
    /// </summary>
    public override bool SupportsSessionCleanup
    {
      get
      {
        return true;
      }
    }

    public override bool ShowWatermarkWhenUnregistered
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The only replay configuration here with a launcher script of its own; the other four share
    /// one file name.
    /// </summary>
    public override string LauncherScriptPath
    {
      get
      {
        return "3Play3P2.xml";
      }
    }

    public override string AppSplashPath
    {
      get
      {
        return "Images/3PLAY_AppSplashScreen.bmp";
      }
    }

    public override string BrandingPath
    {
      get
      {
        return "Images/3PLAY_Horizontal.PNG";
      }
    }
    /// <summary>
    /// Field initializers run before any constructor body regardless of where the field sits in the
    /// class, so NumInputs reads 8 from the moment the object exists.
    /// </summary>
    private int _numInputs = 8;
  }

  /// <summary>
  /// Has the same format set as ThreePlay3P2, including the 4K and 1440 modes. It does not require
  /// the latest session type, starts with 6 inputs, and sets the SDI card flag, which no other
  /// class in this file overrides.
  /// </summary>
  public class ThreePlay3PlayProConfig : ThreePlayBaseConfig
  {
    public override int NumInputs
    {
      get
      {
        return _numInputs;
      }
      set
      {
        _numInputs = value;
      }
    }

    public override string Name
    {
      get
      {
        return "3PLAYPRO";
      }
    }

    public override ProductType ProductType
    {
      get
      {
        return ProductType.ThreePlay3PlayPro;
      }
    }

    public override string VerboseName
    {
      get
      {
        return "3Play PRO";
      }
    }

    public override string GenericName
    {
      get
      {
        return "3Play";
      }
    }

    public override bool UsesTimecodePanel
    {
      get
      {
        return true;
      }
    }

    public override bool UsesExportMedia
    {
      get
      {
        return true;
      }
    }

    public override bool UsesImportMedia
    {
      get
      {
        return true;
      }
    }

    public override bool UsesSocialMedia
    {
      get
      {
        return true;
      }
    }

    public override bool RequiresLatestSessionType
    {
      get
      {
        return false;
      }
    }

    public override bool UsesAnimationStoreCreator
    {
      get
      {
        return false;
      }
    }

    public override bool Supports4kp60
    {
      get
      {
        return true;
      }
    }

    public override bool Supports4kp30
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1440_60p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_60p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_30p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_24p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports720_30p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports720_24p
    {
      get
      {
        return true;
      }
    }

    public override bool SupportsInterlacedSd
    {
      get
      {
        return true;
      }
    }

    public override bool SupportsProgressiveSd
    {
      get
      {
        return false;
      }
    }

    public override bool SupportsNtscJ
    {
      get
      {
        return true;
      }
    }

    public override string ProductID
    {
      get
      {
        return "??";
      }
    }

    public override string UpdateVersion
    {
      get
      {
        return "??";
      }
    }

    public override string UpdateLevel
    {
      get
      {
        return "??";
      }
    }

    public override int MinimumResX
    {
      get
      {
        return 1600;
      }
    }

    public override int MinimumResY
    {
      get
      {
        return 1050;
      }
    }

    public override bool SupportsKvm
    {
      get
      {
        return true;
      }
    }

    public override bool UsingMatroxSdiCard
    {
      get
      {
        return true;
      }
    }

    public override string LauncherScriptPath
    {
      get
      {
        return "3Play.xml";
      }
    }

    public override string AppSplashPath
    {
      get
      {
        return "Images/3PLAY_AppSplashScreen.bmp";
      }
    }

    public override string BrandingPath
    {
      get
      {
        return "Images/3PLAY_Horizontal.PNG";
      }
    }
    /// <summary>
    /// Default input count of 6 for this model, changeable per instance through NumInputs.
    /// </summary>
    private int _numInputs = 6;
  }

  /// <summary>
  /// Limited to HD formats up to 1080p60, with no 4K or 1440 modes and no KVM support. It is the
  /// first class in this file to return numeric identifier strings.
  /// </summary>
  public class ThreePlay440Config : ThreePlayBaseConfig
  {
    public override int NumInputs
    {
      get
      {
        return _numInputs;
      }
      set
      {
        _numInputs = value;
      }
    }

    public override string Name
    {
      get
      {
        return "3PXD440";
      }
    }

    public override ProductType ProductType
    {
      get
      {
        return ProductType.ThreePlay;
      }
    }

    public override string VerboseName
    {
      get
      {
        return "3Play 3PXD440";
      }
    }

    public override string GenericName
    {
      get
      {
        return "3Play";
      }
    }

    public override bool UsesTimecodePanel
    {
      get
      {
        return true;
      }
    }

    public override bool UsesExportMedia
    {
      get
      {
        return true;
      }
    }

    public override bool UsesImportMedia
    {
      get
      {
        return true;
      }
    }

    public override bool UsesSocialMedia
    {
      get
      {
        return true;
      }
    }

    public override bool RequiresLatestSessionType
    {
      get
      {
        return false;
      }
    }

    public override bool UsesAnimationStoreCreator
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// All three high-resolution modes are off here, unlike ThreePlay3P2 and
    /// ThreePlay3PlayProConfig, which enable them.
    /// </summary>
    public override bool Supports4kp60
    {
      get
      {
        return false;
      }
    }

    public override bool Supports4kp30
    {
      get
      {
        return false;
      }
    }

    public override bool Supports1440_60p
    {
      get
      {
        return false;
      }
    }

    public override bool Supports1080_60p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_30p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_24p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports720_30p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports720_24p
    {
      get
      {
        return true;
      }
    }

    public override bool SupportsInterlacedSd
    {
      get
      {
        return true;
      }
    }

    public override bool SupportsProgressiveSd
    {
      get
      {
        return false;
      }
    }

    public override bool SupportsNtscJ
    {
      get
      {
        return true;
      }
    }


    public override string ProductID
    {
      get
      {
        return "54";
      }
    }

    public override string UpdateVersion
    {
      get
      {
        return "76";
      }
    }

    public override string UpdateLevel
    {
      get
      {
        return "1";
      }
    }

    public override int MinimumResX
    {
      get
      {
        return 1600;
      }
    }

    public override int MinimumResY
    {
      get
      {
        return 1050;
      }
    }

    /// <summary>
    /// KVM is off for this model, as it is for the other two classes in this file that return
    /// numeric identifier strings.
    /// </summary>
    public override bool SupportsKvm
    {
      get
      {
        return false;
      }
    }

    public override string LauncherScriptPath
    {
      get
      {
        return "3Play.xml";
      }
    }

    public override string AppSplashPath
    {
      get
      {
        return "Images/3PLAY_AppSplashScreen.bmp";
      }
    }

    public override string BrandingPath
    {
      get
      {
        return "Images/3PLAY_Horizontal.PNG";
      }
    }
    /// <summary>
    /// Starts at 4 inputs, the same default as ThreePlay440HDMIConfig and half of
    /// ThreePlay830Config's 8.
    /// </summary>
    private int _numInputs = 4;
  }

  /// <summary>
  /// Its ProductType is ThreePlayMini, so a ProductType lookup finds it only through that value.
  /// Its formats are the narrowest of the replay configurations: among the HD rates only 1080p30
  /// and 720p30 are on.
  /// </summary>
  public class ThreePlay440HDMIConfig : ThreePlayBaseConfig
  {
    public override int NumInputs
    {
      get
      {
        return _numInputs;
      }
      set
      {
        _numInputs = value;
      }
    }

    public override string Name
    {
      get
      {
        return "3PXD440HDMI";
      }
    }

    public override ProductType ProductType
    {
      get
      {
        return ProductType.ThreePlayMini;
      }
    }

    public override string VerboseName
    {
      get
      {
        return "3Play Mini";
      }
    }

    public override string GenericName
    {
      get
      {
        return "3Play";
      }
    }

    public override bool UsesTimecodePanel
    {
      get
      {
        return true;
      }
    }

    public override bool UsesExportMedia
    {
      get
      {
        return true;
      }
    }

    public override bool UsesImportMedia
    {
      get
      {
        return true;
      }
    }

    public override bool UsesSocialMedia
    {
      get
      {
        return true;
      }
    }

    public override bool RequiresLatestSessionType
    {
      get
      {
        return false;
      }
    }

    public override bool UsesAnimationStoreCreator
    {
      get
      {
        return false;
      }
    }

    public override bool Supports4kp60
    {
      get
      {
        return false;
      }
    }

    public override bool Supports4kp30
    {
      get
      {
        return false;
      }
    }

    public override bool Supports1440_60p
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// 1080p60 and both 24p rates are off, leaving 30p as the only HD frame rate this model
    /// accepts.
    /// </summary>
    public override bool Supports1080_60p
    {
      get
      {
        return false;
      }
    }

    public override bool Supports1080_30p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_24p
    {
      get
      {
        return false;
      }
    }

    public override bool Supports720_30p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports720_24p
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Progressive SD is on and interlaced SD off, the reverse of every other configuration in this
    /// file.
    /// </summary>
    public override bool SupportsProgressiveSd
    {
      get
      {
        return true;
      }
    }

    public override bool SupportsInterlacedSd
    {
      get
      {
        return false;
      }
    }

    public override bool SupportsNtscJ
    {
      get
      {
        return true;
      }
    }

    public override string ProductID
    {
      get
      {
        return "58";
      }
    }

    public override string UpdateVersion
    {
      get
      {
        return "83";
      }
    }

    public override string UpdateLevel
    {
      get
      {
        return "1";
      }
    }

    public override int MinimumResX
    {
      get
      {
        return 1600;
      }
    }

    public override int MinimumResY
    {
      get
      {
        return 1050;
      }
    }

    public override bool SupportsKvm
    {
      get
      {
        return false;
      }
    }

    public override string LauncherScriptPath
    {
      get
      {
        return "3Play.xml";
      }
    }

    public override string AppSplashPath
    {
      get
      {
        return "Images/3PLAY_AppSplashScreen.bmp";
      }
    }

    public override string BrandingPath
    {
      get
      {
        return "Images/3PLAY_Horizontal.PNG";
      }
    }

    private int _numInputs = 4;
  }


  /// <summary>
  /// Lookups see this class only through its Name and its ProductType of ThreePlayLite, neither of
  /// which repeats the number in the class name. Its capability flags, screen minimum and resource
  /// paths equal ThreePlay440Config's. It differs only in its identifier strings, Name,
  /// ProductType, verbose name and an 8-input default.
  /// </summary>
  public class ThreePlay830Config : ThreePlayBaseConfig
  {
    public override int NumInputs
    {
      get
      {
        return _numInputs;
      }
      set
      {
        _numInputs = value;
      }
    }

    public override string Name
    {
      get
      {
        return "3PXD4800";
      }
    }

    public override ProductType ProductType
    {
      get
      {
        return ProductType.ThreePlayLite;
      }
    }

    public override string VerboseName
    {
      get
      {
        return "3Play 3PXD4800";
      }
    }

    public override string GenericName
    {
      get
      {
        return "3Play";
      }
    }

    public override bool UsesTimecodePanel
    {
      get
      {
        return true;
      }
    }

    public override bool UsesExportMedia
    {
      get
      {
        return true;
      }
    }

    public override bool UsesImportMedia
    {
      get
      {
        return true;
      }
    }

    public override bool UsesSocialMedia
    {
      get
      {
        return true;
      }
    }

    public override bool RequiresLatestSessionType
    {
      get
      {
        return false;
      }
    }

    public override bool UsesAnimationStoreCreator
    {
      get
      {
        return false;
      }
    }

    public override bool Supports4kp60
    {
      get
      {
        return false;
      }
    }

    public override bool Supports4kp30
    {
      get
      {
        return false;
      }
    }

    public override bool Supports1440_60p
    {
      get
      {
        return false;
      }
    }

    public override bool Supports1080_60p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_30p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports1080_24p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports720_30p
    {
      get
      {
        return true;
      }
    }

    public override bool Supports720_24p
    {
      get
      {
        return true;
      }
    }

    public override bool SupportsInterlacedSd
    {
      get
      {
        return true;
      }
    }

    public override bool SupportsProgressiveSd
    {
      get
      {
        return false;
      }
    }

    public override bool SupportsNtscJ
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Digits stored as text, like the other two numeric-identifier classes, with a different value
    /// for each of them.
    /// </summary>
    public override string ProductID
    {
      get
      {
        return "48";
      }
    }

    public override string UpdateVersion
    {
      get
      {
        return "70";
      }
    }

    public override string UpdateLevel
    {
      get
      {
        return "1";
      }
    }

    public override int MinimumResX
    {
      get
      {
        return 1600;
      }
    }

    public override int MinimumResY
    {
      get
      {
        return 1050;
      }
    }

    public override bool SupportsKvm
    {
      get
      {
        return false;
      }
    }

    public override string LauncherScriptPath
    {
      get
      {
        return "3Play.xml";
      }
    }

    public override string AppSplashPath
    {
      get
      {
        return "Images/3PLAY_AppSplashScreen.bmp";
      }
    }

    public override string BrandingPath
    {
      get
      {
        return "Images/3PLAY_Horizontal.PNG";
      }
    }
    /// <summary>
    /// Starts at 8 inputs, twice ThreePlay440Config's 4 and equal to ThreePlay3P2's default.
    /// </summary>
    private int _numInputs = 8;
  }
}
