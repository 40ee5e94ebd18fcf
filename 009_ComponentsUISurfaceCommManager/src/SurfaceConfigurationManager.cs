/*
 * Discovers control surfaces on the local network, merges them with per-surface settings stored
 * under a registry key beneath HKEY_LOCAL_MACHINE, and manages an optional client connection to a
 * remote surface. RefreshSurfaceList drives discovery: ProbeSurfaces asks the native probe for
 * MAC/IP pairs, surfaces on a local subnet are queried and possibly updated through
 * SurfaceConnection, and stored Enabled, Channel and Memo values are merged in before SurfaceList
 * is replaced. RefreshSurfaceList also opens or creates surfaceKey; SaveSurfacesToRegistry needs
 * it, and without it SaveRemoteData writes nothing, so RefreshSurfaceList must run first. The
 * remote address is kept both as a packed int and as dotted text, and each setter keeps the other
 * in step. InitiateRemoteSurfaceConnection and ClosingDown pair up around a native client handle
 * and a GC handle on its status callback.
 */
using Framework.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows;
using SurfaceProbeCreateType = System.Func<System.IntPtr>;
using SurfaceProbeDestroyType = System.Action<System.IntPtr>;
using SurfaceProbeDiscoverType = System.Action<System.IntPtr>;
using SurfaceProbeCountType = System.Func<System.IntPtr, int>;
using SurfaceProbeGetMacAddress = System.Func<System.IntPtr, int, long>;
using SurfaceProbeGetIpAddress = System.Func<System.IntPtr, int, long>;
using SurfaceComProbeCreateType = System.Func<System.IntPtr>;
using SurfaceComProbeDestroyType = System.Action<System.IntPtr>;
using SurfaceComProbeGetComPort = System.Func<System.IntPtr, int, int>;

namespace Components.UI.SurfaceCommManager
{
    public class SurfaceConfigurationManager : INotifyPropertyChanged
    {
        private bool _AutoConnectToSingletonSurface = true;
        private bool _ListenForRemoteSurfaceConn = true;
        /// <summary>
        /// Remote surface port. 5958 is also the fallback used when RemoteSurfPortStr doesn't parse
        /// and when the registry port is missing or zero.
        /// </summary>
        private int _Port = 5958;
        private string _PortStr = string.Empty;
        /// <summary>
        /// Connections that UpdateLcdAndFirmware found available. Each is added here and then
        /// closed after its firmware, LCD ID and hardware channel are handled.
        /// </summary>
        private List<SurfaceConnection> _Conns = new List<SurfaceConnection>();
        /// <summary>
        /// Static, so every instance shares it; each constructor call overwrites it from the
        /// current process name.
        /// </summary>
        public static bool IsRemoteSurfaceConfiguration = false;

        //Surface Interop utility functions
        private SurfaceProbeCreateType SurfaceProbeCreate = SurfaceInterop.SurfaceProbeCreate;
        /// <summary>
        /// This field and those around it each hold the matching SurfaceInterop method through the
        /// delegate aliases declared at the top of the file; ProbeSurfaces calls the probe through
        /// these fields.
        /// </summary>
        private SurfaceProbeDestroyType SurfaceProbeDestroy = SurfaceInterop.SurfaceProbeDestroy;
        private SurfaceProbeDiscoverType SurfaceProbeDiscover = SurfaceInterop.SurfaceProbeDiscover;
        private SurfaceProbeCountType SurfaceProbeCount = SurfaceInterop.SurfaceProbeCount;
        private SurfaceProbeGetMacAddress SurfaceProbeGetMacAddress = SurfaceInterop.SurfaceProbeGetMacAddress;
        private SurfaceProbeGetIpAddress SurfaceProbeGetIpAddress = SurfaceInterop.SurfaceProbeGetIpAddress;
        private SurfaceComProbeCreateType SurfaceComProbeCreate = SurfaceInterop.SurfaceComProbeCreate;
        private SurfaceComProbeDestroyType SurfaceComProbeDestroy = SurfaceInterop.SurfaceComProbeDestroy;
        private SurfaceComProbeGetComPort SurfaceComProbeGetComPort = SurfaceInterop.SurfaceComProbeGetComPort;

        public SurfaceConfigurationManager()
        {
            var processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            System.Diagnostics.Trace.WriteLine(processName, "ProcessName");
            // Remote-configuration mode is on only when the process name equals that exact string;
            // string.Equals here is ordinal and case-sensitive.
            IsRemoteSurfaceConfiguration = !string.IsNullOrEmpty(processName) && processName.Equals("Application.RemoteSurfaceConfiguration") ? true : false;
            SurfaceList = new ObservableCollection<SurfaceModel>();

            _cachedAssemblies = new List<(string _RESOURCE_NAME, string _EXECUTING_DIRECTORY, byte[] _BYTEARRAY, Assembly _ASSEMBLY, IntPtr _LIB_HANDLE)>();
            Channels = new List<int>();
            // Fills Channels with 1 through 8; the loop stops before 9.
            for (int i = 1; i < 9; i++)
            {
                Channels.Add(i);
            }
            // The handler frees and deletes the DLL files recorded in _cachedAssemblies when the
            // process ends.
            AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
        }

