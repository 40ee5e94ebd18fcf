// Stand-in for the remote-capture library's base window (outside code): the state a remote-capture window
// shares with its program (inputs, workspaces, settings) and the helpers it calls; engine-side work
// (preview windows, VU, tally) is not done here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.Shortcuts;
using Framework.UI.Video;

namespace Components.UI.RemoteCapture
{
    public class RemoteCaptureWindow : Window
    {
        /// <summary>How many workspace layouts a display offers.</summary>
        public const int WorkspaceLayouts = 7;

        private bool m_IsWindowInitialized;
        private DispatcherTimer m_RefreshTimer;

        protected RemoteCaptureApp m_App;
        protected SwitcherDisplaySettings m_SwitcherDisplaySettings;
        protected SerializedSettings m_SerializedSettings;
        protected MachineInfo m_MachineInfo;
        protected List<ExtInputConfigViewModel> m_ExternalInputViewModels = new List<ExtInputConfigViewModel>();
        protected ShortcutManager m_shortcutManager;
        protected DispatcherTimer m_MouseTimer;
        protected VGAScreen m_VgaScreen;
        protected Popup m_SetupConfigPopup;
        protected ContentControl m_PrimaryInputContainer;
        protected List<RadioButton> m_PrimaryMonitorButtons = new List<RadioButton>();
        protected List<RadioButton> m_SecondaryMonitorButtons = new List<RadioButton>();
        protected List<WorkspaceBase> m_InputWorkspaces = new List<WorkspaceBase>();
        protected List<WorkspaceBase> m_VgaWorkspaces = new List<WorkspaceBase>();
        protected List<WorkspaceBase> m_FullFrameWorkspaces = new List<WorkspaceBase>();
        protected IntPtr m_WpfWindowHwnd;
        protected HwndSourceHook m_hwndSourceHook;
        protected MediaBrowser m_MediaBrowser;
        protected bool m_CursorHidden;
        protected DateTime m_LastWin32MouseDown;

        /// <summary>Raised once the derived window has set IsWindowInitialized.</summary>
        public event EventHandler OnWindowInitializedEvent;

        public SerializedSettings SerializedSettings => m_SerializedSettings;
        public MachineInfo MachineInfo => m_MachineInfo;
        public List<ExtInputConfigViewModel> ExternalInputViewModels => m_ExternalInputViewModels;

        public bool ShowFullFramePreview { get; set; }

        public bool IsWindowInitialized
        {
            get { return m_IsWindowInitialized; }
            set
            {
                m_IsWindowInitialized = value;
                if (value)
                    OnWindowInitializedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>One configuration view model per input, with its controllers and the grab folder and latencies kept in the session.</summary>
        protected void SetupExtConfigViewModels()
        {
            m_ExternalInputViewModels.Clear();
            if (m_App == null)
                return;
            SessionHandler session = SessionHandler.GetSessionHandler();
            for (int i = 0; i < m_App.NumInputs; i++)
            {
                var video = i < m_App.ExtInputVideoSourceControllerList.Count ? m_App.ExtInputVideoSourceControllerList[i] : null;
                var audio = i < m_App.ExtInputAudioSourceControllerList.Count ? m_App.ExtInputAudioSourceControllerList[i] : null;
                int delay;
                if (video != null && int.TryParse(session.GetAttribute("Delay", "VideoLatencySetting_" + i), out delay))
                    video.VideoDelay = delay;
                if (audio != null && int.TryParse(session.GetAttribute("Delay", "AudioLatencySetting_" + i), out delay))
                    audio.AudioDelay = delay;
                m_ExternalInputViewModels.Add(new ExtInputConfigViewModel(i)
                {
                    ExtInputVideoSourceController = video,
                    GrabFolder = session.GetAttribute("Path", "GrabInput_" + i)
                });
            }
        }

        protected void HandleExtInputVideoSourceChanges()
        {
            foreach (var controller in m_App.ExtInputVideoSourceControllerList)
                controller.SelectedSourceChanged += (s, e) => ProcessVideoSourceChanged((ExternalInputSourceController)s);
        }

        protected void HandleExtInputAudioSourceChanges()
        {
        }

        protected void HandleExtOutputVideoSourceChanges()
        {
        }

        protected virtual void ProcessVideoSourceChanged(ExternalInputSourceController controller)
        {
        }

        public virtual void OnNetProgramInputLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>Fills the list with the display's workspace layouts, tagged by index.</summary>
        protected void PopulateWorkSpaces(List<WorkspaceBase> workspaces, bool isPrimary)
        {
            workspaces.Clear();
            for (int i = 0; i < WorkspaceLayouts; i++)
                workspaces.Add(new WorkspaceBase { Tag = i.ToString(), IsPrimaryWorkspace = isPrimary });
        }

        /// <summary>One full-frame workspace per input, tagged by input.</summary>
        protected void InitFullFrameWorkspaces()
        {
            m_FullFrameWorkspaces.Clear();
            for (int i = 0; i < m_App.NumInputs; i++)
                m_FullFrameWorkspaces.Add(new FullFrameWorkspace { Tag = i.ToString(), IsPrimaryWorkspace = true });
        }

        /// <summary>Leaves full-frame preview on the display.</summary>
        protected void SetDisplayWorkspace(bool isPrimary)
        {
            foreach (var workspace in m_FullFrameWorkspaces.Where(w => w.IsPrimaryWorkspace == isPrimary))
                workspace.IsSelected = false;
        }

        /// <summary>Refreshes the layout once, after the delay.</summary>
        protected void DeferRefresh(int milliseconds)
        {
            m_RefreshTimer?.Stop();
            m_RefreshTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            m_RefreshTimer.Tick += (s, e) =>
            {
                ((DispatcherTimer)s).Stop();
                InvalidateMeasure();
                UpdateLayout();
            };
            m_RefreshTimer.Start();
        }

        /// <summary>Closes every popup of the window but the one given.</summary>
        protected void CloseAllOpenedPopups(Popup except)
        {
            ClosePopups(this, except);
        }

        private static void ClosePopups(DependencyObject parent, Popup except)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                var popup = child as Popup;
                if (popup != null && popup != except)
                    popup.IsOpen = false;
                if (child is DependencyObject)
                    ClosePopups((DependencyObject)child, except);
            }
        }

