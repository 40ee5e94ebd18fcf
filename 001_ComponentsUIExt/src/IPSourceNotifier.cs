/*
 * Records which source is assigned to each switcher input and raises events before a source
 * changes, after it changes, and when NDI capabilities change. When the input_redundancy setting
 * is on, it also maintains each physical input's VideoFromSource link, so that inputs showing the
 * same source point to one primary input. SetSource and SourceIsChanging are driven per input, and
 * the identify-sources handler reacts to remote data. Edits to InputSettings are made inside a
 * ChangeBlock and repeated until ChangedAndSync accepts them.
 */
using System.Collections.Generic;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Ext
{
using System.ComponentModel;
    using Components.UI.Services.Interfaces.Services;
    using Components.UI.Services;
    using Components.UI.Switcher;
    using FrameWork.Versions.CLR;
using Framework.UI.Video;
using System.Linq;
using System;

public class IPSourceNotifier : INotifyPropertyChanged, ISourceNotifier
    {
        public event PropertyChangedEventHandler PropertyChanged;

         public event EventHandler<SourceChangedEventArgs> NdiCapabilitiesChanged;
        public event EventHandler<SourceChangedEventArgs> BeforeSourceChanging;
        public event EventHandler<SourceChangedEventArgs> SourceChanged;

        /// <summary>
        /// Maps a switcher input index (SwitcherIn) to its source, and a value may be null. Because
        /// the map is sorted, the queries below return keys in ascending order, so the lowest input
        /// index comes first.
        /// </summary>
        private SortedDictionary<int, ISourceBase> _ipsources = new SortedDictionary<int, ISourceBase>();
        /// <summary>
        /// Read once in the static constructor. When false, no DataChanged handler is attached and
        /// every redundancy step is skipped.
        /// </summary>
        private static readonly bool InputRedundancy;
        private IPSourceService _service;
        private static object lock_object;
        /// <summary>
        /// Taken only by SetSource, so that concurrent calls update the map and recompute links one
        /// at a time.
        /// </summary>
        object m_SetSourceLock = new object();
        /// <summary>
        /// Runs once, before the type is first used, and clears every physical input's link to -1
        /// so that no link survives from earlier state.
        /// </summary>
        static IPSourceNotifier()
        {
            InputRedundancy = Access.Setting("/features/input_redundancy") == "true";
            lock_object = new object();

            lock (lock_object)
            {
                using (var block = new RootViewModel.ChangeBlock(ColumnList.InputSettings))
                {
                    // The loop reapplies the edits whenever ChangedAndSync reports that the block
                    // did not succeed.
                    do
                    {
                        foreach (var i in ColumnList.InputSettings.PhysicalInputs)
                        {
                            i.VideoFromSource = -1;
                        }
                    } while (!ColumnList.InputSettings.ChangedAndSync(block));
                }
            }
        }
    
        internal IPSourceNotifier(IPSourceService service, RemoteSource.IdentifySources identify_sources)
        {
            _service = service;

            // With redundancy off, IdentifySources stays null and the handler is never subscribed.
            if (!InputRedundancy) return;

            IdentifySources = identify_sources;

            identify_sources.DataChanged += identify_sources_DataChanged;
        }

        private void identify_sources_DataChanged(object sender, EventArgs e)
        {
            if (!InputRedundancy) return;

            if (IdentifySources == null || IdentifySources.Sources == null 
                || ColumnList.InputSettings == null 
                || ColumnList.InputSettings.PhysicalInputs == null)
                    return;

            // Keeps only the identify entries that are classified as SENDER.
            var sources = IdentifySources.Sources.Where(x => x != null
                && x.SourceType == FrameWork.Data.RemoteSource.identify_sources.Types.source_type.Types.source_category.SENDER).ToArray();

            if (sources == null) return;

            using (var block = new RootViewModel.ChangeBlock(ColumnList.InputSettings))
            {
                do
                {
                    // Iterates over a snapshot of the map rather than over the live dictionary.
                    foreach (
                        var ipsource in _ipsources.ToArray())
                    {
                        if (ipsource.Value == null) continue;
                        // Skips keys that fall outside PhysicalInputs, so the index below cannot
                        // go out of range.
                        if (ipsource.Key < 0 || ipsource.Key >= ColumnList.InputSettings.PhysicalInputs.Count) continue;

                        // An input whose source URL is reported as a SENDER is unlinked.
                        if (sources.Any(x => x.URL == ipsource.Value.URL))
                        {
                            ColumnList.InputSettings.PhysicalInputs[ipsource.Key].VideoFromSource = -1;
                        }
                    }
                } while (!ColumnList.InputSettings.ChangedAndSync(block));
            }
        }

        public RemoteSource.IdentifySources IdentifySources { get; private set; }

        public ISourceBase GetSourceOnSwitcher(int inputIndex)
        {
            // Returns null both for an index that was never assigned and for one stored with a
            // null source.
            return !_ipsources.ContainsKey(inputIndex)
                ? null
                : _ipsources[inputIndex];
        }

        public IEnumerable<int> GetSwitcherIndeciesBySource(ISourceBase source)
        {
            if (source == null) return new int[0];
            // Names are compared case-insensitively. For example, "Cam1" at index 2 and "cam1" at
            // index 5 give {2, 5}.
            return _ipsources.Where(x => x.Value != null && string.Compare(x.Value.Name, source.Name, true) == 0).Select(x => x.Key).ToArray();
        }

        protected void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// BeforeSourceChanging is raised with a null source on every call. After loading
        /// completes, with redundancy on, the inputs that pointed at this input are regrouped: the
        /// lowest one becomes the new primary (-1) and the rest point to it. For example, if inputs
        /// 3, 5 and 7 point to 2, input 3 gets -1 and inputs 5 and 7 get 3.
        /// </summary>
        internal void SourceIsChanging(ExternalInputSourceController input)
        {
            if (BeforeSourceChanging != null)
            {
                BeforeSourceChanging(this, new SourceChangedEventArgs(input.SwitcherIn, null));
            }

            if (!InputRedundancy || !_service.LoadCompleted) return;

            int? src_no = null;

            foreach (var entry in
                ColumnList.InputSettings.PhysicalInputs.Select((x, i) => new { Index = i, Value = x })
                                           .Where(x => x.Value.VideoFromSource == input.SwitcherIn).ToArray())
            {
                int v = -1;
                if (src_no.HasValue)
                    v = src_no.Value;
                else src_no = entry.Index;

                entry.Value.VideoFromSource = v;
            }
        }

        internal void SetSource(ExternalInputSourceController input, ISourceBase source)
        {
            lock (m_SetSourceLock)
            {
                // The previous source is captured before it is overwritten, so that its group can
                // be relinked once this input has left it.
                var oldSourceOrNull = _ipsources.ContainsKey(input.SwitcherIn)
                    ? _ipsources[input.SwitcherIn]
                    : null;

                _ipsources[input.SwitcherIn] = source;
                if (SourceChanged != null)
                {
                    SourceChanged(this, new SourceChangedEventArgs(input.SwitcherIn, source));
                }

                if (!InputRedundancy) return;

                // Only EXT inputs with a non-negative index take part in redundancy.
                if (input.ModelType != VCS.PhysicalInputKind.EXT) return;
                if (input.SwitcherIn < 0) return;

                var num = ColumnList.InputSettings.PhysicalInputs.Count;

                // Acts only on NDISourceModel or ExternalInputModel sources. A SENDER source, or
                // one named "black" or "silence", only unlinks this input. For any other source,
                // every input sharing the same "URL:Name" is grouped: the lowest index gets -1 and
                // each of the others gets that index. For example, if inputs 1, 4 and 6 share a
                // source, input 1 gets -1 and inputs 4 and 6 get 1.
                Action<ISourceBase> generate_redundancy = (src =>
                {
                    if (src == null || !(src is NDISourceModel) && !(src is ExternalInputModel)) return;

                    var src_identify = IdentifySources.Sources.FirstOrDefault(x => x.URL == src.URL);
                        
                    if (src_identify != null && src_identify.SourceType == FrameWork.Data.RemoteSource.identify_sources.Types.source_type.Types.source_category.SENDER
                        || string.Compare(src.Name, "black", true) == 0 || string.Compare(src.Name, "silence", true) == 0)
                    {
                        // The num checks keep each write within PhysicalInputs.
                        if (num > input.SwitcherIn)
                        {
                            ColumnList.InputSettings.PhysicalInputs[input.SwitcherIn].VideoFromSource = -1;
                        }
                        return;
                    }

                    // Grouping needs both the URL and the Name to match, so the same URL under a
                    // different name forms a separate group.
                    var address = string.Format("{0}:{1}", src.URL, src.Name);
                    var srcs = _ipsources.ToArray().Where(x => x.Value != null && string.Format("{0}:{1}", x.Value.URL, x.Value.Name) == address)?.Select(x => x.Key).ToArray();
                    if (srcs == null || srcs.Length < 1) return;

                    if (num > srcs[0])
                        ColumnList.InputSettings.PhysicalInputs[srcs[0]].VideoFromSource = -1;

                    for (var j = 1; j < srcs.Length; ++j)
                    {
                        if (num > srcs[j])
                            ColumnList.InputSettings.PhysicalInputs[srcs[j]].VideoFromSource = srcs[0];
                    }
                });

                using (var block = new RootViewModel.ChangeBlock(ColumnList.InputSettings))
                {
                    do
                    {
                        // The old source runs first so that its remaining inputs get a new
                        // primary, and then the new source's group, which now includes this input,
                        // is rebuilt.
                        generate_redundancy(oldSourceOrNull);
                        generate_redundancy(source);
                    } while (!ColumnList.InputSettings.ChangedAndSync(block));
                }
            }
        }

        /// <summary>
        /// Forwards the input's index and the source to NdiCapabilitiesChanged subscribers.
        /// </summary>
        internal void OnNdiCapabilitiesChanged(ExternalInputSourceController input, ISourceBase source)
        {
            if (NdiCapabilitiesChanged != null)
            {
                NdiCapabilitiesChanged(this, new SourceChangedEventArgs(input.SwitcherIn, source));
            }
        }
    }
}