        /// <summary>
        /// Path under HKEY_LOCAL_MACHINE that holds the general settings and the numbered
        /// per-surface subkeys; it must be set before RefreshSurfaceList runs.
        /// </summary>
        public string RegistryPath { get; set; }
        public List<int> Channels { get; set; }
        
		#region Properties

		/// <summary>
		/// Replaced as a whole by RefreshSurfaceList, which raises one change notification for the
		/// new collection rather than one per added item.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<SurfaceModel> SurfaceList
        {
            get { return surfaceList; }
            set
            {
                surfaceList = value;
                NotifyPropertyChanged("SurfaceList");
            }
        }
        /// <summary>
        /// This property and ListenForRemoteSurfaceConn raise no PropertyChanged.
        /// RefreshSurfaceList loads them, and SaveSurfacesToRegistry writes them as DWORDs of 1 or
        /// 0.
        /// </summary>
        public bool AutoConnectToSingletonSurface
        {
            get { return _AutoConnectToSingletonSurface; }
            set { _AutoConnectToSingletonSurface = value; }
        }

        public bool ListenForRemoteSurfaceConn
        {
            get { return _ListenForRemoteSurfaceConn; }
            set { _ListenForRemoteSurfaceConn = value; }
        }

        public int RemoteSurfPort
        {
            get { return _Port; }
            set
            {
                _Port = value;
                NotifyPropertyChanged("RemoteSurfPort");
            }
        }

        /// <summary>
        /// Keeps the raw text and writes the parsed port straight into _Port, so only
        /// RemoteSurfPortStr is announced, not RemoteSurfPort. Text that doesn't parse, such as
        /// "abc", sets the port to 5958.
        /// </summary>
        public string RemoteSurfPortStr
        {
            get { return _PortStr; }
            set
            {
                _PortStr = value;
                System.Int32 port;
                if (System.Int32.TryParse(_PortStr, out port))
                    _Port = port;
                else
                    _Port = 5958;

                NotifyPropertyChanged("RemoteSurfPortStr");
            }
        }

        /// <summary>
        /// Holds the IPv4 address packed into an int, most significant byte first. The setter
        /// converts it with GetIpAddress and updates RemoteSurfIPAddr only when the text differs,
        /// which ends the back-and-forth between the two setters. Neither setter raises
        /// PropertyChanged.
        /// </summary>
        public System.Nullable<int> RemoteSurfAddr
        {
            get { return _RemoteSurfAddr; }
            set
            {
                _RemoteSurfAddr = value;
                System.Net.IPAddress ipAddr = GetIpAddress(_RemoteSurfAddr.Value);
                if (ipAddr != null && (string.IsNullOrEmpty(RemoteSurfIPAddr) || !RemoteSurfIPAddr.Equals(ipAddr.ToString())))
                {
                    RemoteSurfIPAddr = ipAddr.ToString();
                }
            }
        }

