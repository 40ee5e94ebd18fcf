/*
 * Decides whether the machine's video drivers are new enough by running wmic twice: once for the
 * operating system version, then for each video controller's vendor, driver date, driver version
 * and name. Both runs feed their output lines through ProcessAuthResponse into the shared
 * DriverList. CheckWindows10 clears that list when it finishes, so CheckDrivers must call it
 * before starting the driver query. Header lines are consumed rather than stored, and the driver
 * header sets the column offsets in FieldPos that CheckDrivers uses to cut each fixed-width row. A
 * card below the thresholds for its name prefix can bring up warnings, a browser opened on a
 * download page, and a false result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.AccessControl;
using FrameWork.Win32Utilities;
using Components.UI.Config;

namespace Framework.UI.Admin
{
  public class VideoDriverCheck
  {
    /// <summary>
    /// Sentinel for CheckWindows10's build limits meaning no bound on that side.
    /// </summary>
    public const int UNLIMITED = -1;
    private string IE_process;
    /// <summary>
    /// Set by CheckDrivers from CheckWindows10; it chooses both the threshold set and the message
    /// text and download page for a failing card.
    /// </summary>
    private bool IsWindows10;
    private List<string> DriverList { set; get; }
    /// <summary>
    /// Row indexes into FieldPos, one per column of the driver query.
    /// </summary>
    private const int CARDNAME = 0;     private const int DRVDATE = 1;
    private const int DRVVERS = 2;
    private const int DESCR = 3;
    /// <summary>
    /// Column indexes into FieldPos: the start offset and the width of a field in each fixed-width
    /// row.
    /// </summary>
    private const int POS = 0;
    private const int LEN = 1;
    /// <summary>
    /// Filled from the header line by ProcessAuthResponse. Until then every entry is zero, so each
    /// Substring yields an empty card name and every row is skipped.
    /// </summary>
    private int[,] FieldPos = new int[4, 2];
    /// <summary>
    /// Thresholds are compared as integers: versions as the last two dot-separated parts joined
    /// together (see CheckDrivers), dates as yyyymmdd.
    /// </summary>
    private int NVidiaMinVersion = 139077;
    private int NVidiaMinDate = 20180123;
    private int IntelMinVersion = 154000;
    private int IntelMinDate = 20150115;
    /// <summary>
    /// Copied into IntelMinVersion and IntelMinDate by CheckDrivers when the system is not Windows
    /// 10; the overwrite stays on the instance for later calls.
    /// </summary>
    private int IntelWin7MinVersion = 144000;
    private int IntelWin7MinDate = 20160101;

    /// <summary>
    /// Set only when CheckWindows10 sees a major version of 10 or more; otherwise it keeps its
    /// earlier value.
    /// </summary>
    public int WindowsBuildVersion { private set; get; }

    public VideoDriverCheck()
    {
      DriverList = new List<string>();
      // Browser executable under the Program Files folder, launched with a driver download page
      // when OpenBrowser is set.
      IE_process = Environment.GetEnvironmentVariable("ProgramFiles") + "\\Internet Explorer\\iexplore.exe";
    }

    /// <summary>
    /// Overrides only the Windows 10 thresholds; the pre-Windows 10 pair keeps its defaults.
    /// </summary>
    public VideoDriverCheck(int intelMinVersion, int intelMinDate, int nvidiaMinVersion, int nvidiaMinDate)
    {
      IntelMinVersion = intelMinVersion;
      IntelMinDate = intelMinDate;
      NVidiaMinVersion = nvidiaMinVersion;
      NVidiaMinDate = nvidiaMinDate;
      DriverList = new List<string>();
      IE_process = Environment.GetEnvironmentVariable("ProgramFiles") + "\\Internet Explorer\\iexplore.exe";
    }

    /// <summary>
    /// Returns false if any checked card fails its thresholds and is not accepted by the user, or
    /// if the check itself throws; OpenBrowser and OpenMsgBox only control the side effects.
    /// </summary>
    public bool CheckDrivers(bool OpenBrowser = true, bool OpenMsgBox = true)
    {
      bool IsOK = true;
      bool CheckSuccess = true;
      try
      {
        //first check for windows 10
        IsWindows10 = CheckWindows10();

        // wmic prints the requested columns as a fixed-width table under a header line;
        // ProcessAuthResponse takes the column offsets from that header.
        string WMIArgs = "path win32_VideoController get AdapterCompatibility,DriverDate,DriverVersion,Name";
        ProcessStartInfo startInfo = new ProcessStartInfo()
        {
          FileName = "wmic.exe",
          Arguments = WMIArgs,
          CreateNoWindow = true,
          WindowStyle = ProcessWindowStyle.Hidden,
          UseShellExecute = false,
          RedirectStandardOutput = true,
          RedirectStandardInput = true
        };
        Process proc = new Process() { StartInfo = startInfo };
        if (null == proc)
        {
          Utilities.FrameworkDebugOutput("failed to get wmic process.", "DrvCheck");
        }

        proc.Start();
        // Closing standard input lets wmic finish instead of waiting for input.
        proc.StandardInput.Close();
        // Each output line, including the final null that marks the end of the stream, goes to
        // ProcessAuthResponse, which ignores empty ones.
        proc.OutputDataReceived += (sender, e) => ExceptionLogger.PerformActionAndLogExceptions((outputData) =>
        {
          if (!string.IsNullOrEmpty(outputData))
          {
            Utilities.FrameworkDebugOutput("wmi string " + "\"" + outputData + "\"", "DrvCheck");
          }
          ProcessAuthResponse(outputData);
        }, e.Data);
        proc.BeginOutputReadLine();
        // The parameterless WaitForExit also waits for the asynchronous output handlers to drain,
        // so DriverList is complete after this call.
        proc.WaitForExit();

        // Lowers the IntelMin thresholds for older Windows before any row is compared.
        if (!IsWindows10)
        {
          //if not Windows 10, then use Windows 7 thesholds
          IntelMinDate = IntelWin7MinDate;
          IntelMinVersion = IntelWin7MinVersion;
        }
        if (DriverList.Count == 0)
        {
          Utilities.FrameworkDebugOutput("DriverList line is empty!", "DrvCheck");
        }
        foreach (string line in DriverList)
        {
          string[] ItemInfo = new string[4];
          // A -1 offset means the header lacked one of the column names; rows are then not parsed
          // and no card can fail.
          if ((FieldPos[CARDNAME, POS] != -1) && (FieldPos[DRVDATE, POS] != -1) &&
            (FieldPos[DRVVERS, POS] != -1) && (FieldPos[DESCR, POS] != -1))
          {
            //parse one line for (up to) 4 items: Card name, driver date, driver version and description
            ItemInfo[CARDNAME] = line.Substring(FieldPos[CARDNAME, POS], FieldPos[CARDNAME, LEN]).Trim();
            ItemInfo[DRVDATE] = line.Substring(FieldPos[DRVDATE, POS], FieldPos[DRVDATE, LEN]).Trim();
            ItemInfo[DRVVERS] = line.Substring(FieldPos[DRVVERS, POS], FieldPos[DRVVERS, LEN]).Trim();
            // The name column has no stored width and runs to the end of the row.
            ItemInfo[DESCR] = line.Substring(FieldPos[DESCR, POS]).Trim();
            Utilities.FrameworkDebugOutput("card name string: " + "\"" + ItemInfo[CARDNAME] + "\"", "DrvCheck");
            Utilities.FrameworkDebugOutput("driver date string: " + "\"" + ItemInfo[DRVDATE] + "\"", "DrvCheck");
            Utilities.FrameworkDebugOutput("driver vers string: " + "\"" + ItemInfo[DRVVERS] + "\"", "DrvCheck");
            Utilities.FrameworkDebugOutput("descr string: " + "\"" + ItemInfo[DESCR] + "\"", "DrvCheck");
            //let's at least test for empty cardname, date and version
            if (string.IsNullOrEmpty(ItemInfo[CARDNAME])
              || string.IsNullOrEmpty(ItemInfo[DRVDATE])
              || string.IsNullOrEmpty(ItemInfo[DRVVERS]))
            {
              //empty value - skip any further processing
              Utilities.FrameworkDebugOutput("driver entry skipped, empty value.", "DrvCheck");
            }
            else
            {
              // Fallback label used in the warning text when the name column is empty.
              string GPU = (string.IsNullOrEmpty(ItemInfo[DESCR]) ? "nVidia GPU" : ItemInfo[DESCR]);
              int Date = 0;
              int Version = 0;
              int dateStringLength = ItemInfo[DRVDATE].Length;
              //we'll only read a maximum of 8 characters
              int.TryParse(ItemInfo[DRVDATE].Substring(0, (dateStringLength < 8 ? dateStringLength : 8)), out Date);
              Utilities.FrameworkDebugOutput("date parsed: " + Date.ToString(), "DrvCheck");
              // Joins the last two dot-separated parts: "23.21.13.9077" becomes "139077", equal to
              // the default NVidiaMinVersion. A version with no dot leaves 0.
              string[] Vers = ItemInfo[DRVVERS].Split(new char[] { '.' });
              string VersionString = Vers.Length > 1 ? Vers[Vers.Length - 2] + Vers[Vers.Length - 1] : string.Empty;
              Utilities.FrameworkDebugOutput("version string: " + VersionString, "DrvCheck");
              if (Vers.Length > 1)
              {
                int.TryParse(VersionString, out Version);
              }
              Utilities.FrameworkDebugOutput("version parsed: " + Version.ToString(), "DrvCheck");
              // The card name comes from the AdapterCompatibility column; the prefix match is
              // case-sensitive, and cards matching neither prefix are not checked.
              if (ItemInfo[CARDNAME].StartsWith("NVIDIA"))
              {
                Utilities.FrameworkDebugOutput("Check NVIDIA", "DrvCheck");
                Utilities.FrameworkDebugOutput("!((Version >= NVidiaMinVersion) && (Date >= NVidiaMinDate))", "DrvCheck");
                Utilities.FrameworkDebugOutput("Version: " + Version.ToString() + " NVidiaMinVersion: " + NVidiaMinVersion.ToString() + " Date: " + Date.ToString() + " NVidiaMinDate: " + NVidiaMinDate.ToString(), "DrvCheck");
                // Either a low version or an old date fails the card.
                if ((Version < NVidiaMinVersion) || (Date < NVidiaMinDate))
                {
                  // Windows 10 and older systems get different message text and a different
                  // download page.
                  if (IsWindows10)
                  {
                    if (OpenMsgBox)
                    {
                      MessageBox.Show(new NativeWindow(),
                        string.Format("Please update your {0} drivers before you use this product. " +
                        "Be sure to select the x64 standard version of the drivers.", GPU),
                        string.Format("{0} drivers required.", GPU), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    if (OpenBrowser)
                    {
                      WindowsLock.StartBreakawayProcess(IE_process, " https://www.nvidia.com/Download/Find.aspx");
                    }
                  }
                  else
                  {
                    if (OpenMsgBox)
                    {
                      MessageBox.Show(new NativeWindow(),
                        string.Format("Please update your {0} drivers before you use this product.", GPU),
                        string.Format("{0} drivers required.", GPU), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    if (OpenBrowser)
                    {
                      WindowsLock.StartBreakawayProcess(IE_process, " https://www.nvidia.com/Drivers");
                    }
                  }
                  // The card fails whether or not a message or browser was shown.
                  IsOK = false;
                }
                else
                {
                  Utilities.FrameworkDebugOutput("Passed.", "DrvCheck");
                }
              }
              else if (ItemInfo[CARDNAME].StartsWith("Intel"))
              {
                Utilities.FrameworkDebugOutput("Check Intel", "DrvCheck");
                Utilities.FrameworkDebugOutput("!((Version >= IntelMinVersion) && (Date >= IntelMinDate))", "DrvCheck");
                Utilities.FrameworkDebugOutput("Version: " + Version.ToString() + 
                  " IntelMinVersion: " + IntelMinVersion.ToString() + " Date: " + Date.ToString() + 
                  " IntelMinDate: " + IntelMinDate.ToString(), "DrvCheck");
                // On older Windows these are the pre-Windows 10 values copied in before the loop.
                if ((Version < IntelMinVersion) || (Date < IntelMinDate))
                {
                  if (IsWindows10)
                  {
                    if (OpenMsgBox)
                    {
                      MessageBox.Show(new NativeWindow(),
                        "Please update your Intel GPU drivers before you use this product.",
                        GPU, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    if (OpenBrowser)
                    {
                      WindowsLock.StartBreakawayProcess(IE_process, " https://downloadcenter.intel.com/download/24345/Intel-Driver-Update-Utility");
                    }
                    IsOK = false;
                  }
                  else
                  {
                    // On older Windows the user can accept a failing card, and a stored registry
                    // flag can suppress the prompts altogether.
                    if (OpenMsgBox)
                    {
                      bool ShowMessageBoxes = true;
                      // Opened read-only; if the key is missing or cannot be opened, the prompts
                      // are shown.
                      RegistryKey Version_sk = null;
                      try 
                      {
                        Version_sk = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\Version", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
                      }
                      catch { }
                      if (null != Version_sk)
                      {
                        try
                        {
                          // The cast throws when the value is missing or not a 32-bit integer, and
                          // the catch then falls back to showing prompts. A stored zero suppresses
                          // them.
                          ShowMessageBoxes = ((int)Version_sk.GetValue("show_win7driver") > 0);
                          Utilities.FrameworkDebugOutput("prompt value: " + ShowMessageBoxes.ToString(), "DrvCheck");
                        }
                        catch 
                        {
                          Utilities.FrameworkDebugOutput("Could not read prompt value", "DrvCheck");
                          ShowMessageBoxes = true;
                        }
                      }
                      else
                      {
                        Utilities.FrameworkDebugOutput("Could not open version subkey", "DrvCheck");
                      }
                      // When the prompts are suppressed, IsOK is left unchanged, so the card is
                      // accepted without a message.
                      if (ShowMessageBoxes)
                      {
                        MessageBox.Show(new NativeWindow(),
                          "Please update your Intel GPU drivers before you use this product.",
                          GPU, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // Yes accepts the old driver for this run; No fails the check.
                        IsOK = (MessageBox.Show(new NativeWindow(),
                          "Do you want to continue without updating?\n(Please only do this if you know you cannot update Intel drivers.)",
                          GPU, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes);
                        if (IsOK)
                        {
                          try 
                          {
                            RegistryKey skVersion = Registry.LocalMachine.OpenSubKey(
                              "Software\\ZennoNia\\Version", 
                              RegistryKeyPermissionCheck.ReadWriteSubTree,
                              RegistryRights.WriteKey);
                            if (null != skVersion) 
                            {
                              // Stores 0 so later runs skip both prompts; a failed write is only
                              // logged.
                              skVersion.SetValue("show_win7driver", 0);
                            }
                          }
                          catch
                          {
                            Utilities.FrameworkDebugOutput("Could not write prompt value", "DrvCheck");
                          }
                        }
                      }
                    }
                    else
                    {
                      // Without message boxes the user cannot accept the old driver, so the card
                      // fails.
                      IsOK = false;
                    }
                    // The download page opens only when the card was not accepted.
                    if (OpenBrowser && (! IsOK))
                    {
                      WindowsLock.StartBreakawayProcess(IE_process, " https://downloadcenter.intel.com/download/24345/Intel-Driver-Update-Utility");
                    }
                  }
                }
                else
                {
                  Utilities.FrameworkDebugOutput("Passed.", "DrvCheck");
                }
              }
            }
          }
        }
      }
      catch (Exception doe)
      {
        Utilities.FrameworkDebugOutput("Exception caught: " + doe.Message, "DrvCheck");
        // Any exception fails the check and brings up the warning box below, even when OpenMsgBox
        // is false.
        IsOK = false;
        CheckSuccess = false;
      }
      if (! CheckSuccess)
      {
        MessageBox.Show(new NativeWindow(),
          "Warning. Unable to verify video drivers.",
          "GPU Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      return IsOK;
    }

    /// <summary>
    /// Returns true when the OS major version is 10 or more and the build lies within the optional
    /// inclusive limits. The default true is also kept if the query throws or its first stored line
    /// is empty.
    /// </summary>
    public bool CheckWindows10(int lowBuildLimit = UNLIMITED, int highBuildLimit = UNLIMITED)
    {
      bool IsWindows10 = true;
      try
      {
        Process proc = new Process();
        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.FileName = "wmic.exe";
        startInfo.Arguments = "path Win32_OperatingSystem get version";
        startInfo.CreateNoWindow = true;
        startInfo.WindowStyle = ProcessWindowStyle.Hidden;
        startInfo.UseShellExecute = false;
        startInfo.RedirectStandardOutput = true;
        startInfo.RedirectStandardInput = true;
        proc.StartInfo = startInfo;
        if (null == proc)
        {
          Utilities.FrameworkDebugOutput("failed to get wmic process.", "DrvCheck");
        }

        proc.Start();
        proc.StandardInput.Close();
        proc.OutputDataReceived += (sender, e) => ExceptionLogger.PerformActionAndLogExceptions((outputData) =>
        {
          if (! string.IsNullOrEmpty(outputData))
          {
            Utilities.FrameworkDebugOutput("wmi string " + "\"" + outputData + "\"", "DrvCheck");
          }
          // The OS query's header line starts with "Version" and is discarded there, so the first
          // stored line is the version value itself.
          ProcessAuthResponse(outputData);
        }, e.Data);
        proc.BeginOutputReadLine();
        proc.WaitForExit();
        //we should check the DriverList[0] for the string containing the version
        if (!string.IsNullOrEmpty(DriverList[0]))
        {
          //we have the string, look for the first + rightmost tokens
          string version_string = DriverList[0];
          Utilities.FrameworkDebugOutput("os version string: " + "\"" + version_string + "\"", "DrvCheck");
          int index = version_string.IndexOf('.');
          int Version = 0;
          if (index != -1)
          {
            // The major version is the text before the first dot: "10.0.19045" gives 10,
            // "6.1.7601" gives 6.
            int.TryParse(version_string.Substring(0, index), out Version);
          }
          IsWindows10 = (Version >= 10);
          Utilities.FrameworkDebugOutput("value of IsWIndows10: " + IsWindows10.ToString(), "DrvCheck");
          if (IsWindows10)
          {
            //now check build number for lower limit
            index = version_string.LastIndexOf('.');
            int BuildVersion = 0;
            if (index != -1)
            {
              // The build is the text after the last dot: "10.0.19045" gives 19045.
              int.TryParse(version_string.Substring(index + 1), out BuildVersion);
            }
            WindowsBuildVersion = BuildVersion;
            // With lowBuildLimit 17763, build 17134 fails and 17763 passes.
            if (lowBuildLimit != UNLIMITED && BuildVersion < lowBuildLimit)
            {
              IsWindows10 = false;
            }
            if (highBuildLimit != UNLIMITED && BuildVersion > highBuildLimit)
            {
              IsWindows10 = false;
            }
          }
        }
        else
        {
          Utilities.FrameworkDebugOutput("first DriverList line is empty!", "DrvCheck");
        }
      }
      catch (Exception ioe)
      {
        Utilities.FrameworkDebugOutput("Exception caught: " + ioe.Message, "DrvCheck");
      }
      // Runs in every case, so the driver query that CheckDrivers starts next begins with an empty
      // list.
      DriverList.Clear();
      return IsWindows10;
    }

    /// <summary>
    /// Output handler shared by both wmic queries: it drops empty lines and the OS query header,
    /// turns the driver query header into column offsets, and stores every other line.
    /// </summary>
    private void ProcessAuthResponse(string response)
    {
      if (string.IsNullOrEmpty(response) || response.StartsWith("Version"))
      {
        return;
      }
      // Offsets are found by column name, and each width runs to the start of the next column,
      // which assumes the order card, date, version, name.
      if (response.StartsWith("AdapterCompatibility"))
      {
        //we have the column headers, store them
        FieldPos[CARDNAME, POS] = response.IndexOf("AdapterCompatibility");
        FieldPos[DRVDATE, POS] = response.IndexOf("DriverDate");
        FieldPos[DRVVERS, POS] = response.IndexOf("DriverVersion");
        FieldPos[DESCR, POS] = response.IndexOf("Name");
        // If AdapterCompatibility starts at 0 and DriverDate at 21, the card field is 21
        // characters wide.
        FieldPos[CARDNAME, LEN] = FieldPos[DRVDATE, POS] - FieldPos[CARDNAME, POS];
        FieldPos[DRVDATE, LEN] = FieldPos[DRVVERS, POS] - FieldPos[DRVDATE, POS];
        FieldPos[DRVVERS, LEN] = FieldPos[DESCR, POS] - FieldPos[DRVVERS, POS];
        return;
      }
      //store this response
      DriverList.Add(response);
    }
  }
}