        protected void SetupConfigPopupDataContext(Popup popup, int switcherInNum)
        {
            if (switcherInNum >= 0 && switcherInNum < m_ExternalInputViewModels.Count)
                popup.DataContext = m_ExternalInputViewModels[switcherInNum];
        }

        /// <summary>True when no other input's display name is the text.</summary>
        protected bool ValidateInputPreviewNames(TextBox textbox)
        {
            return !m_ExternalInputViewModels.Any(vm => vm != textbox.DataContext && vm.DisplayName == textbox.Text);
        }

        /// <summary>Keeps only the newest media file of the list.</summary>
        protected void RemoveMediaFileIfNecessary(IList<ExternalSourceModel> sources)
        {
            var mediaFiles = sources.OfType<MediaFileModel>().ToList();
            for (int i = 0; i < mediaFiles.Count - 1; i++)
                sources.Remove(mediaFiles[i]);
        }

        protected bool IsProcessOpen(string name)
        {
            return Process.GetProcessesByName(name).Length > 0;
        }

        protected void SetFocusOnConnectWindow(bool keepOwner)
        {
            Activate();
            Focus();
        }

        protected bool? ShowRebootWarningDialog()
        {
            return MessageBox.Show(this, "The new computer name takes effect after a restart. Rename the computer?", Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }

        /// <summary>Asks whether to set the recording path of the recorder (of every recorder for -1).</summary>
        protected bool? ShowRecordPathNotSetWarningDialog(int recorder)
        {
            string which = recorder < 0 ? "Some recorders have" : "Recorder " + (recorder + 1) + " has";
            return MessageBox.Show(this, which + " no recording path. Set it in the configuration panel?", Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }

        protected void ShowAeroWarningDialog()
        {
            MessageBox.Show(this, "Desktop composition is off: the video previews may not show.", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        // Engine-side work (preview windows, tally, VU meters, media controllers, preview storyboards, quality): not done here.
        protected void ClearWindows() { }
        protected void InitTallyStates() { }
        protected void HandlePopupActions() { }
        protected void SetMediaControllerMediaAddedEvents() { }
        protected void SetupSwitcherVuXML() { }
        protected void SerializePreviewWindowSettings() { }
        protected void TogglePreviewWindowStoryboards(PreviewWindow previewWindow) { }
        protected void AdjustQualityForHardwareInputs(int switcherIn, bool isHardwareInput) { }
    }
}