        /// <summary>
        /// Parses dotted text, packs its four bytes into an int and passes that to RemoteSurfAddr
        /// when it differs. Text that fails to parse leaves both values unchanged and shows a
        /// message box through HandleException.
        /// </summary>
        public string RemoteSurfIPAddr
        {
            get { return _RemoteSurfIPAddr; }
            set
            {
                try
                {
                    System.Net.IPAddress ipAddr = System.Net.IPAddress.Parse(value);
                    var str1 = System.BitConverter.ToString(ipAddr.GetAddressBytes());
                    var str2 = str1.Replace("-", string.Empty);

                    if (str2 != null)
                    {
                        _RemoteSurfIPAddr = value;
                        var remAddr = System.Convert.ToInt32(str2, 16);
                        if (!RemoteSurfAddr.HasValue || !(remAddr == RemoteSurfAddr.Value))
                            RemoteSurfAddr = remAddr;
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex, " - Enter valid IP Address - ###:###:###");
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates a native probe, runs discovery, and reads each found surface's MAC and IP as
        /// longs into a dictionary keyed by MAC; if a MAC is seen twice, the last IP wins. On an
        /// exception the message is traced and whatever was gathered so far is returned, so callers
        /// get an empty or partial dictionary rather than an error.
        /// </summary>
        public Dictionary<long, long> ProbeSurfaces()
        {
            Dictionary<long, long> macAndIps = new Dictionary<long, long>();
            try
            {
                IntPtr surfaceProbe = SurfaceProbeCreate();
                SurfaceProbeDiscover(surfaceProbe);
                var surfaceCount = SurfaceProbeCount(surfaceProbe);
                int index = 0;
                while (index < surfaceCount)
                {
                    long macAddress = SurfaceProbeGetMacAddress(surfaceProbe, index);
                    long ipAddress = SurfaceProbeGetIpAddress(surfaceProbe, index);
                    macAndIps[macAddress] = ipAddress;
                    index++;
                }
                SurfaceProbeDestroy(surfaceProbe);
                Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "EXCEPTION #3.0");
            }
            return macAndIps;
        }

        /// <summary>
        /// Turns the entry assembly's CodeBase URI into a local file path and returns the folder
        /// that contains it.
        /// </summary>
        public static String GetExecutingDirectoryName()
        {
            var location = new Uri(Assembly.GetEntryAssembly().GetName().CodeBase);
            return new FileInfo(location.LocalPath).Directory.FullName;
        }

		/// <summary>
		/// Rebuilds SurfaceList from a fresh probe. Each surface on a local subnet is contacted
		/// through UpdateLcdAndFirmware, which may update its firmware and sets its ID and hardware
		/// channel. The settings key is then opened for writing, or created if absent, and its
		/// stored values are merged into the new models.
		/// </summary>
		public void RefreshSurfaceList()
		{
			// Get computers IpAddresses
			var localIpAddresses = Framework.UI.NetUtilities.GetLocalIPAddresses();
			var tmpSurfaceList = new System.Collections.ObjectModel.ObservableCollection<SurfaceModel>();
			var surfaceDictionary = ProbeSurfaces();

			// Each surface's number is its 1-based position in the probe dictionary, counted
			// before the subnet filter, so numbers can skip. If the second of three surfaces is on
			// another subnet, the others get 1 and 3.
			for (int idx = 0; idx < surfaceDictionary.Count; idx++)
			{
				var macAddress = surfaceDictionary.Keys.ElementAt(idx);
				IPAddress ipAddr = GetIpAddress(surfaceDictionary[macAddress]);
				if (ipAddr != null)
				{
					// Surfaces that fail this check are neither listed nor contacted.
					if (localIpAddresses.IsInSameSubnet(ipAddr))
					{
                        tmpSurfaceList.Add(new SurfaceModel(macAddress, idx + 1));

                        string surfaceId;
                        int hwChannel = -1;
                        // Blocks while the surface is contacted over the network. If the surface
                        // can't be queried, it returns a placeholder ID and -1.
                        UpdateLcdAndFirmware(surfaceDictionary[macAddress], (idx + 1).ToString(), macAddress, out surfaceId, out hwChannel);

                        tmpSurfaceList.Last().SurfaceID = surfaceId;
                        // Only a positive channel replaces the model's own HwChannel value.
                        if(hwChannel > 0)
                            tmpSurfaceList.Last().HwChannel = hwChannel;

                    }
                }
			}

            // Kept in surfaceKey, opened writable, for the later save methods.
            surfaceKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryPath, true);
            if (surfaceKey != null)
            {
                // Settings must be stored as DWORDs, or the cast to int? fails. A missing
                // AutoConnect value, or any value other than 0, leaves that property as it was.
                // For the listen value, 1 means true, any other number means false, and a missing
                // value resets it to true.
                var autoConnect = (System.Nullable<int>)surfaceKey.GetValue("AutoConnectToSingletonSurface");
                if (autoConnect.HasValue && autoConnect.Value == 0)
                    AutoConnectToSingletonSurface = false;

                var listenConn = (System.Nullable<int>)surfaceKey.GetValue("ListenForRemoteSurfaceConn");
                if (listenConn.HasValue)
                    ListenForRemoteSurfaceConn = listenConn.Value == 1 ? true : false;
                else
                    ListenForRemoteSurfaceConn = true;

                var switcher_IP = (System.Nullable<int>)surfaceKey.GetValue("cs_switcher_ip");
                if (switcher_IP.HasValue)
                    RemoteSurfAddr = switcher_IP.Value;

                var switcher_Port = (System.Nullable<int>)surfaceKey.GetValue("cs_switcher_port");
                // A missing or zero stored port falls back to 5958. Setting RemoteSurfPortStr
                // afterwards re-parses the same number, so both port properties stay in step.
                RemoteSurfPort = switcher_Port.HasValue && switcher_Port.Value != 0 ? switcher_Port.Value : 5958;
                RemoteSurfPortStr = RemoteSurfPort.ToString();

                // Get registry keys
                var registryKeys = surfaceKey.GetSubKeyNames();
				foreach (var registryKey in registryKeys)
				{
					// Only subkeys whose names parse as 0 to 9999, such as "0003", are read as
					// per-surface entries. A stored MacAddress must be a QWORD to pass the cast to
					// long?.
					if (Int32.TryParse(registryKey, out Int32 num) && num >= 0 && num <= 9999)
					{
						Microsoft.Win32.RegistryKey surfSubKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryPath + "\\" + registryKey, false);
						var macAddress = (System.Nullable<long>)surfSubKey?.GetValue("MacAddress");
						if (macAddress.HasValue)
						{
							// Looks the MAC up through SurfaceModel's equality, using a model
							// built from the MAC alone. Stored entries for surfaces this probe did
							// not find are ignored and stay in the registry.
							var surface = tmpSurfaceList.IndexOf(new SurfaceModel(macAddress.Value));
							if (surface > -1)
							{
								var foundSurface = tmpSurfaceList[surface];
								// Enabled defaults to 0 (false) and Channel to 1 when the value is
								// missing.
								foundSurface.Enabled = (((int)surfSubKey.GetValue("Enabled", 0) == 1) ? true : false);
								foundSurface.Channel = (int)surfSubKey.GetValue("Channel", 1);
								foundSurface.Memo = (string)surfSubKey.GetValue("Memo", "");
							}
						}
					}
				}
			}
			else
			{
				// Creates the empty key so that SaveSurfacesToRegistry has a key to write to; no
				// stored settings are applied in this case.
				surfaceKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(RegistryPath);
            }

			SurfaceList = tmpSurfaceList;
        }

