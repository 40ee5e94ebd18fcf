using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Components.UI.Services;
using Components.UI.Services.Interfaces.Entities;
using Framework.UI.Localization;
using Framework.UI.Video;

namespace Components.UI.Ext
{
    public class ExternalInputSourceController : INotifyPropertyChanged
    {
        /// <summary>Names the property in SelectedSourceChanged.</summary>
        public static readonly DependencyProperty CurrentExternalSourceProperty = DependencyProperty.Register("CurrentExternalSource", typeof(object), typeof(ExternalInputSourceController));

        private object m_CurrentExternalSource;

        private readonly IPSourceService m_Service;
        private readonly ExternalInputViewModel m_Sources;

        public ExternalInputSourceController(IPSourceService service, int switcherIn, ExternalInputViewModel sources = null)
        {
            m_Service = service;
            m_Sources = sources;
            SwitcherIn = switcherIn;
            ExternalSources.Add(new ExternalSourceModel("None", LocalizedString.GetStringResource("None")) { Type = ExternalSourceModel.TypeEnum.Disconnect });
            RefreshSourceList();
            foreach (var path in Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("MediaSources", "ExtInput_" + switcherIn).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                ExternalSources.Add(new MediaFileModel(path));
        }

        public int SwitcherIn { get; }
        public VCS.PhysicalInputKind ModelType { get; set; } = VCS.PhysicalInputKind.EXT;
        public ObservableCollection<ExternalSourceModel> ExternalSources { get; } = new ObservableCollection<ExternalSourceModel>();

        private ICollectionView m_ExternalSourcesView;

        /// <summary>The sources grouped by DisplayCategory, as the source menus list them.</summary>
        public ICollectionView ExternalSourcesView
        {
            get { return m_ExternalSourcesView ?? (m_ExternalSourcesView = CreateSourcesView()); }
        }

        private ICollectionView CreateSourcesView()
        {
            var view = new ListCollectionView(ExternalSources);
            view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ExternalSourceModel.DisplayCategory)));
            return view;
        }

        /// <summary>The chosen source: the IP source notifier hears of the change before SelectedSourceChanged is raised.</summary>
        public object CurrentExternalSource
        {
            get { return m_CurrentExternalSource; }
            set
            {
                var old = m_CurrentExternalSource;
                if (Equals(old, value))
                    return;
                var notifier = m_Service?.SourceNotifier;
                notifier?.SourceIsChanging(this);
                m_CurrentExternalSource = value;
                notifier?.SetSource(this, value as ISourceBase);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentExternalSource)));
                SelectedSourceChanged?.Invoke(this, new DependencyPropertyChangedEventArgs(CurrentExternalSourceProperty, old, value));
            }
        }

        public string SelectedSourceDisplayName
        {
            get { return (CurrentExternalSource as ExternalSourceModel)?.DisplayItemLabel ?? string.Empty; }
        }

        public event DependencyPropertyChangedEventHandler SelectedSourceChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Whether the input can act as another input's alpha, and its combined video settings.</summary>
        public bool HasActAsAlpha { get; set; }
        public Framework.UI.Video.CombineVideo.CombineVideoInput CombineVideoInput { get; set; }

        /// <summary>Latencies in milliseconds.</summary>
        public int VideoDelay { get; set; }
        public int AudioDelay { get; set; }

        /// <summary>Keeps the media files of the list in the session ("MediaSources" of "ExtInput_n", paths joined by '|').</summary>
        public void SerializeMediaSources()
        {
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("MediaSources", string.Join("|", ExternalSources.OfType<MediaFileModel>().Select(x => x.Path)), "ExtInput_" + SwitcherIn, true);
        }

        /// <summary>Selects the list's "None" entry (nothing when the list has none).</summary>
        public void ForceSetToBlack()
        {
            CurrentExternalSource = ExternalSources.FirstOrDefault(x => x.Type == ExternalSourceModel.TypeEnum.Disconnect);
        }

        /// <summary>Refreshes the view model's sources and takes over the new ones, dropping the NDI sources gone.</summary>
        public void RefreshSourceList()
        {
            if (m_Sources == null)
                return;
            m_Sources.RefreshSourceList();
            var current = m_Sources.ExtInSourceList.ToList();
            foreach (var gone in ExternalSources.Where(x => x is NDISourceModel && !current.Contains(x)).ToList())
                ExternalSources.Remove(gone);
            foreach (var added in current.Where(x => x != null && !ExternalSources.Contains(x)))
                ExternalSources.Add(added);
        }

        /// <summary>Starts the IP source manager beside the program, owned by the host window.</summary>
        public static void OpenIpSourceManager(IntPtr hostWindow)
        {
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrisaDex.NdiSourceManager.exe"), hostWindow.ToInt64().ToString());
        }

        /// <summary>The remote connection manager is a program outside these parts: nothing opens here.</summary>
        public static void OpenRemoteConnectionManager()
        {
        }
    }
}
