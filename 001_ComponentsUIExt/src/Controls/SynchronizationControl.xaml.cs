/*
 * Lets the user pick the switcher's sync clock and, for NDI genlock, the NDI source to lock to.
 * The constructor opens an NDI finder and checks the registry for third-party capture hardware. It
 * then fills the clock list by hardware and product, restores the saved clock and restores the
 * saved NDI source. Setting ClockTypeStr writes the matching clock into input settings that every
 * instance shares through static fields, updates the visibility flags and saves the choice in the
 * session. The NDI source list is rebuilt from the finder whenever the combo opens or is clicked,
 * and the finder is destroyed when the session saves for exit.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.VideoControls;
using FrameWork.Data.Switcher.input_settings.Types;
using FrameWork.Versions.CLR;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.External;
using Microsoft.Win32;
using Newtek = NewTek.NDIlib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using static Framework.UI.Video.RootViewModel;

namespace Components.UI.Ext.Controls
{
	public partial class SynchronizationControl : UserControl, INotifyPropertyChanged
    {
        #region Variable Declaration

        /// <summary>
        /// Shared by every instance and created once in the static constructor; clock and NDI
        /// source writes go here inside ChangeBlock retry loops.
        /// </summary>
        static CombInputSettings _SwitcherInputSettings;
        /// <summary>
        /// Its GenlockType.GenlockEnabled flag is set by UpdateSyncSettings for each clock choice.
        /// </summary>
        static OutputSettings _ExtOutputSettings;
        /// <summary>
        /// Display name of the chosen NDI source; the localized "None" entry stands for no source
        /// and is written to the settings as an empty string.
        /// </summary>
        private string _NDIGenlockSource = string.Empty;
        private string _ClockTypeStr;
        private bool _ShowCenterClockFrequency;
        private bool _ShowExternalGenlockSettings;
        private bool _HideGenlockGrid;
        private bool _UsingThirdPartyHardware;
        /// <summary>
        /// Native NDI finder handle from InitFind; IntPtr.Zero means no finder, and DestroyNDIFind
        /// resets it to that.
        /// </summary>
        private IntPtr _NDIFind = IntPtr.Zero;
        /// <summary>
        /// After each UpdateFindList this holds the localized "None" entry first, followed by each
        /// distinct discovered name.
        /// </summary>
        private ObservableCollection<string> _SourceNames = new ObservableCollection<string>();
        /// <summary>
        /// Discovered sources keyed by name; if a name is seen twice, the first entry is kept.
        /// </summary>
        private Dictionary<string, Newtek.source_t> _Sources = new Dictionary<string, Newtek.source_t>();
        /// <summary>
        /// Filled by PopulateSyncClockOptions; LoadSyncSettings only accepts a saved clock name
        /// that appears here.
        /// </summary>
        private List<string> _ClockTypes = new List<string>();

        private const string VERSION_REGISTRY_PATH = @"Software\NewTek\Version\";

		#endregion

		#region Internal Enumerations

		/// <summary>
		/// Order must match CLOCK_NAMES, because these values index that array; count is the loop
		/// bound in PopulateSyncClockOptions, not a clock.
		/// </summary>
		public enum ClockOption
		{
			clock_type_internal_video_clock = 0,
			clock_type_internal_system_clock,
			clock_type_internal_GPU_clock,
			clock_type_external_video_clock,
			clock_type_external_NDI_genlock,
			count,
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Display names in ClockOption order. UpdateSyncSettings maps the selection back to its
		/// clock through these names.
		/// </summary>
		public readonly string[] CLOCK_NAMES = new string[]{
					LocalizedString.GetStringResource("InternalVideoClock"),
					LocalizedString.GetStringResource("InternalSystemClock"),
					LocalizedString.GetStringResource("InternalGPUClock"),
					LocalizedString.GetStringResource("GenlockToExternalVideoClockSDI"),
                    LocalizedString.GetStringResource("GenlockToExternalNDISource"),
			};

		#endregion

		#region Constructors

		static SynchronizationControl()
		{
			if (_SwitcherInputSettings == null)
			{
				_SwitcherInputSettings = new CombInputSettings("Switcher.input_settings", "Switcher.input_settings.UI");
			}
			if (_ExtOutputSettings == null)
			{
				_ExtOutputSettings = new OutputSettings("ext.output");
			}

		}
		/// <summary>
		/// Order matters: the finder is created first so the first UpdateFindList has a handle.
		/// UsingThirdPartyHardware must be set before Init filters the clock list, and
		/// InitializeComponent must run before Init because LoadNDIGenlockSettings reads
		/// NDIGenlockCombo.
		/// </summary>
		public SynchronizationControl()
		{
            InitFind();
            UsingThirdPartyHardware = HasThirdPartyHardware();
            InitializeComponent();
            Init();
			// The finder handle is released only through this handler.
			SessionHandler.GetSessionHandler().SaveForExit += new EventHandler(OnSaveForExit);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Raised with the original sender and args whenever the inner genlock control reports a
        /// change.
        /// </summary>
        public event EventHandler ExtGenlockEnabledChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Assigning a new name immediately applies and saves it through UpdateSyncSettings;
        /// assigning the same name does nothing.
        /// </summary>
        public string ClockTypeStr {
			get
			{
				return _ClockTypeStr;
			}
			set
			{
				if (_ClockTypeStr != value)
				{
					_ClockTypeStr = value;
					NotifyPropertyChanged("ClockTypeStr");
					UpdateSyncSettings();
				}
			}
		}

		/// <summary>
		/// Only stores the name and notifies; the name reaches the settings through
		/// UpdateNDIGenlockSetting.
		/// </summary>
		public string NDIGenlockSource {
			get
			{
				return _NDIGenlockSource;
			}
			set
			{
				if (_NDIGenlockSource != value)
				{
					_NDIGenlockSource = value;
					NotifyPropertyChanged("NDIGenlockSource");
				}

			}
		}

		/// <summary>
		/// Set by UpdateSyncSettings for each clock choice; like the other flags below, it notifies
		/// only on an actual change.
		/// </summary>
		public bool ShowCenterClockFrequency {
			get
			{
				return _ShowCenterClockFrequency;
			}
			set
			{
				if (_ShowCenterClockFrequency != value)
				{
					_ShowCenterClockFrequency = value;
					NotifyPropertyChanged("ShowCenterClockFrequency");
				}
			}
		}

		public bool ShowExternalGenlockSettings {
			get
			{
				return _ShowExternalGenlockSettings;
			}
			set
			{
				if (_ShowExternalGenlockSettings != value)
				{
					_ShowExternalGenlockSettings = value;
					NotifyPropertyChanged("ShowExternalGenlockSettings");
				}
			}
		}


		public bool HideGenlockGrid {
			get
			{
				return _HideGenlockGrid;
			}
			set
			{
				if (_HideGenlockGrid != value)
				{
					_HideGenlockGrid = value;
					NotifyPropertyChanged("HideGenlockGrid");
				}
			}
		}


		/// <summary>
		/// Set once in the constructor from HasThirdPartyHardware, before the clock list is built.
		/// </summary>
		public bool UsingThirdPartyHardware {
			get
			{
				return _UsingThirdPartyHardware;
			}
			set
			{
				if (_UsingThirdPartyHardware != value)
				{
					_UsingThirdPartyHardware = value;
					NotifyPropertyChanged("UsingThirdPartyHardware");
				}
			}
		}

		public List<string> ClockTypes
		{
			get
			{
				return _ClockTypes;
			}
		}

        public ObservableCollection<string> SourceNames
        {
            get
            {
                return _SourceNames;
            }
        }
        public OutputSettings ExtOutputSettings
        {
            get
            {
                return _ExtOutputSettings;
            }
        }

        /// <summary>
        /// True only when the setting is exactly "true"; this string.Compare is case-sensitive, so
        /// "True" leaves genlock visible. When true, the NDI genlock clock is left out of the list.
        /// </summary>
        public bool IsGenlockHidden
        {
            get
            {
                return (string.Compare(Access.Setting("/features/genlock_hidden"), "true") == 0);
            }
        }
        #endregion

        #region Helper Methods

        private void Init()
		{
			// In the designer none of the loading below runs.
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}
			// The clock list is built first because LoadSyncSettings checks the saved name against
			// it.
			PopulateSyncClockOptions();
			LoadSyncSettings();
            LoadNDIGenlockSettings(); 
        }

		private void LoadSyncSettings()
		{
			string setting = SessionHandler.GetSessionHandler().GetAttribute("SyncClockType", "SyncSettings");

			// The saved value is the localized display name, so a name saved under another
			// language is not in ClockTypes and the defaults below apply.
			if (!string.IsNullOrEmpty(setting) && ClockTypes.Contains(setting))
			{
				ClockTypeStr = setting;
			}
			else
			{
				// Default by hardware: the internal video clock with ZennoNia hardware, the GPU
				// clock with third-party hardware, and otherwise the system clock.
				if (Utilities.HasZennoNiaHardware())
				{
					ClockTypeStr = LocalizedString.GetStringResource("InternalVideoClock");
                }
				else if (_UsingThirdPartyHardware)
				{
					ClockTypeStr = LocalizedString.GetStringResource("InternalGPUClock");
				}
				else
				{
					ClockTypeStr = LocalizedString.GetStringResource("InternalSystemClock");
				}
				// Two product names override the default with the GPU clock. Each ClockTypeStr
				// assignment runs UpdateSyncSettings, so in that case the settings are applied and
				// saved twice.
				if (Access.Setting("/product/name").ToLower().Equals("tcmini4k") || Access.Setting("/product/name").ToLower().Equals("tc2mini"))
				{
					ClockTypeStr = LocalizedString.GetStringResource("InternalGPUClock");
				}
			}
		}

        private void LoadNDIGenlockSettings()
        {
            // The list is refreshed first so the saved source can be checked against the sources
            // visible right now.
            UpdateFindList();
            string setting = SessionHandler.GetSessionHandler().GetAttribute("NDIGenlockSource", "NDIGenlockSettings");

            // A saved source that is not discovered at this moment falls back to None, which also
            // clears the saved value.
            if (!string.IsNullOrEmpty(setting) && SourceNames.Contains(setting))
            {
                SetComboSelectedItem(setting);
            }
            else
            {
                SetComboSelectedItemToNone( );
            }
			// If the combo has no selection after loading, the current source name is selected.
			if (NDIGenlockCombo.SelectedItem == null )
			{
				NDIGenlockCombo.SelectedItem = NDIGenlockSource;
			}
        }
        /// <summary>
        /// Null or empty names are ignored. For "None" (in any case) only the property changes; any
        /// other name is written to the settings and saved to the session.
        /// </summary>
        private void SetComboSelectedItem(string selectedName)
        {
            if (string.IsNullOrEmpty(selectedName))
            {
                return;
            }

            NDIGenlockSource = selectedName;
            if (selectedName.Equals(LocalizedString.GetStringResource("None"), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            UpdateNDIGenlockSetting();
            SerializeSelectedNdiSource(selectedName);
        }

        /// <summary>
        /// Writes an empty source name to the settings and stores null in the session.
        /// </summary>
        public void SetComboSelectedItemToNone( )
        {
            NDIGenlockSource = LocalizedString.GetStringResource("None");
            UpdateNDIGenlockSetting();
            SerializeSelectedNdiSource(null);
        }

        private void SerializeSelectedNdiSource(string selectedName )
        {
            SessionHandler.GetSessionHandler().SetAttribute("NDIGenlockSource", selectedName, "NDIGenlockSettings", true);

        }
        /// <summary>
        /// Walks every ClockOption and skips entries by hardware and product. For example, with
        /// neither ZennoNia nor third-party hardware the list is system, GPU and NDI genlock.
        /// Third-party hardware adds external video. ZennoNia hardware gives internal video, GPU,
        /// external video and NDI genlock.
        /// </summary>
        private void PopulateSyncClockOptions()
		{
			if(_ClockTypes == null)
			{
				_ClockTypes = new List<string>();
			}

			for (int i = 0; i < (int)ClockOption.count; i++)
			{
				if (!Utilities.HasZennoNiaHardware())
				{
					if (_UsingThirdPartyHardware)
					{
						if (i == (int)ClockOption.clock_type_internal_video_clock)
						{
							continue;
						}
					}
					else
					{
						if (i == (int)ClockOption.clock_type_internal_video_clock ||
							i == (int)ClockOption.clock_type_external_video_clock)
						{
							continue;
						}
					}
				}
				else
				{
					if(i == (int) ClockOption.clock_type_internal_system_clock)
					{
						continue;
					}
				}

				// One product name, compared lower-cased, drops the system, GPU and NDI genlock
				// entries. Without ZennoNia or third-party hardware that leaves an empty list,
				// which the fallback below handles.
				if (Access.Setting("/product/name").ToLower().Equals("tc1"))
				{
					if (i == (int)ClockOption.clock_type_internal_system_clock ||
						i == (int) ClockOption.clock_type_internal_GPU_clock ||
						i == (int) ClockOption.clock_type_external_NDI_genlock)
					{
						continue;
					}
				}
				if (IsGenlockHidden && i == (int) ClockOption.clock_type_external_NDI_genlock)
                    continue;
                _ClockTypes.Add(CLOCK_NAMES[i]);
			}

			// The fallback list does not check IsGenlockHidden.
			if (_ClockTypes.Count == 0)
			{
				//Lets at least add something just in case
				_ClockTypes.Add(LocalizedString.GetStringResource("InternalSystemClock"));
				_ClockTypes.Add(LocalizedString.GetStringResource("InternalGPUClock"));
				_ClockTypes.Add(LocalizedString.GetStringResource("GenlockToExternalNDISource"));
			}
		}

		/// <summary>
		/// Maps the display name back to a clock by comparing it with CLOCK_NAMES, then sets the
		/// clock and the visibility flags and saves the name. A name that matches no entry writes
		/// nothing to the settings but is still saved.
		/// </summary>
		private void UpdateSyncSettings()
		{
			using (ChangeBlock block = new ChangeBlock(_SwitcherInputSettings))
			{
				// The writes are repeated until ChangedAndSync returns true for the block, so each
				// pass must set every value again.
				do
				{
					if (_SwitcherInputSettings != null && !string.IsNullOrEmpty(ClockTypeStr) && _ExtOutputSettings != null)
					{
						if (ClockTypeStr.Equals(CLOCK_NAMES[(int)ClockOption.clock_type_internal_video_clock]))
						{
							_SwitcherInputSettings.SyncSetting.Clock = sync_settings_type.Types.clock_type.internal_video_clock;
							ShowCenterClockFrequency = true;
							ShowExternalGenlockSettings = true;
							HideGenlockGrid = true;
							_ExtOutputSettings.GenlockType.GenlockEnabled = false;
						}
						else if (ClockTypeStr.Equals(CLOCK_NAMES[(int)ClockOption.clock_type_internal_system_clock]))
						{
							_SwitcherInputSettings.SyncSetting.Clock = sync_settings_type.Types.clock_type.internal_system_clock;
							ShowCenterClockFrequency = true;
							ShowExternalGenlockSettings = true;
							HideGenlockGrid = true;
							_ExtOutputSettings.GenlockType.GenlockEnabled = false;
						}
						else if (ClockTypeStr.Equals(CLOCK_NAMES[(int)ClockOption.clock_type_internal_GPU_clock]))
						{
							_SwitcherInputSettings.SyncSetting.Clock = sync_settings_type.Types.clock_type.internal_gpu_clock;
							ShowCenterClockFrequency = true;
							ShowExternalGenlockSettings = true;
							HideGenlockGrid = true;
							_ExtOutputSettings.GenlockType.GenlockEnabled = false;
						}
						else if (ClockTypeStr.Equals(CLOCK_NAMES[(int)ClockOption.clock_type_external_video_clock]))
						{
							_SwitcherInputSettings.SyncSetting.Clock = sync_settings_type.Types.clock_type.external_video_clock;
							// The center frequency shows only with ZennoNia hardware, and output
							// genlock is enabled only with third-party hardware.
							ShowCenterClockFrequency = Utilities.HasZennoNiaHardware() ? true : false;
							ShowExternalGenlockSettings = true;
							HideGenlockGrid = false;
							_ExtOutputSettings.GenlockType.GenlockEnabled = _UsingThirdPartyHardware ? true : false;
						}
						else if (ClockTypeStr.Equals(CLOCK_NAMES[(int)ClockOption.clock_type_external_NDI_genlock]))
						{
							_SwitcherInputSettings.SyncSetting.Clock = sync_settings_type.Types.clock_type.external_ndi_genlock;
							// Pushes the currently chosen NDI source along with the clock; this
							// opens its own ChangeBlock inside this one.
							UpdateNDIGenlockSetting();
							ShowCenterClockFrequency = Utilities.HasZennoNiaHardware() ? true : false;
							ShowExternalGenlockSettings = false;
							HideGenlockGrid = false;
							_ExtOutputSettings.GenlockType.GenlockEnabled = false;
						}
					}
				} while (!_SwitcherInputSettings.Owner.ChangedAndSync(block));

			}
			// Saved after the block even when no branch matched.
			SessionHandler.GetSessionHandler().SetAttribute("SyncClockType", _ClockTypeStr, "SyncSettings", true);
		}

        private void UpdateNDIGenlockSetting()
        {
            // Empty means nothing has been chosen yet, so the settings are left unchanged.
            if(string.IsNullOrEmpty(_NDIGenlockSource))
            {
                return;
            }
            string finalGenlockSource = _NDIGenlockSource;
            // The localized "None" becomes an empty source name in the settings; this comparison
            // is case-sensitive, unlike the one in SetComboSelectedItem.
            if(string.Equals(finalGenlockSource, LocalizedString.GetStringResource("None")))
            {
                finalGenlockSource = string.Empty;
            }
            using (ChangeBlock block = new ChangeBlock(_SwitcherInputSettings))
            {
                do
                {
                    if (_SwitcherInputSettings != null)
                    {
                        _SwitcherInputSettings.SyncSetting.NdiGenlockSourceName = finalGenlockSource;
                    }
                } while (!_SwitcherInputSettings.Owner.ChangedAndSync(block));

            }
        }

        private void InitFind( )
        {
            // Local sources are left out of discovery.
            Newtek.find_create_t create = new Newtek.find_create_t
            {
                p_groups = IntPtr.Zero,
                show_local_sources = false
            };
            _NDIFind = Newtek.find_create_v2(ref create);
            UpdateFindList();
        }

        private void UpdateFindList()
        {
            try 
            {
                uint num = 0u;
                // num receives the number of source_t entries in the returned array.
                IntPtr pId = Newtek.find_get_current_sources(_NDIFind, ref num);
                // The lists are cleared only after the native call, so an exception from that call
                // leaves the previous lists intact.
                _SourceNames.Clear();
                _Sources.Clear();
                _SourceNames.Add(LocalizedString.GetStringResource("None"));
                // Entries are read by stride: with num = 3 and a struct size of S bytes, structs
                // are read at offsets 0, S and 2S from pId.
                int num2 = Marshal.SizeOf(typeof(Newtek.source_t));
                for (int i = 0; (long)i < (long)((ulong)num); i++)
                {
                    Newtek.source_t source_t = (Newtek.source_t)Marshal.PtrToStructure(IntPtr.Add(pId, i * num2), typeof(Newtek.source_t));
                    // Names are stored as UTF-8 in native memory.
                    string item = Utf8.Utf8ToString(source_t.p_ndi_name);
                    if (!_Sources.ContainsKey(item))
                    {
                        _Sources.Add(item, source_t);
                        _SourceNames.Add(item);
                    }
                }
            }
            catch(Exception e )
            {
                // Errors are reported and logged, not rethrown, and the lists may be left partly
                // rebuilt.
                NotificationSystem.Instance.AddMessage("Exception Logged while updating the NDI genlock sources.", PriorityLevel.DevelopmentError);
                Utilities.FrameworkDebugOutput(e.ToString(), "WPF");
            }
       }

        private void DestroyNDIFind()
        {
            if (_NDIFind != IntPtr.Zero)
            {
                Newtek.find_destroy(_NDIFind);
                _NDIFind = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads hardware_type under HKLM at VERSION_REGISTRY_PATH and returns true only if its
        /// lower-cased value contains either of two vendor strings. A missing key or value, or any
        /// exception, gives false.
        /// </summary>
        private static bool HasThirdPartyHardware()
		{
			bool result = false;
			try
			{
				using (RegistryKey versionKey =
					Registry.LocalMachine.OpenSubKey(VERSION_REGISTRY_PATH))
				{
					if (versionKey != null)
					{
						string hardwareType = versionKey.GetValue("hardware_type") as string;
						if (!string.IsNullOrEmpty(hardwareType))
						{
							result = hardwareType.ToLower().Contains("deltacast") ||
									 hardwareType.ToLower().Contains("matrox");
						}
					}
				}
			}
			catch
			{
				result = false;
			}
			return result;
		}

		#endregion

		#region Event Handlers

		private void OnSaveForExit(object sender, EventArgs e)
		{
            if (_NDIFind != IntPtr.Zero)
            {
                DestroyNDIFind();
            }
		}

		private void OnNDIGenlockComboDownClosed(object sender, EventArgs e)
		{
			// Closing the drop-down puts the combo back on the stored source.
			NDIGenlockCombo.SelectedItem = NDIGenlockSource;
		}

		private void OnNDIGenlockComboMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Rebuilding the list clears SourceNames, so the stored source is selected again
			// afterwards; the same holds for the drop-down opening below.
			UpdateFindList();
			NDIGenlockCombo.SelectedItem = NDIGenlockSource;
		}

		private void OnNDIGenlockComboDownOpened(object sender, EventArgs e)
		{
			UpdateFindList();
			NDIGenlockCombo.SelectedItem = NDIGenlockSource;
		}

		private void OnNDIGenlockComboSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectedValue can be null while the list is cleared and rebuilt.
			string selectedName = (string)((ComboBox)sender).SelectedValue;
			// This check also keeps the handlers that set SelectedItem back to NDIGenlockSource
			// from writing the same source again.
			if (string.Equals(selectedName, NDIGenlockSource))
			{
				return;
			}

			if (string.Equals(selectedName, LocalizedString.GetStringResource("None")))
			{
                SetComboSelectedItemToNone();
				return;
			}

            if (string.IsNullOrEmpty(selectedName))
            {
                return;
            }
            SetComboSelectedItem(selectedName);
        }

		private void OnExtGenlockCtrlGenlockEnabledChanged(object sender, EventArgs e)
		{
			if (ExtGenlockEnabledChanged != null)
			{
				ExtGenlockEnabledChanged(sender, e);
			}
		}
		#endregion


		#region INotifyPropertyChanged

		protected void NotifyPropertyChanged(String info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion
	}
}