        /// <summary>
        /// Counts subkeys whose Enabled value is 1. It reads the registry directly rather than
        /// SurfaceList, so it reflects what was last saved. Every subkey is checked, not only
        /// numeric ones. A missing key gives 0, and any error ends the count and returns the number
        /// reached so far.
        /// </summary>
        public int NumSurfacesEnabled()
        {
            int surfacesEnabled = 0;
            try
            {
                Microsoft.Win32.RegistryKey masterKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryPath, false);
                if (masterKey != null)
                {
                    var surfaceKeyNames = masterKey.GetSubKeyNames();
                    foreach (var surfaceKeyName in surfaceKeyNames)
                    {
                        Microsoft.Win32.RegistryKey surfKey = masterKey.OpenSubKey(surfaceKeyName);
                        if (surfKey != null && (int)surfKey.GetValue("Enabled", 0) == 1)
                        {
                            surfacesEnabled++;
                        }
                    }
                }
            }
            catch
            { }

            return surfacesEnabled;
        }

		/// <summary>
		/// This needs surfaceKey, which RefreshSurfaceList sets. Surfaces that already have keys
		/// are written to them, and the rest are written to new keys; SurfaceList keeps them all.
		/// </summary>
		public void SaveSurfacesToRegistry()
		{
			surfaceKey.SetValue("AutoConnectToSingletonSurface", AutoConnectToSingletonSurface ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			surfaceKey.SetValue("ListenForRemoteSurfaceConn", ListenForRemoteSurfaceConn ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);

			// The stored port is kept unless it is missing or zero, in which case 5958 is used.
			// When listening is off the port is written as 0, and the next RefreshSurfaceList
			// reads that 0 back as 5958.
			var switcherPort = (System.Nullable<int>)surfaceKey.GetValue("cs_switcher_port");
			if (!switcherPort.HasValue || (switcherPort.HasValue && switcherPort.Value == 0))
				switcherPort = 5958;

			surfaceKey.SetValue("cs_switcher_port", ListenForRemoteSurfaceConn ? switcherPort.Value : 0, Microsoft.Win32.RegistryValueKind.DWord);

			// Get registry key names
			var registryKeyNames = surfaceKey.GetSubKeyNames();
			// After this loop, index holds the highest numeric subkey name, so new keys are
			// numbered after it. If there are no subkeys it stays -1 and the first new key is "0000".
			Int32 index = -1;
			var savedSurfaces = new List<SurfaceModel>();
			foreach (var registryKeyName in registryKeyNames)
			{
				if (Int32.TryParse(registryKeyName, out Int32 parsed))
				{
					// The maximum counts every numeric name, even ones outside 0 to 9999. Example:
					// subkeys "0000", "0001" and "0005" leave index at 5, so the next new key is
					// "0006".
					index = Math.Max(index, parsed);
					if (parsed >= 0 && parsed <= 9999)
					{
						Microsoft.Win32.RegistryKey surfSubKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryPath + "\\" + registryKeyName, true);
						var macAddress = (System.Nullable<long>)surfSubKey?.GetValue("MacAddress");
						if (macAddress.HasValue)
						{
							// Matching uses SurfaceModel equality against a model built from the
							// stored MAC. Each matched surface is rewritten in its existing key
							// and recorded so the next loop skips it.
							var surface = SurfaceList.IndexOf(new SurfaceModel(macAddress.Value));
							if (surface > -1)
							{
								surfSubKey = SurfaceList[surface].PopulateRegistryKey(surfSubKey);
                                surfSubKey.Close();
                                savedSurfaces.Add(SurfaceList[surface]);
							}
						}
					}
				}
			}

			// Every surface that matched no existing key gets a new subkey, numbered upward from
			// index.
			foreach (var surface in SurfaceList.Where(s => !savedSurfaces.Contains(s)))
			{
				var keyName = (index + 1).ToString();
				// Left-pads the number to four digits, so 6 becomes "0006"; a number of four or
				// more digits is left as is.
				while (keyName.Length < 4)
                    keyName = "0" + keyName;
				var surfKey = surfaceKey.CreateSubKey(keyName);
				surface.PopulateRegistryKey(surfKey);

                if (surfKey != null)
                {
                    surfKey.Close();
                }

                // Advances after each new key so the next surface gets the following number.
                index++;
			}
		}

        private void LoadLibraries()
        {
            var EMBEDDED = typeof(SurfaceConfigurationManager).Namespace + ".Embedded";
            var executingAssembly = Assembly.GetExecutingAssembly();

            var EMBEDDED_RESOURCES = (from n in executingAssembly.GetManifestResourceNames()
                                      where n.StartsWith(EMBEDDED) && n.EndsWith(".dll")
                                      select n).ToList();

            //Resolve the Surface3 DLL last
            var surface3 = (from res in EMBEDDED_RESOURCES
                            where res.Contains("Surface3")
                            select res).FirstOrDefault();
            EMBEDDED_RESOURCES.Remove(surface3);
            EMBEDDED_RESOURCES.Add(surface3);

            foreach (var resourceName in EMBEDDED_RESOURCES)
            {
                using (Stream s = executingAssembly.GetManifestResourceStream(resourceName))
                {
                    if (s != null)
                    {
                        var arr = new byte[s.Length];
                        s.Read(arr, 0, arr.Length);

                        var _APP_PATH = string.Empty;
                        var realAssemblyName = resourceName.Replace(EMBEDDED + ".", "");
                        var _RUNNING_DIRECTORY = GetExecutingDirectoryName();
                        var loadedAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(asm => asm.FullName == realAssemblyName);
                        if (loadedAssembly != null)
                        {
                            _cachedAssemblies.Add((resourceName, string.Empty, null, null, IntPtr.Zero));
                            Trace.WriteLine(loadedAssembly.FullName, "DLL ALREADY LOADED #3.3 ---> ");
                        }
                        else
                        {
                            _APP_PATH = Path.Combine(_RUNNING_DIRECTORY, realAssemblyName);
                            if (Debugger.IsAttached && File.Exists(_APP_PATH))
                            {
                                Trace.WriteLine(realAssemblyName, "DLL ALREADY LOADED #3.4 ---> ");
                                continue;
                            }

                            if (resourceName.Contains(Surface3Remote) || resourceName.Contains("Base.CLR.x64"))
                            {
                            }
                            else
                            {
                                continue;
                            }

                            Trace.WriteLine(_APP_PATH, "ATTEMPT UNMANAGED LOADING");

                            try
                            {
                                if (File.Exists(_APP_PATH))
                                {
                                    Trace.WriteLine(_APP_PATH, "DELETE EXISTING DLL #3.5 ---> ");
                                    try { File.Delete(_APP_PATH); } catch {; }
                                }

                                Trace.WriteLine(_APP_PATH, "CREATING DLL #3.6 ---> ");
                                using (var cFile = System.IO.File.Create(_APP_PATH, arr.Length, FileOptions.Asynchronous))
                                {
                                    Trace.WriteLine(realAssemblyName, "CREATING DLL #3.7 ---> ");
                                    cFile.Write(arr, 0, arr.Length);
                                    // Attrib +h +t _APP_PATH
                                    File.SetAttributes(_APP_PATH, FileAttributes.Hidden | FileAttributes.Temporary);
                                    Trace.WriteLine(realAssemblyName, "CREATED DLL #3.8 ---> ");
                                }

                                var hModule = LoadLibrary(realAssemblyName);
                                Trace.WriteLine(realAssemblyName, "LOADED UNMANAGED DLL #3.9 ---> ");
                                _cachedAssemblies.Add((_RESOURCE_NAME: resourceName, _EXECUTING_DIRECTORY: _APP_PATH, _BYTEARRAY: null, _ASSEMBLY: null, _LIB_HANDLE: hModule));
                            }
                            catch (System.IO.IOException)
                            {
                                Trace.WriteLine(realAssemblyName, "DLL ALREADY LOADED #3.10 ---> ");
                                Trace.WriteLine("*************");
                                continue;
                            }
                            catch (System.UnauthorizedAccessException)
                            {
                                Trace.WriteLine(realAssemblyName, "DLL ALREADY LOADED #3.11 ---> ");
                                Trace.WriteLine("*************");
                                continue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the process exits. For each recorded entry whose file still exists, it frees
        /// the loaded module first if a handle was recorded, then tries to delete the file, since
        /// Windows keeps a loaded DLL's file in use. Failures are traced rather than thrown, so one
        /// entry's error doesn't stop the rest.
        /// </summary>
        private void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            foreach (var item in _cachedAssemblies)
            {
                Trace.WriteLine(item._EXECUTING_DIRECTORY, "ABOUT.TO.EXTERMINATE #3.12");
                if (File.Exists(item._EXECUTING_DIRECTORY))
                {
                    try
                    {
                        // Entries with a handle are considered for deletion only when FreeLibrary
                        // succeeds; entries without one go straight to the deletion check.
                        if (item._LIB_HANDLE != IntPtr.Zero)
                        {
                            if (FreeLibrary(item._LIB_HANDLE))
                            {
                                Trace.WriteLine(item._RESOURCE_NAME, "UNLOADED C++ DLL #3.13");
                                var permission = new FileIOPermission(FileIOPermissionAccess.AllAccess, AccessControlActions.View, item._EXECUTING_DIRECTORY);
                                if (permission.AllFiles == FileIOPermissionAccess.AllAccess)
                                {
                                    File.Delete(item._EXECUTING_DIRECTORY);
                                    Trace.WriteLine(item._EXECUTING_DIRECTORY, "EXTERMINATE #3.14");
                                }
                            }
                        }
                        else
                        {
                            var permission = new FileIOPermission(FileIOPermissionAccess.AllAccess, AccessControlActions.View, item._EXECUTING_DIRECTORY);
                            if (permission.AllFiles == FileIOPermissionAccess.AllAccess)
                            {
                                Trace.WriteLine(item._EXECUTING_DIRECTORY, "EXTERMINATE #3.15");
                                File.Delete(item._EXECUTING_DIRECTORY);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message, "EXCEPTION #3.16");
                        if (ex.InnerException != null)
                            Trace.WriteLine(ex.InnerException.Message, "INNER.EXCEPTION #3.17");
                    }
                }
            }
        }

        /// <summary>
        /// Starts a native client connection to RemoteSurfAddr on RemoteSurfPort and returns true
        /// once the native client handle is created; the connection result arrives later through
        /// SurfConnStatusDelegate. If SurfaceConnectClient throws after the handle exists, the
        /// error is traced and true is still returned. With no address or a zero address, nothing
        /// is started and false is returned.
        /// </summary>
        public bool InitiateRemoteSurfaceConnection(Action<bool> SurfConnStatusDelegate)
        {
            bool bRetVal = false;
            try
            {
                if (RemoteSurfAddr.HasValue && RemoteSurfAddr.Value != 0)
                {
                    bRetVal = false;
                    int port = RemoteSurfPort;
                    int remoteAddr = RemoteSurfAddr.Value;
                    fPtr = new SurfaceInterop.SurfaceConnStatusCallback(SurfConnStatusDelegate);
                    // The status delegate is kept reachable through a GC handle and through fPtr
                    // so native code can keep calling it; ClosingDown releases both.
                    StartPinning(fPtr);
                    try
                    {
                        surfaceProbe = Framework.UI.SurfaceInterop.SurfaceConnectClientCreate();
                        if (surfaceProbe != IntPtr.Zero)
                        {
                            bRetVal = true;
                            Framework.UI.SurfaceInterop.SurfaceConnectClient(surfaceProbe, port, remoteAddr, fPtr);
                        }
                    }
                    catch(Exception ex)
                    {
                        Trace.WriteLine(ex.Message, "EXCEPTION #3.18");
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                Framework.UI.SurfaceInterop.SurfaceConnectClientDisconnect(surfaceProbe);
            }

            return bRetVal;
        }

        /// <summary>
        /// Disconnects the native client, frees the delegate's GC handle and clears both
        /// references. It does nothing when no client handle exists, so a second call is harmless.
        /// </summary>
        public void ClosingDown()
        {
            if (surfaceProbe != IntPtr.Zero)
            {
                Framework.UI.SurfaceInterop.SurfaceConnectClientDisconnect(surfaceProbe);
                EndPinning();
                surfaceProbe = IntPtr.Zero;
                fPtr = null;
                GC.Collect();
            }
        }

        #region Events

        /// <summary>
        /// Called if any public properties are changed
        /// </summary>
        /// <param name="info"></param>
        private void NotifyPropertyChanged(String info)
        {
            // Only SurfaceList, RemoteSurfPort and RemoteSurfPortStr raise this; the other
            // property setters change state without notifying.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Helpers

        /// <summary>
        /// Connects to one surface by its packed IP, reads its ID, and decides whether another
        /// client is using it. An available surface is added to _Conns, gets firmware and LCD ID
        /// updates, and reports its hardware channel. A surface in use only gets an in-use suffix
        /// or name. Any exception is shown in a message box, and the outputs keep whatever values
        /// they had reached.
        /// </summary>
        private void UpdateLcdAndFirmware(long ipAddress, string id, long macAddress, out string surfaceId, out int hwChannel)
        {
            surfaceId = "Unknown Surface";
            hwChannel = -1;

            try
            {
                System.Net.IPAddress ipAddr = GetIpAddress(ipAddress);
                if (ipAddr != null)
                {
                    surfaceId = "Unknown Surface";

                    var physAddr = new System.Net.NetworkInformation.PhysicalAddress(System.BitConverter.GetBytes(macAddress));
                    var macAddressStr = physAddr.ToString();
                    macAddressStr = string.Join("-", Enumerable.Range(0, 6).Select(i => macAddressStr.Substring(i * 2, 2)));

                    SurfaceConnection conn = new SurfaceConnection(ipAddr, id);

                    string surfId = null;
                    // The first ID attempt passes false. If it fails, the ID is fetched again
                    // later with true, but only when the surface turns out to be available.
                    bool fetchedSurfaceId = conn.TryGetSurfaceId(false, out surfId);
                    if (fetchedSurfaceId)
                        surfaceId = surfId;

                    // A null result means availability is unknown, and the code falls back to
                    // reading the surface's web status page.
                    var isSurfAvailable = conn.GetIsAvailable();
                    bool isAvailable = true;  // presume available

                    if (isSurfAvailable.HasValue)
                    {
                        isAvailable = isSurfAvailable.Value;
                    }
                    else
                    {
                        // The client gets a short Timeout of 500 so an unreachable status page
                        // holds up the refresh only briefly.
                        using (var webClient = new TimedWebClient() {Timeout = 500 } )
                        {
                            // The surface's connections are closed during the status request and
                            // reopened in the finally block whatever the outcome.
                            conn.CloseConnections();

                            webClient.Credentials = new NetworkCredential("admin", "admin");
                            string statusUri = string.Format("http://{0}/status.shtml", ipAddr.ToString());
                            try
                            {
                                isAvailable = true;
                                string statusString = webClient.DownloadString(statusUri);

                                int nPos = 0;
                                do
                                {
                                    // Scans every "CONNECTED(" marker and reads the two characters
                                    // after it as a number. Example: "CONNECTED(01)" gives 1 and
                                    // the scan continues; "CONNECTED(02)" gives 2, marks the
                                    // surface in use and stops. Two characters that aren't a
                                    // number are skipped.
                                    var conIdx = statusString.IndexOf("CONNECTED(", nPos);
                                    if (conIdx == -1)
                                        break;

                                    nPos = conIdx + "CONNECTED(".Length;
                                    int connNum = -1;
                                    if (int.TryParse(statusString.Substring(conIdx + "CONNECTED(".Length, 2), out connNum))
                                    {
                                        if (connNum > 1)
                                        {
                                            isAvailable = false;
                                            break;
                                        }
                                    }
                                } while (nPos < statusString.Length);
                            }
                            catch
                            {
                                // Any exception in the status check counts as available, including
                                // a failed download or a marker with fewer than two characters
                                // after it.
                                isAvailable = true;
                            }
                            finally
                            {
                                conn.OpenConnection();
                            }
                        }
                    }


                    if (isAvailable)
                    {
                        // The calls that follow all act on this one connection, which is closed
                        // once the hardware channel has been read.
                        _Conns.Add(conn);
                        _Conns.Last().UpdateFirmwareIfNecessary();
                        _Conns.Last().UpdateLcdId();

                        if (!fetchedSurfaceId)
                            _Conns.Last().TryGetSurfaceId(true, out surfaceId);

                        hwChannel = _Conns.Last().HwChannel;
                        _Conns.Last().CloseConnections();
                    }
                    else
                    {
                        // An in-use surface keeps any fetched ID with the suffix added, or else
                        // gets a fixed in-use name. Firmware, LCD ID and channel are left
                        // untouched, and hwChannel stays -1.
                        if (fetchedSurfaceId)
                            surfaceId = surfaceId + "_(In_Use)";
                        else
                            surfaceId = "ZennoNia_Surface_(In_Use)";

                        conn.CloseConnections();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, ": Failed to query surface firmware version. Please attempt to refresh and update the firmware when prompted. ");
            }
        }

        /// <summary>
        /// Builds one message from the exception type, the caller's text, the message and, when
        /// present, the inner exception's ToString text, which includes its stack trace. It shows
        /// the message in a modal message box, so callers block until it is dismissed.
        /// </summary>
        private static void HandleException(Exception ex, string ErrorMsg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ex.GetType());
            sb.Append(ErrorMsg);
            sb.Append(" ");
            sb.Append(ex.Message);
            if (ex.InnerException != null)
            {
                sb.Append(" ");
                sb.Append(ex.InnerException);
            }
            MessageBox.Show(sb.ToString());
        }

        /// <summary>
        /// Unpacks an IP stored in the low 32 bits of a long, most significant byte first. GetBytes
        /// on a long always gives eight bytes, so the first branch runs. On a little-endian
        /// machine, bytes 0 to 3 hold the low 32 bits with the low byte first, and the loop
        /// reverses them.
        /// </summary>
        private System.Net.IPAddress GetIpAddress(long longIpAddress)
        {
            var bytes = System.BitConverter.GetBytes(longIpAddress);
            if (bytes.Length > 4)
            {
                byte[] bytesIpAddress = new Byte[4];
                for (int i = 0; i < 4; ++i)
                {
                    // Example: 0xC0A8010A gives bytes 0A 01 A8 C0, and reading bytes[3] down to
                    // bytes[0] yields 192.168.1.10.
                    bytesIpAddress[i] = bytes[4 - (i + 1)];
                }
                return new System.Net.IPAddress(bytesIpAddress);
            }
            else
                return null;
        }

        //get mac address using arp command, parse and create mac address of the remote IP
        public string GetMacByIp(string ip)
        {
            // Uses the arp route of GetMacIpPairs and returns the MAC text of the first pair whose
            // IP string matches exactly, in the form arp printed it; no match throws.
            var macIpPairs = GetMacIpPairs(ip, false);
            foreach (MacIpPair pair in macIpPairs)
            {
                if (pair.IpAddress == ip)
                {
                    return pair.MacAddress;
                }
            }
            throw new Exception("Can't retrieve mac address from ip: " + ip);
        }

        //get mac address using arp command, parse and create mac address of the remote IP
        public IEnumerable<MacIpPair> GetMacIpPairs(string ip_addr, bool UseInterOpSvrs = true)
        {
            // An iterator, so nothing runs until the result is enumerated: no ARP request, no arp
            // process and no message box. The SendARP route yields exactly one pair with a
            // colon-separated MAC; the arp route yields one pair per matching line of output.
            if (UseInterOpSvrs)
            {
                var macAddr = new byte[6];
                try
                {
                    System.Net.IPAddress hostIPAddress = System.Net.IPAddress.Parse(ip_addr);
                    // GetAddressBytes is in network order, so reading those bytes as an Int32 on a
                    // little-endian machine gives the in-memory address layout SendARP takes.
                    var ipAddress = System.BitConverter.ToInt32(hostIPAddress.GetAddressBytes(), 0);
                    int len = macAddr.Length;
                    int r = SendARP(ipAddress, 0, macAddr, ref len);
                }
                catch (Exception ex)
                {
                    HandleException(ex, " Trouble getting Mac Address for IP.");
                }

                // All six buffer bytes are formatted, for example 00:1A:2B:3C:4D:5E, whatever
                // value the request returned.
                var physicalAddr = new System.Net.NetworkInformation.PhysicalAddress(macAddr);
                yield return new MacIpPair { MacAddress = physicalAddr.Format(":"), IpAddress = ip_addr };

            }
            else
            {
                string cmdOutput = string.Empty;
                string pattern = @"(?<ip>([0-9]{1,3}\.?){4})\s*(?<mac>([a-f0-9]{2}-?){6})";
                System.Net.IPAddress arpAddress;
                // Text that isn't an IP address skips the process, leaving the output empty, so no
                // pairs are yielded.
                if (System.Net.IPAddress.TryParse(ip_addr, out arpAddress))
                {
                    try
                    {
                        System.Diagnostics.Process pProcess = new System.Diagnostics.Process();
                        pProcess.StartInfo.FileName = "arp";
                        pProcess.StartInfo.Arguments = string.Format("-a {0}", arpAddress);
                        pProcess.StartInfo.UseShellExecute = false;
                        pProcess.StartInfo.RedirectStandardOutput = true;
                        pProcess.StartInfo.CreateNoWindow = true;
                        pProcess.Start();
                        cmdOutput = pProcess.StandardOutput.ReadToEnd();
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex, " Trouble getting Mac Address for IP.");
                    }
                }

                // Case-insensitive matching accepts upper or lower case hex.
                foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(cmdOutput, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    yield return new MacIpPair { MacAddress = m.Groups["mac"].Value, IpAddress = m.Groups["ip"].Value };
                }

            }
        }

        /// <summary>
        /// Both fields are plain strings: the MAC is colon-separated from SendARP, or as printed by
        /// arp otherwise.
        /// </summary>
        public struct MacIpPair
        {
            public string MacAddress;
            public string IpAddress;
        }
        #endregion

        /// <summary>
        /// Writes the remote address and port only if RefreshSurfaceList has opened surfaceKey. It
        /// stores RemoteSurfPort even when listening is off, so whichever of this method and
        /// SaveSurfacesToRegistry runs last decides the stored port.
        /// </summary>
        public void SaveRemoteData()
        {
            if (surfaceKey != null)
            {
                if (RemoteSurfAddr.HasValue)
                    surfaceKey.SetValue("cs_switcher_ip", RemoteSurfAddr, Microsoft.Win32.RegistryValueKind.DWord);
                surfaceKey.SetValue("cs_switcher_port", RemoteSurfPort, Microsoft.Win32.RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Opened writable, or created, by RefreshSurfaceList; SaveSurfacesToRegistry and
        /// SaveRemoteData write through it.
        /// </summary>
        private Microsoft.Win32.RegistryKey surfaceKey;
        /// <summary>
        /// Native client handle from InitiateRemoteSurfaceConnection; IntPtr.Zero means there is no
        /// client, which ClosingDown checks.
        /// </summary>
        private IntPtr surfaceProbe;
        private SurfaceInterop.SurfaceConnStatusCallback fPtr = null;
        private ObservableCollection<SurfaceModel> surfaceList;
        private System.Nullable<int> _RemoteSurfAddr; // universal format
        private string _RemoteSurfIPAddr;

        /// <summary>
        /// Windows IP Helper call that resolves an IPv4 address to a hardware address; PhyAddrLen
        /// carries the buffer size in and the length written out.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        public static extern int SendARP(int DestIP, int SrcIP, [Out] byte[] pMacAddr, ref int PhyAddrLen);

        public const bool UseMemoryModule = false;
        public const bool TestOnlyModuleSurfaceRemote = true;
        public const string Surface3 = "Surface3.x64";
        public const string Surface3Remote = "Surface3.Remote.x64";

        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);
        /// <summary>
        /// Releases module handles that LoadLibrary returned; the exit handler calls it for entries
        /// in _cachedAssemblies.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Static and shared by all instances. Each entry records a resource name, the file path
        /// written for it and a module handle, which the exit handler uses to free and delete
        /// files.
        /// </summary>
        static List<(string _RESOURCE_NAME, string _EXECUTING_DIRECTORY, byte[] _BYTEARRAY, Assembly _ASSEMBLY, IntPtr _LIB_HANDLE)> _cachedAssemblies = new List<(string _RESOURCE_NAME, string _EXECUTING_DIRECTORY, byte[] _BYTEARRAY, Assembly _ASSEMBLY, IntPtr _LIB_HANDLE)>();

        /// <summary>
        /// Keeps the status callback delegate from InitiateRemoteSurfaceConnection alive while
        /// native code may call it.
        /// </summary>
        private GCHandle FunctionPinHandle;
        /// <summary>
        /// GCHandle.Alloc with the default type makes a normal handle: the delegate can't be
        /// collected, though it isn't pinned in memory. A null delegate allocates nothing.
        /// </summary>
        void StartPinning(SurfaceInterop.SurfaceConnStatusCallback fPtr)
        {
            if (fPtr != null)
                FunctionPinHandle = GCHandle.Alloc(fPtr);
        }

        /// <summary>
        /// IsAllocated guards Free, and Free clears the handle stored in the field, so a second
        /// call does nothing.
        /// </summary>
        void EndPinning()
        {
            if (FunctionPinHandle != null)
            {
                if (FunctionPinHandle.IsAllocated)
                {
                    FunctionPinHandle.Free();
                }
            }
        }
    }
}
