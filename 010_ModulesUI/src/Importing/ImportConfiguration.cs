/*
 * Keeps one process-wide list of media files waiting to be imported. It reads each file's media
 * details and thumbnail, and handles the user's selection, ordering and drag and drop in the list.
 * It saves the list, the destination bins and two flags to the session XML, and copies or
 * transcodes queued files into import folders. All state is static, so every instance and every
 * static method share one list, one selection and one set of processing flags. Initialize loads
 * the saved list once; BeginProcessing or BeginFastProcessing then starts a background loop that
 * imports pending items, fires add-clip shortcuts for selected bins and removes finished items.
 */
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Framework.UI.Admin;
using Framework.UI.Localization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using static Components.UI.Config.DirectoryProperties;
using static Framework.UI.Admin.FileCopy;

namespace Modules.UI.Importing
{
    /// <summary>
    /// Derives from DynamicBindableObject, but its instance members only read the shared static
    /// state, so every instance reports the same list and flags.
    /// </summary>
    public class ImportConfiguration : DynamicBindableObject
    {
        /// <summary>
        /// Reader library loaded by reflection. UpdateMediaInfoAsync and the LoadContent thread
        /// both build its path as the executing assembly's folder, a backslash, then this name.
        /// </summary>
        public const string FileReaderDllName = "Processing.FileReader.Main.CLR.x64.dll";
        /// <summary>
        /// Largest number of items whose media info AddItems reads at the same time through the
        /// throttled ForEachAsyncConcurrent call.
        /// </summary>
        private const int ThrottleParallelMediaLoadingBy = 3;
        /// <summary>
        /// Number of import tasks FastProcessingThreadFunction keeps running at once.
        /// BeginProcessing sets it to 1; BeginFastProcessing sets it to the processor count minus
        /// one, with a floor of 1. It also picks the transcoder priority: BelowNormal for 1,
        /// AboveNormal for more.
        /// </summary>
        private static int TotalParallelProcesses = 1;

        #region Static Variables

        /// <summary>
        /// Set by the SaveForExit handler. The media-reading thread started by LoadContent checks
        /// it after each item and stops early.
        /// </summary>
        private static bool IsExiting = false;
        /// <summary>
        /// Initialize returns at once while either of these flags is true, so loading, cleanup and
        /// hook registration happen only once.
        /// </summary>
        private static bool IsInitialized = false;
        private static bool IsInitializing = false;
        /// <summary>
        /// Shared by both processing loops: each returns at once when it is set. A second Begin
        /// call while a loop runs starts a thread that exits straight away.
        /// </summary>
        private static bool IsThreadProcessRunning = false;
        /// <summary>
        /// Taken by TriggerShortcut around ProcessShortcuts so two worker threads cannot both start
        /// a drain loop.
        /// </summary>
        private static object ShortcutSyncObject = new object();
        /// <summary>
        /// Shortcut registry fetched the first time a processing loop starts. The drain loop in
        /// ProcessShortcuts calls it to fire add-clip shortcuts.
        /// </summary>
        private static Components.UI.Shortcuts.Shortcuts gShortcuts;
        /// <summary>
        /// Dispatcher of the thread that first used the class. The processing loops use it to
        /// snapshot the item list, and RemoveCompletedItems uses it to remove items, so those
        /// changes happen on that thread.
        /// </summary>
        private static Dispatcher g_Dispatcher;
        /// <summary>
        /// Lock object registered with WPF for the item collection, so bindings can follow changes
        /// made while it is held.
        /// </summary>
        private static object ImportSyncContext = new object();
        /// <summary>
        /// Held around removals from the item collection in DeleteSelections and RemoveItem.
        /// </summary>
        private static object RemovalSyncContext = new object();
        /// <summary>
        /// Held by CreateAutoIncrementedFile so parallel import tasks cannot pick the same free
        /// file name.
        /// </summary>
        private static object FileLockSyncContext = new object();
        /// <summary>
        /// Import routine built by the first FastProcessingThreadFunction run and reused by every
        /// later task and run.
        /// </summary>
        private static Action<Importing.ViewModels.ImportItem> ImportAction;
        /// <summary>
        /// Destination bins filled by the static constructor. A bin whose IsSelected is set
        /// receives each finished import when the matching Allow flag is on.
        /// </summary>
        private static List<Importing.ViewModels.ImportBin> _AvailableClipBins = new List<Importing.ViewModels.ImportBin>();
        private static List<Importing.ViewModels.ImportBin> _AvailableStillBins = new List<Importing.ViewModels.ImportBin>();
        /// <summary>
        /// Anchor of the selection, where Shift ranges and arrow-key steps start. Shift-range
        /// selection leaves it unchanged. RemoveItemSelection moves it to the last remaining
        /// selection, and ClearSelections and DeleteSelections set it to null.
        /// </summary>
        private static Importing.ViewModels.ImportItem LastSelectedItem;
        /// <summary>
        /// Selected items, in the order they were added. After a Shift range they run from the
        /// clicked end back to the anchor.
        /// </summary>
        private static ObservableCollection<Importing.ViewModels.ImportItem> _SelectedItems;
        /// <summary>
        /// The main list of import items, exposed through ImportItemCollection. It is created and
        /// registered for cross-thread binding in the static constructor.
        /// </summary>
        private static ObservableCollection<Importing.ViewModels.ImportItem> _ImportItemCollection;
        /// <summary>
        /// Set once ProcessShortcuts has started its drain loop; later calls return without
        /// starting another one.
        /// </summary>
        private static bool IsShortcutTriggerRunning = false;
        /// <summary>
        /// Queue of shortcut name and argument pairs. TriggerShortcut adds to it and the drain loop
        /// takes from it.
        /// </summary>
        private static BlockingCollection<KeyValuePair<string, Components.UI.Shortcuts.ShortcutEventArgs>> _ShortcutTriggers = new BlockingCollection<KeyValuePair<string, Components.UI.Shortcuts.ShortcutEventArgs>>();

        #endregion

        #region State Variables

        /// <summary>
        /// The run switch. Both loops, both copy progress handlers and the transcoder callback poll
        /// it, so clearing it ends the loops and stops running copies and transcodes.
        /// </summary>
        private static bool _IsImporting = false;
        private static bool _IsFastProcessing = false;
        /// <summary>
        /// False while AddItems is reading media info, true at all other times.
        /// </summary>
        private static bool _IsLoadingCompleted = true;

        #endregion

        #region Public Properties

        /// <summary>
        /// These read static fields, so every instance returns the same values.
        /// </summary>
        public bool IsProcessing { get { return _IsImporting; } }
        public bool IsLoadingComplete { get { return _IsLoadingCompleted; } }
        public bool IsFastProcessing { get { return _IsFastProcessing; } }
        /// <summary>
        /// When true, each finished clip is sent to every selected clip bin, and each finished
        /// non-clip to every selected still bin. Both values are saved to and restored from the
        /// session XML as lowercase true or false.
        /// </summary>
        public static bool AllowImportClipToLocations { get; set; } = false;
        public static bool AllowImportStillToLocations { get; set; } = false;

        public ObservableCollection<Importing.ViewModels.ImportItem> ImportItemCollection { get { return _ImportItemCollection; } }
        /// <summary>
        /// Read-only views of the bin lists. Callers can change a bin's IsSelected but cannot add
        /// or remove bins.
        /// </summary>
        public static IReadOnlyList<Importing.ViewModels.ImportBin> AvailableClipBins { get { return _AvailableClipBins.AsReadOnly(); } }
        public static IReadOnlyList<Importing.ViewModels.ImportBin> AvailableStillBins { get { return _AvailableStillBins.AsReadOnly(); } }

        #endregion

        #region Events

        /// <summary>
        /// Raised when processing starts or stops, and when AddItems starts or ends loading. The
        /// sender is the instance for the Begin and Stop methods and null from AddItems.
        /// </summary>
        public static event EventHandler ImportStateChanged;

        #endregion

        /// <summary>
        /// Runs once, on whichever thread first uses the class. The dispatcher captured here is the
        /// one later used to snapshot and remove items from worker threads.
        /// </summary>
        static ImportConfiguration()
        {
            g_Dispatcher = Dispatcher.CurrentDispatcher;

            // Collections must be sync
            _SelectedItems = new ObservableCollection<Importing.ViewModels.ImportItem>();
            _ImportItemCollection = new ObservableCollection<Importing.ViewModels.ImportItem>();
            // Lets WPF bindings read the collection while other threads change it, by taking
            // ImportSyncContext while they do.
            BindingOperations.EnableCollectionSynchronization(_ImportItemCollection, ImportSyncContext);

            // Any Column DDR can have a "Clip" or Still view menu, plus the gallery stills
            var columnList = ColumnList.GetColumnList();
            // Only user-defined columns become destination bins.
            var columns = columnList.Where((item) => item.IsUserDdr);
            List<Column> smcCols = columns.ToList();
            foreach (var column in smcCols)
            {
                // Example: a video-source column with id 4 is listed in both bin lists. A
                // video-source column with id gfx2 fails the prefix test and is listed only as a
                // still bin. The id is lowercased first, so GFX2 is treated the same way.
                string columnIdValue = string.Format("{0}", column.Id);
                // "Clip" menu items work with video sources
                if (column.SourceUsage.HasFlag(
                    Components.UI.Services.Interfaces.Constants.SourceUsage.VideoSource)
                    && !columnIdValue.ToLower().StartsWith("gfx"))
                {
                    _AvailableClipBins.Add(new Importing.ViewModels.ImportBin(columnIdValue, column.CustomShortName, false));
                    _AvailableStillBins.Add(new Importing.ViewModels.ImportBin(columnIdValue, column.CustomShortName, false));
                }
                // "Still" menu items work with all other sources
                else
                {
                    _AvailableStillBins.Add(new Importing.ViewModels.ImportBin(columnIdValue, column.CustomShortName, false));
                }
            }

            // Holds one entry for each item whose media read failed, so the reader callback in
            // AddItems can count retries.
            RetryImportItems = new List<ValueTuple<Importing.ViewModels.ImportItem, Importing.ViewModels.ImportItem, bool>>();
        }

        public ImportConfiguration()
        {
        }

        /// <summary>
        /// Writes the current list, flags and selected bins to the session XML.
        /// </summary>
        public void Save()
        {
            SaveContent();
        }

        /// <summary>
        /// Starts the same parallel loop as BeginFastProcessing, but with one task at a time on a
        /// lowest-priority background thread. The event fires right after the thread starts, not
        /// when processing ends.
        /// </summary>
        public void BeginProcessing()
        {
            _IsImporting = true;
            _IsFastProcessing = false;
            TotalParallelProcesses = 1;

            var thread = new Thread(() => FastProcessingThreadFunction());
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.Lowest;
            thread.Name = "Importing: Processing";
            thread.Start();

            if (ImportStateChanged != null) ImportStateChanged(this, EventArgs.Empty);
        }

        public void BeginFastProcessing()
        {
            _IsImporting = true;
            _IsFastProcessing = true;
            // Keeps one processor free: 4 processors give 3 parallel tasks, and 1 processor still
            // gives 1.
            TotalParallelProcesses = Math.Max(1, Environment.ProcessorCount - 1);

            var thread = new Thread(() => FastProcessingThreadFunction());
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.AboveNormal;
            thread.Name = "Importing: Processing";
            thread.Start();

            if (ImportStateChanged != null) ImportStateChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only clears the flags and does not wait. Running copies set the copier's cancel flag and
        /// transcodes call Stop at their next progress report. Items whose copy or transcode then
        /// ends unsuccessfully are marked Cancelled and their partial output is deleted. The loops
        /// exit on their next check.
        /// </summary>
        public void StopProcessing()
        {
            if (!IsProcessing) return;
            _IsImporting = false;
            _IsFastProcessing = false;
            if (ImportStateChanged != null) ImportStateChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets up import once for the process: loads and cleans the saved list, watches the share
        /// folders, saves on exit, and resumes the sequential loop if importing is already on.
        /// </summary>
        public static void Initialize()
        {
            if (IsInitializing || IsInitialized)
                return;

            // Order matters: loading fills the list, completed entries are dropped, and the
            // cleaned list is saved back before any hooks are attached.
            LoadContent();
            RemoveCompletedItems();
            SaveContent();
            IsInitialized = true;
            IsInitializing = false;

            // Watch the shared clip and still folders for new files
            Components.UI.Services.Interfaces.Services.ServiceResolver.Register<Components.UI.Services.Interfaces.Services.IFileNotificationService>(new FileNotificationService());
            // When the file notification service becomes available, the clip and still share
            // folders are created if missing and added as watch folders. An error for one folder
            // is ignored, so the other folder can still be watched.
            Components.UI.Services.Interfaces.Services.ServiceResolver.AddServiceNotifier<Components.UI.Services.Interfaces.Services.IFileNotificationService>((service) =>
            {
                try
                {
                    var vshortcuts = new List<string>();
                    var watchFolders = new List<string>();

                    vshortcuts.Add(GetShareDirectory(ShortcutType.Clip));
                    vshortcuts.Add(GetShareDirectory(ShortcutType.Still));

                    foreach (var item in vshortcuts)
                    {
                        try
                        {
                            if (!Directory.Exists(item))
                            {
                                Directory.CreateDirectory(item);
                            }

                            service.AddWatchFolder(item);
                        }
                        catch
                        { }
                    }
                }
                catch { }
            });

            // On session exit the list is saved and the cancellation sources created by AddItems
            // are disposed. IsExiting also stops the LoadContent reader thread after its current
            // item.
            Components.UI.Config.SessionHandler.GetSessionHandler().SaveForExit += (sender, e) =>
            {
                IsExiting = true;
                SaveContent();

                // clean up any resources for threads, which will mitigate drain on resources
                if (_TokenSource != null)
                {
                    _TokenSource.ForEach((cts) => cts.Dispose());
                    _TokenSource = null;
                }
            };

            // Runs the sequential loop on the thread pool when importing is already on at this
            // point.
            if (_IsImporting)
                Task.Run(() => ProcessingThreadFunction()).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads media details and thumbnails for the given items; it does not add them to the
        /// list. Because it is async void, callers cannot await it. Up to three items are read at
        /// once, and each result arrives later through the two actions below, posted to the
        /// application dispatcher.
        /// </summary>
        public static async void AddItems(IEnumerable<Importing.ViewModels.ImportItem> items, bool forceSelection = true)
        {
            var StateChangeAction = new Action(() =>
            {
                if (ImportStateChanged != null) ImportStateChanged(null, EventArgs.Empty);
            });
            // Copies what the reader found onto the item on the UI thread, retries unreadable
            // files, and gathers companion files for items flagged IsSHQ.
            var mediaUpdateAction = new Action<Importing.ViewModels.ImportItem, Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader>((importItem, contentReader) =>
            {
                var inPos = importItem.Inpoint;
                var outPos = importItem.Outpoint;

                if (contentReader != null)
                {
                    importItem.IsClip = contentReader.IsClip;
                    importItem.IsProRes = contentReader.IsProRes;
                    importItem.HasAlpha = contentReader.HasAlpha;
                    importItem.IsAudio = contentReader.IsAudio;
                    importItem.IsMov = contentReader.IsMov;
                    importItem.IsSHQ = contentReader.IsSHQ;
                    importItem.Framerate = contentReader.Framerate;
                    importItem.FullDuration = contentReader.Duration;
                    importItem.FrameWidth = contentReader.Width;
                    importItem.FrameHeight = contentReader.Height;
                    importItem.ReaderHasError = contentReader.HasError;

                    // Read errors are retried twice before the item fails. First error: there is
                    // no entry, so (null, item, false) is stored and the item is read again after
                    // 555 ms. Second error: that entry becomes (item, item, false) and the item is
                    // read again after 333 ms. Third error: the entry becomes (item, item, true),
                    // the item is marked Failed and an error message is posted. Any later error
                    // finds the flag already set and does nothing more.
                    if (importItem.ReaderHasError)
                    {
                        if (RetryImportItems.Any(imp => imp.retryItem == importItem && imp.originalItem == importItem))
                        {
                            var prevImp = RetryImportItems.First(imp => imp.retryItem == importItem && imp.originalItem == importItem);
                            if (!prevImp.triedUpconvertAccelerating)
                            {
                                if (RetryImportItems.Remove(prevImp))
                                {
                                    RetryImportItems.Add((importItem, importItem, true));

                                    importItem.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed;
                                    Components.UI.Config.NotificationSystem.Instance.AddMessage($"{Strings.ImportMediaUndreadable}: {importItem.FileLocation}", Components.UI.Config.PriorityLevel.Error);
                                }
                                else
                                {
                                    System.Diagnostics.Debugger.Break();
                                }
                            }
                        }
                        else if (RetryImportItems.Any(imp => imp.retryItem == null && imp.originalItem == importItem))
                        {
                            var noImp = RetryImportItems.First(imp => imp.retryItem == null && imp.originalItem == importItem);
                            if (RetryImportItems.Remove(noImp))
                            {
                                RetryImportItems.Add((importItem, importItem, false));
                            }

                            // The retry is posted at ContextIdle priority, so it runs after
                            // pending UI work.
                            Task.Delay(333).ContinueWith(_ => Application.Current.Dispatcher.BeginInvoke(new Action(() => AddItems(new List<Importing.ViewModels.ImportItem>() { importItem }, true)), DispatcherPriority.ContextIdle));
                        }
                        else
                        {
                            RetryImportItems.Add((retryItem: null, importItem, triedUpconvertAccelerating: false));

                            Task.Delay(555).ContinueWith(_ => Application.Current.Dispatcher.BeginInvoke(new Action(() => AddItems(new List<Importing.ViewModels.ImportItem>() { importItem }, true)), DispatcherPriority.ContextIdle));
                        }
                    }

                    // Title and comment edit and selection flags are cleared on every read,
                    // including failed ones.
                    importItem.IsTitleFieldInEdit = importItem.IsTitleFieldSelected = false;
                    importItem.IsCommentFieldInEdit = importItem.IsCommentFieldSelected = false;

                    // A valid in and out pair sets the clip length; otherwise the whole file
                    // length is used. In 10 and out 50 give 40; out 0, or out before in, falls
                    // back to contentReader.Duration.
                    if (contentReader.IsClip)
                        importItem.ClipDuration = (inPos <= outPos && outPos > 0) ? outPos - inPos : contentReader.Duration;
                }
                // Items flagged IsSHQ can have companion files named after the main file plus one
                // more extension, for example take.mxf.001 beside take.mxf. These are added to
                // AdditionalFiles so processing copies them too. If the first match is the main
                // file itself, it is dropped.
                if (importItem.IsSHQ)
                {
                    var filename = Path.GetFileName(importItem.FileLocation);
                    var directory = Path.GetDirectoryName(importItem.FileLocation);
                    var files = Directory.GetFiles(directory, $"{filename}.*")?.ToList() ?? new List<string>();
                    if (files.Count > 0)
                    {
                        if (String.CompareOrdinal(files[0], importItem.FileLocation) == 0)
                            files.RemoveAt(0);

                        importItem.AdditionalFiles.AddRange(files);
                    }
                }
            });
            // Applies the frame size and a cloned thumbnail from the content reader, then releases
            // the reader whether or not a thumbnail was made.
            var contentUpdateAction = new Action<Importing.ViewModels.ImportItem, MediaContentReader>((importItem, contentReader) =>
            {
                if (contentReader != null)
                {
                    if (contentReader.ThumbnailSource != null)
                    {
                        importItem.FrameHeight = contentReader.Height;
                        importItem.FrameWidth = contentReader.Width;
                        importItem.Thumbnail = contentReader.ThumbnailSource.CloneCurrentValue();
                    }
                    contentReader.ReleaseResources();
                }
            });

            _IsLoadingCompleted = false;
            if (ImportStateChanged != null) ImportStateChanged(null, EventArgs.Empty);

            // Each call adds a new cancellation source to the shared bag. The loop below uses the
            // first one not yet cancelled, which may be one added by an earlier call.
            if (_TokenSource == null)
                _TokenSource = new ConcurrentBag<CancellationTokenSource>();

            _TokenSource.Add(new CancellationTokenSource());

            try
            {
                // Runs UpdateMediaInfoAsync for every item, with at most
                // ThrottleParallelMediaLoadingBy running together. A cancellation is caught and
                // only traced, and loading is still marked complete afterwards.
                await Components.UI.Controls.Utilities.ThrottleSemaphoreSlimTask.ForEachAsyncConcurrent(
                    items
                    , async item =>
                    {
                        await UpdateMediaInfoAsync(item, mediaUpdateAction, contentUpdateAction);
                    }
                    , _TokenSource.FirstOrDefault(cts => !cts.IsCancellationRequested)
                    , ThrottleParallelMediaLoadingBy
                    );
            }
            catch (OperationCanceledException e)
            {
                System.Diagnostics.Trace.WriteLine($"OperationCanceledException thrown with message: {e.Message}");
            }

            _IsLoadingCompleted = true;
            // Raises ImportStateChanged through the current thread's dispatcher, then saves so the
            // new details are stored.
            Dispatcher.CurrentDispatcher.Invoke(StateChangeAction);
            SaveContent();
        }

        /// <summary>
        /// Starts reading one item's media details. The reader type is loaded by reflection on
        /// every call; if the assembly or type cannot be loaded, only the legacy thumbnail is set.
        /// Results are applied when ProcessCompleted fires; for audio they are also applied at once
        /// on the calling thread.
        /// </summary>
        private static async Task UpdateMediaInfoAsync(Importing.ViewModels.ImportItem Item, Action<Importing.ViewModels.ImportItem, Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader> mediaUpdateAction, Action<Importing.ViewModels.ImportItem, MediaContentReader> contentUpdateAction)
        {
            var dispatcher = Dispatcher.CurrentDispatcher;
            // Using old thumbnail generator
            Item.Thumbnail = Framework.UI.ThumbnailGenerator.GenerateThumbnail_DontUseMe_Legacy(Item.FileLocation, 196);

            // Create a new MediaPlayer/MediaReader that supports reading every file format once
            Type ReaderType = null;
            string AssemblyPath = $"{Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)}\\{FileReaderDllName}";

            try
            {
                Assembly Resource = Assembly.LoadFrom(AssemblyPath);
                ReaderType = Resource.GetType("Processing.FileReader.Main.CLR.MediaInfoReader", false, true);
            }
            catch (Exception e)
            {
                ReaderType = null;
            }
            // Built with the file path and true as constructor arguments, through Activator,
            // because the reader type is known only at run time.
            if (ReaderType != null)
            {
                var MediaReader = (Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader)Activator.CreateInstance(ReaderType, Item.FileLocation, true);
                if (MediaReader != null)
                {
                    // The handler posts the media update to the application dispatcher. For clips
                    // not flagged IsProRes it also builds a frame thumbnail at Frameposition and
                    // posts that; other items keep the legacy thumbnail set above.
                    MediaReader.ProcessCompleted += (s, e) =>
                    {
                        Importing.ViewModels.ImportItem importItem = Item;
                        Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader contentReader = s as Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader;

                        if (contentReader != null)
                        {
                            Application.Current.Dispatcher.BeginInvoke(mediaUpdateAction, DispatcherPriority.ContextIdle, importItem, contentReader);

                            if (importItem.IsClip && !importItem.IsProRes)
                            {
                                var content = new MediaContentReader(importItem.FileLocation);
                                content.UpdateCurrentFrame((float)importItem.Frameposition);
                                content.SetThumbnail(importItem.Frameposition);

                                Application.Current.Dispatcher.BeginInvoke(contentUpdateAction, DispatcherPriority.ContextIdle, importItem, content);
                            }
                        }
                    };

                    // Will create an Asynchronous thread to receive file info; this is required because of "Player freeze" bug,
                    // when trying to load Proxy RES_HDRT episodic files
                    MediaReader.Process();

                    // We need to be  synchronous to ensure media  info is fully loaded,
                    // before we can determine that  an item is "SD or "HD" and it will
                    // have the correct "ToolTip" value
                    if (MediaReader.IsAudio)
                    {
                        mediaUpdateAction(Item, MediaReader);
                    }
                }
            }

            // Yields so the method always completes asynchronously, even though the work above
            // runs synchronously or through events.
            await Task.Yield();
        }

        /// <summary>
        /// Clears drop markers and empties the selection. It then unsets IsSelected on every item
        /// in the list, not only the tracked selections, so no item keeps a stale flag. The anchor
        /// is reset.
        /// </summary>
        public static void ClearSelections()
        {
            ResetHighlights();

            // Make a copy of the selections incase we need to clear
            var selections = new List<Importing.ViewModels.ImportItem>();
            selections.AddRange(_ImportItemCollection); // We need to include every item in collection

            // Ensure all selections removed
            _SelectedItems.Clear();
            selections.ForEach((item) => item.IsSelected = false);
            LastSelectedItem = null; // Makes sense to remove "previous item" setting, when clearing selection
        }

        /// <summary>
        /// Makes item the only selection and the new anchor.
        /// </summary>
        public static void SelectItem(Importing.ViewModels.ImportItem item)
        {
            ClearSelections();
            _SelectedItems.Add(item);
            item.IsSelected = true;
            LastSelectedItem = item;
        }

        /// <summary>
        /// Modifier keys are compared exactly, so Ctrl+Shift, or no modifier while something is
        /// already selected, changes nothing. With nothing selected, the item is simply selected.
        /// Ctrl toggles one item without moving the anchor.
        /// </summary>
        public static void MultiselectItem(Importing.ViewModels.ImportItem item)
        {
            if (item == null)
                return;

            if (_SelectedItems.Count > 0)
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    if (item.IsSelected)
                        RemoveItemSelection(item);
                    else
                        ForceItemSelection(item);
                }
                else if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    // Example: anchor at index 2 and a Shift click on index 5. Everything outside
                    // 2..5 is deselected, and the selection is rebuilt as items 5, 4, 3, 2, all
                    // flagged. The anchor stays at 2, so the next Shift click measures from it
                    // again. A click on the anchor only clears highlights. Without an anchor the
                    // range starts at index 0.
                    var startIndex = 0;
                    var targetIndex = 0;

                    startIndex = LastSelectedItem != null ? _ImportItemCollection.IndexOf(LastSelectedItem) : 0; // This allows us to support several selections
                    targetIndex = _ImportItemCollection.IndexOf(item);
                    ResetHighlights();

                    if (startIndex == targetIndex)
                        return;

                    var minIndex = Math.Min(startIndex, targetIndex);
                    var maxIndex = Math.Max(startIndex, targetIndex);

                    // Remove selections before target index
                    for (int i = 0; i < minIndex; i++)
                        RemoveItemSelection(_ImportItemCollection[i]);

                    // Remove selections after target index
                    for (int i = _ImportItemCollection.Count - 1; i > maxIndex; i--)
                        RemoveItemSelection(_ImportItemCollection[i]);

                    // If target index is ahead of start, copy to new indexes
                    if (startIndex > targetIndex)
                    {
                        _SelectedItems.Clear();

                        for (int i = targetIndex; i <= startIndex; i++)
                        {
                            var jitem = _ImportItemCollection[i];
                            _SelectedItems.Add(jitem);

                            if (!jitem.IsSelected)
                                jitem.IsSelected = true;
                        }
                    }

                    // If target index is behind start, copy to existing index
                    if (startIndex < targetIndex)
                    {
                        _SelectedItems.Clear();

                        for (int i = targetIndex; i >= startIndex; i--)
                        {
                            var jitem = _ImportItemCollection[i];
                            _SelectedItems.Add(jitem);

                            if (!jitem.IsSelected)
                                jitem.IsSelected = true;
                        }
                    }
                }
            }
            else
            {
                SelectItem(item);
            }
        }

        /// <summary>
        /// Replaces the selection with the given items, skipping nulls; the last non-null item
        /// becomes the anchor.
        /// </summary>
        public static void ForceSelectedItems(IEnumerable<Importing.ViewModels.ImportItem> items)
        {
            ClearSelections();

            foreach (Importing.ViewModels.ImportItem item in items)
            {
                if (item != null)
                {
                    _SelectedItems.Add(item);
                    item.IsSelected = true;
                    LastSelectedItem = item;
                }
            }
        }

        /// <summary>
        /// On an empty list nothing happens. Shift extends the range from the anchor to the first
        /// item, no modifier selects only that item, and any other modifier does nothing.
        /// </summary>
        public static void SelectFirstItem()
        {
            var item = _ImportItemCollection.FirstOrDefault();

            if (item != null)
            {
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                    MultiselectItem(item);
                else if (Keyboard.Modifiers == ModifierKeys.None)
                    SelectItem(item);
            }
        }

        /// <summary>
        /// Moves one step below the selected block, starting from the end opposite the anchor. At
        /// the last item nothing happens.
        /// </summary>
        public static void SelectNextItem()
        {
            // Without an anchor, a selection whose last item is past index 1 is left alone;
            // otherwise the first item is selected. Both index helpers return 0 when nothing is
            // selected.
            if (LastSelectedItem == null)
            {
                if (GetLastSelectionIndex() > 1)
                {
                    return;
                }

                SelectFirstItem();
            }
            else
            {
                var firstSelectionIndex = GetFirstSelectionIndex();
                var lastSelectionIndex = GetLastSelectionIndex();
                var nextIndex = _ImportItemCollection.IndexOf(LastSelectedItem);

                // Example: items 3 to 6 selected with the anchor at 3 gives nextIndex 6. Down then
                // selects item 7 alone, and Shift+Down makes the range 3..7. With the anchor at 6
                // instead, nextIndex is 3.
                if (nextIndex == firstSelectionIndex)
                {
                    nextIndex = lastSelectionIndex;
                }
                else
                {
                    nextIndex = firstSelectionIndex;
                }

                if (nextIndex < (_ImportItemCollection.Count - 1))
                {
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        SelectItem(_ImportItemCollection[nextIndex + 1]);
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        // When the step lands on the anchor, the range collapses to it. Anchor 5
                        // with items 4 and 5 selected gives nextIndex 4, and 4 + 1 is 5, so only
                        // item 5 stays selected. The anchor is saved and restored because
                        // MultiselectItem, called with an empty selection, goes through
                        // SelectItem, which overwrites it.
                        if ((nextIndex + 1) == _ImportItemCollection.IndexOf(LastSelectedItem))
                        {
                            var item = LastSelectedItem;
                            ClearSelections();
                            MultiselectItem(_ImportItemCollection[nextIndex + 1]);
                            LastSelectedItem = item;
                        }
                        else
                        {
                            MultiselectItem(_ImportItemCollection[nextIndex + 1]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of SelectNextItem moving up, stopping at index 0. Example: items 3 to 6 selected
        /// with the anchor at 6 gives nextIndex 3, so Up selects item 2 alone and Shift+Up makes
        /// the range 2..6.
        /// </summary>
        public static void SelectPreviousItem()
        {
            if (LastSelectedItem == null)
            {
                if (GetLastSelectionIndex() > 1)
                {
                    return;
                }

                SelectFirstItem();
            }
            else
            {
                var firstSelectionIndex = GetFirstSelectionIndex();
                var lastSelectionIndex = GetLastSelectionIndex();
                var nextIndex = _ImportItemCollection.IndexOf(LastSelectedItem);

                if (nextIndex == firstSelectionIndex)
                {
                    nextIndex = lastSelectionIndex;
                }
                else
                {
                    nextIndex = firstSelectionIndex;
                }

                if (nextIndex >= 1)
                {
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        SelectItem(_ImportItemCollection[nextIndex - 1]);
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        // Anchor 4 with items 4 and 5 selected gives nextIndex 5, and 5 - 1 equals
                        // the anchor. The selection shrinks to item 4 alone and the anchor is
                        // kept.
                        if ((nextIndex - 1) == _ImportItemCollection.IndexOf(LastSelectedItem))
                        {
                            var item = LastSelectedItem;
                            ClearSelections();
                            MultiselectItem(_ImportItemCollection[nextIndex - 1]);
                            LastSelectedItem = item;
                        }
                        else
                        {
                            MultiselectItem(_ImportItemCollection[nextIndex - 1]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans the list, not the selection collection, for the last item flagged IsSelected.
        /// Returns 0 when none is, the same value as when only item 0 is selected.
        /// </summary>
        static private int GetLastSelectionIndex()
        {
            var index = 0;
            var item = _ImportItemCollection.Where((selected) => selected.IsSelected).LastOrDefault();
            if (item != null)
                index = _ImportItemCollection.IndexOf(item);

            return index;
        }

        /// <summary>
        /// Same scan as GetLastSelectionIndex for the first flagged item, with the same 0 result
        /// when nothing is selected.
        /// </summary>
        static private int GetFirstSelectionIndex()
        {
            var index = 0;
            var item = _ImportItemCollection.Where((selected) => selected.IsSelected).FirstOrDefault();
            if (item != null)
                index = _ImportItemCollection.IndexOf(item);

            return index;
        }

        /// <summary>
        /// Same rules as SelectFirstItem, applied to the last item in the list.
        /// </summary>
        public static void SelectLastItem()
        {
            var item = _ImportItemCollection.LastOrDefault();

            if (item != null)
            {
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                    MultiselectItem(item);
                else if (Keyboard.Modifiers == ModifierKeys.None)
                    SelectItem(item);
            }
        }

        public static Importing.ViewModels.ImportItem GetLastSelectedItem()
        {
            return LastSelectedItem;
        }

        public static void SetLastSelectedItem(Importing.ViewModels.ImportItem item)
        {
            LastSelectedItem = item;
        }

        /// <summary>
        /// Works on a copy because the selection collection is emptied first. RemoveItemSelection
        /// then unsets each flag and resets the anchor if it was one of them.
        /// </summary>
        public static void RemoveSelections()
        {
            var selections = new List<Importing.ViewModels.ImportItem>();
            selections.AddRange(_SelectedItems);
            _SelectedItems.Clear();
            selections.ForEach((item) => RemoveItemSelection(item));
        }

        /// <summary>
        /// Removes every selected item from the list, clears the anchor and saves. Each removal
        /// takes RemovalSyncContext, the lock RemoveItem also uses.
        /// </summary>
        public static void DeleteSelections()
        {
            foreach (var item in _SelectedItems)
            {
                item.IsSelected = false;

                lock (RemovalSyncContext)
                {
                    _ImportItemCollection.Remove(item);
                }
            }
            _SelectedItems.Clear();

            LastSelectedItem = null;
            SaveContent();
        }

        /// <summary>
        /// Hides the top and bottom drop markers on all items. DoDragDrop uses the top marker to
        /// choose above or below, so it reads the marker before calling this.
        /// </summary>
        public static void ResetHighlights()
        {
            _ImportItemCollection.ForEach((item) =>
            {
                if (item.IsTopbarVisible || item.IsBottombarVisible)
                    item.IsTopbarVisible = item.IsBottombarVisible = false;
            });
        }

        static public void AddCopiedItems()
        {
        }

        /// <summary>
        /// Example: list A, B, C, D with C and D dropped above A. indexOfMove starts at -1. D moves
        /// from 3 to 0, giving D, A, B, C, and indexOfMove stays -1. Then C moves from 3 to 0,
        /// giving C, D, A, B. The list is saved afterwards.
        /// </summary>
        public static void MoveCollectionAboveItem(IEnumerable<Importing.ViewModels.ImportItem> collection, Importing.ViewModels.ImportItem item)
        {
            var indexOfMove = _ImportItemCollection.IndexOf(item) - 1;

            // We iterate in reverse to ensure the move is in the same order as the collection, must move last item first
            collection.Reverse().ForEach((cItem) =>
            {
                var index = _ImportItemCollection.IndexOf(cItem);
                if (indexOfMove != index)
                {
                    if (indexOfMove < index)
                        _ImportItemCollection.Move(index, indexOfMove + 1);
                    else if (indexOfMove != index)
                        _ImportItemCollection.Move(index, indexOfMove); // "Two,Three" above "One", have to move "Three" with "indexOfMove"( i.e. "One") first, then we can move "Two" "indexOfMove + 1" ("One")
                }
                // The next item, taken in reverse order, goes just above the one just placed.
                indexOfMove = _ImportItemCollection.IndexOf(cItem) - 1;
            });

            SaveContent();
        }

        public static void MoveCollectionBelowItem(IEnumerable<Importing.ViewModels.ImportItem> collection, Importing.ViewModels.ImportItem item)
        {
            // The items are inserted in forward order, the first just below the target and each
            // later one just below the item placed before it.
            var indexOfMove = _ImportItemCollection.IndexOf(item);

            // We iterate in forward to ensure the move is in the same order as the collection, must move first item first
            foreach (Importing.ViewModels.ImportItem cItem in collection)
            {
                // Example: list A, B, C, D with A and B dropped below D. indexOfMove starts at 3.
                // A moves from 0 to 3, giving B, C, D, A. Then B moves from 0 to 3, giving C, D,
                // A, B. A drop onto one of the dragged items reaches the last branch and stops the
                // loop.
                var index = _ImportItemCollection.IndexOf(cItem);
                if (indexOfMove < index)
                    _ImportItemCollection.Move(index, indexOfMove + 1);
                else if (indexOfMove != index)
                    _ImportItemCollection.Move(index, indexOfMove); // "Two,Three" below "One", have to move "Two" "indexOfMove + 1" ("One") first, then we can move "Three" "indexOfMove" ("One" since "One" moved by "Two"
                else
                    break;
                indexOfMove = _ImportItemCollection.IndexOf(cItem);
            }

            SaveContent();
        }

        public static void CutSelections()
        {
        }

        public static void CopySelections()
        {
        }

        public static void DuplicateSelections()
        {
        }

        public static void PasteItemsAbove(Importing.ViewModels.ImportItem item)
        {
        }

        public static void PasteItemsBelow(Importing.ViewModels.ImportItem item)
        {
        }

        static public void ClearClipboard()
        {
        }

        /// <summary>
        /// Sets the same title on every selected item; SetComment does the same for comments.
        /// </summary>
        public static void SetTitle(string title)
        {
            _SelectedItems.ForEach((item) => item.Title = title);
        }

        public static void SetComment(string comment)
        {
            _SelectedItems.ForEach((item) => item.Comment = comment);
        }

        /// <summary>
        /// Packs a copy of the selection under the ImportList format, so later selection changes do
        /// not alter what is dropped. DragDrop.DoDragDrop blocks until the drag ends.
        /// </summary>
        public static void ConfigureDrag(UIElement itemControl)
        {
            if (_SelectedItems.Count > 0)
            {
                List<Importing.ViewModels.ImportItem> selections = new List<Importing.ViewModels.ImportItem>(_SelectedItems);
                var data = new DataObject("ImportList", selections);
                DragDrop.DoDragDrop(itemControl, data, DragDropEffects.All);
            }
        }

        /// <summary>
        /// Handles a drop onto item. Only ImportList data is used, and the dragged items end up
        /// selected again at their new positions.
        /// </summary>
        public static void DoDragDrop(Importing.ViewModels.ImportItem item, System.Windows.IDataObject data)
        {
            if (item == null)
                return;

            // Must be read before ResetHighlights hides the marker: a visible top marker means
            // drop above, otherwise below.
            var isTopbarVisible = item.IsTopbarVisible;
            ResetHighlights();

            if (data.GetDataPresent("ImportList"))
            {
                List<Importing.ViewModels.ImportItem> importItems = (List<Importing.ViewModels.ImportItem>)data.GetData("ImportList");
                ClearSelections();

                if (importItems != null && importItems.Count > 0)
                {
                    if (isTopbarVisible)
                        MoveCollectionAboveItem(importItems, item);
                    else
                        MoveCollectionBelowItem(importItems, item);

                    // Reset selections to new positions
                    ClearSelections();
                    // The dragged items are selected again at their new positions.
                    ForceSelectedItems(importItems);
                }
            }
        }

        /// <summary>
        /// Lets drop targets accept only lists built by ConfigureDrag.
        /// </summary>
        public static bool IsImportData(System.Windows.IDataObject data)
        {
            return (data != null && data.GetDataPresent("ImportList"));
        }

        /// <summary>
        /// Returns a copy, so callers can enumerate it while the selection changes.
        /// </summary>
        public static IEnumerable<Importing.ViewModels.ImportItem> GetSelectedItems()
        {
            var selections = new List<Importing.ViewModels.ImportItem>();
            selections.AddRange(_SelectedItems);
            return selections;
        }

        /// <summary>
        /// Restores the list from the session element ImportConfigurationItems. Flags, bins and
        /// items are read only when the element has child elements. Bins are matched by location
        /// id, unknown ids are skipped, and items whose file no longer exists are dropped. A
        /// background thread then reads media info and thumbnails for the restored items.
        /// </summary>
        static private void LoadContent()
        {
            var element = Components.UI.Config.SessionHandler.GetSessionHandler().GetXmlElement("ImportConfigurationItems");
            if (element != null && element.HasElements)
            {
                if (element.HasAttribute("ImportClipsToLocations"))
                {
                    AllowImportClipToLocations = element.GetValueFromAttribute<bool>("ImportClipsToLocations");
                }

                if (element.HasAttribute("ImportStillsToLocations"))
                {
                    AllowImportStillToLocations = element.GetValueFromAttribute<bool>("ImportStillsToLocations");
                }

                if (element.HasElement("clipbins"))
                {
                    var childs = element.Element("clipbins")?.Elements("bin");
                    if (childs != null)
                    {
                        foreach (var child in childs)
                        {
                            string location = null;
                            if (child.TryGetValueFromAttribute<string>("location", ref location) && !String.IsNullOrEmpty(location))
                            {
                                var item = AvailableClipBins.FirstOrDefault((item2) => item2.ID == location);
                                if (item != null)
                                    item.IsSelected = true;
                            }
                        }
                    }
                }

                if (element.HasElement("stillbins"))
                {
                    var childs = element.Element("stillbins")?.Elements("bin");
                    if (childs != null)
                    {
                        foreach (var child in childs)
                        {
                            string location = null;
                            if (child.TryGetValueFromAttribute<string>("location", ref location) && !String.IsNullOrEmpty(location))
                            {
                                var item = AvailableStillBins.FirstOrDefault((item2) => item2.ID == location);
                                if (item != null)
                                    item.IsSelected = true;
                            }
                        }
                    }
                }

                var importItems = element.Elements("item");
                List<XElement> xItemContents = importItems.ToList();
                if (xItemContents.Any())
                {
                    foreach (var itemContent in xItemContents)
                    {
                        if (itemContent == null)
                            continue;

                        var item = Importing.ViewModels.ImportItem.Create(itemContent);
                        if (item != null && !String.IsNullOrEmpty(item.FileLocation) && File.Exists(item.FileLocation))
                        {
                            _ImportItemCollection.Add(item);
                        }
                    }

                    // Captured so the worker thread can run the update actions synchronously on
                    // the thread that called LoadContent.
                    var dispatcher = Dispatcher.CurrentDispatcher;
                    var mediaUpdateAction = new Action<Importing.ViewModels.ImportItem, Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader>((importItem, contentReader) =>
                    {
                        var inPos = importItem.Inpoint;
                        var outPos = importItem.Outpoint;

                        importItem.IsClip = contentReader.IsClip;
                        importItem.Framerate = contentReader.Framerate;
                        importItem.IsProRes = contentReader.IsProRes;
                        importItem.HasAlpha = contentReader.HasAlpha;
                        importItem.FrameWidth = contentReader.Width;
                        importItem.FrameHeight = contentReader.Height;
                        importItem.FullDuration = contentReader.Duration;
                        importItem.IsTitleFieldInEdit = importItem.IsTitleFieldSelected = false;
                        importItem.IsCommentFieldInEdit = importItem.IsCommentFieldSelected = false;

                        // Same rule as in AddItems, but the IsClip test is inside the condition,
                        // so a non-clip always gets the full file length.
                        importItem.ClipDuration = (contentReader.IsClip && inPos <= outPos && outPos > 0) ? outPos - inPos : contentReader.Duration;
                    });
                    var contentUpdateAction = new Action<Importing.ViewModels.ImportItem, MediaContentReader>((importItem, contentReader) =>
                    {
                        if (contentReader != null && contentReader.ThumbnailSource != null)
                        {
                            importItem.FrameHeight = contentReader.Height;
                            importItem.FrameWidth = contentReader.Width;
                            importItem.Thumbnail = contentReader.ThumbnailSource.CloneCurrentValue();
                            contentReader.ReleaseResources();
                        }
                    });

                    // Two passes over a snapshot of the list: first media details for every item,
                    // then frame thumbnails for items not flagged IsProRes. Each pass stops early
                    // once IsExiting is set, and the list is saved at the end.
                    var thread = new Thread(() =>
                    {
                        var items = new List<Importing.ViewModels.ImportItem>();
                        items.AddRange(_ImportItemCollection);

                        foreach (var item in items)
                        {
                            Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader MediaReader = null;
                            Type ReaderType = null;

                            try
                            {
                                Assembly Resource = Assembly.LoadFrom($"{Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)}\\{FileReaderDllName}");
                                ReaderType = Resource.GetType("Processing.FileReader.Main.CLR.MediaInfoReader", false, true);
                            }
                            catch (Exception e)
                            {
                                ReaderType = null;
                            }

                            if (ReaderType != null)
                            {
                                MediaReader = (Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader)Activator.CreateInstance(ReaderType, item.FileLocation, true);
                            }

                            if (MediaReader != null)
                            {
                                MediaReader.ProcessCompleted += (s, e) =>
                                {
                                    Importing.ViewModels.ImportItem importItem = item;
                                    Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader contentReader = s as Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader;

                                    if (contentReader != null)
                                        dispatcher.Invoke(mediaUpdateAction, importItem, contentReader);
                                };

                                // Will create an Asynchronous thread to receive file info; this is required because of "Player freeze" bug,
                                // when trying to load Proxy RES_HDRT episodic files
                                MediaReader.Process();

                                if (MediaReader.IsAudio)
                                {
                                    // Using thumbnail generator
                                    item.Thumbnail = Framework.UI.ThumbnailGenerator.GenerateThumbnail_DontUseMe_Legacy(item.FileLocation, 196);
                                    mediaUpdateAction(item, MediaReader);
                                }
                            }

                            if (IsExiting)
                                break;
                        }

                        // The second pass uses the IsProRes flag set during the first pass.
                        foreach (var item in items)
                        {
                            if (!item.IsProRes)
                            {
                                var content = new MediaContentReader(item.FileLocation);

                                content.UpdateCurrentFrame((float)item.Frameposition);
                                content.SetThumbnail(item.Frameposition);

                                dispatcher.Invoke(contentUpdateAction, item, content);
                            }

                            if (IsExiting)
                                break;
                        }

                        SaveContent();
                    });
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole element each time: the two flags, a clipbins and a stillbins element
        /// listing only the selected bins by location, and one serialized element per item. A bin
        /// wrapper is written, possibly empty, whenever its list has any bins. The item list is
        /// copied first because other threads may change it.
        /// </summary>
        static private void SaveContent()
        {
            XElement element = new XElement(
                    "ImportConfigurationItems",
                    new XAttribute("ImportClipsToLocations", AllowImportClipToLocations.ToString().ToLower()),
                    new XAttribute("ImportStillsToLocations", AllowImportStillToLocations.ToString().ToLower())
                );

            if (_AvailableClipBins.Count > 0)
            {
                var xBins = new XElement("clipbins");
                foreach (var item in _AvailableClipBins)
                {
                    if (item.IsSelected)
                        xBins.Add(new XElement("bin", new XAttribute("location", item.ID)));
                }
                element.Add(xBins);
            }
            if (_AvailableStillBins.Count > 0)
            {
                var xBins = new XElement("stillbins");
                foreach (var item in _AvailableStillBins)
                {
                    if (item.IsSelected)
                        xBins.Add(new XElement("bin", new XAttribute("location", item.ID)));
                }
                element.Add(xBins);
            }

            var items = new List<Importing.ViewModels.ImportItem>();
            items.AddRange(_ImportItemCollection);
            foreach (var item in items)
            {
                element.Add(item.Serialize());
            }

            Components.UI.Config.SessionHandler.GetSessionHandler().SetXmlElement(element, true);
        }

        /// <summary>
        /// If the anchor is deselected, it moves to the last remaining entry in the selection
        /// collection, or null.
        /// </summary>
        static private void RemoveItemSelection(Importing.ViewModels.ImportItem item)
        {
            _SelectedItems.Remove(item);
            item.IsSelected = false;

            if (LastSelectedItem == item)
                LastSelectedItem = _SelectedItems.LastOrDefault();
        }

        /// <summary>
        /// Adds without duplicates and leaves the anchor unchanged.
        /// </summary>
        static private void ForceItemSelection(Importing.ViewModels.ImportItem item)
        {
            if (!_SelectedItems.Contains(item))
            {
                _SelectedItems.Add(item);
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Deselects Complete items at once, then removes them and saves on g_Dispatcher, waiting
        /// for that to finish. Nothing is saved when no item is complete. Called from Initialize
        /// and after each processed item.
        /// </summary>
        static private void RemoveCompletedItems()
        {
            var items = new List<Importing.ViewModels.ImportItem>();
            items.AddRange(_ImportItemCollection.Where((item) => item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete));
            items.ForEach((item) =>
            {
                _SelectedItems.Remove(item);
                item.IsSelected = false;

                if (LastSelectedItem == item)
                    LastSelectedItem = _SelectedItems.LastOrDefault();
            });

            if (items.Count > 0)
            {
                g_Dispatcher.Invoke(() =>
                {
                    foreach (var item in items)
                    {
                        _ImportItemCollection.Remove(item);
                    }
                    SaveContent();
                });
            }
        }

        #region Processing Methods

        /// <summary>
        /// Sequential loop. Each pass snapshots the list on g_Dispatcher, takes the first item that
        /// is not Complete, Failed or Queued, imports it, removes completed items and fires bin
        /// shortcuts. It ends when no such item remains or importing is switched off.
        /// </summary>
        static private void ProcessingThreadFunction()
        {
            if (IsThreadProcessRunning) return; // Only want one thread running
            if (gShortcuts == null) gShortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();

            var timer = new System.Diagnostics.Stopwatch();
            var freq = System.Diagnostics.Stopwatch.Frequency;
            float timecode = 0;

            WriteToLog("Starting Sequential Importer", timecode);
            timer.Start();

            // Start main processing thread
            IsThreadProcessRunning = true;
            Importing.ViewModels.ImportItem processItem = null;
            do
            {
                processItem = g_Dispatcher.Invoke(() => _ImportItemCollection.ToList()).Where((item) => item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete
                && item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed
                && item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Queued).FirstOrDefault();

                if (processItem != null && _IsImporting)
                {
                    var item = processItem;

                    WriteToLog($"Starting item '{item.Title}'", (float)timer.ElapsedTicks / freq);
                    // The same as IsAudio, or not IsClip, or an IsSHQ clip not set to ClipAsStill
                    // that has companion files. Audio and stills are copied as they are, and an
                    // IsSHQ clip is copied together with its companions. Every other clip is
                    // transcoded.
                    var copyDirectly = !(!item.IsAudio && item.IsClip) || (item.IsSHQ && !item.ClipAsStill && item.AdditionalFiles.Count > 0);
                    if (copyDirectly)
                    {
                        try
                        {
                            var importType = item.IsAudio ? ShortcutType.Audio : (!item.IsClip) ? ShortcutType.Still : ShortcutType.Clip;

                            // Obtain the correct import folder
                            var exportLocation = Path.GetFullPath(String.Format("{0}{1}", GetImportDirectory(importType), Path.GetFileName(item.FileLocation)));

                            // Check if import would overwrite any existing copy
                            exportLocation = CreateAutoIncrementedFile(exportLocation);

                            // Perform the file copy
                            int AdditionalItemCount = item.AdditionalFiles.Count;
                            var mainExportName = Path.GetFileName(exportLocation);
                            // For items flagged IsSHQ the main copy reports only half of the
                            // progress and leaves the item unfinished, so the companion copies can
                            // complete it.
                            PerformFileCopy(item.FileLocation, exportLocation, item, item.IsSHQ); // We want to track progress on copy
                            if (item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed)
                            {
                                foreach (var extFileLocation in item.AdditionalFiles)
                                {
                                    // Need local copies of these properties, to ensure lambda closure doesn't modify it during copy operation e.g.
                                    double FileProgress = 0;
                                    // Example: main file take.mxf saved as take (1).mxf with
                                    // companion take.mxf.001. The part of the companion's name
                                    // past the original main name, .001, is added to the saved
                                    // main name, giving take (1).mxf.001.
                                    int CurrentIndex = item.AdditionalFiles.IndexOf(extFileLocation);
                                    // Obtain the correct import folder
                                    exportLocation = Path.GetFullPath(String.Format("{0}{1}{2}", GetImportDirectory(importType), mainExportName, Path.GetFileName(extFileLocation).Substring(Path.GetFileName(item.FileLocation).Length)));

                                    // The callback overload reports 0 only when a copy fails or is
                                    // cancelled, because zero-percent progress events are skipped.
                                    // A 0 therefore marks the item Failed and stops the remaining
                                    // companions.
                                    PerformFileCopy(extFileLocation, exportLocation, progress =>
                                    {
                                        FileProgress = progress;
                                        item.Progress = (50 + (CurrentIndex * 100.0 / AdditionalItemCount)) + (progress / AdditionalItemCount);

                                        if (FileProgress == 0)
                                            item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed;
                                    });

                                    if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed)
                                        break;
                                }

                                item.IsProcessing = false;

                                if (item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed)
                                    item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete;
                            }
                        }
                        catch
                        {
                            // If our import fails at any copy operation, swallow the exception
                            // Important any failure to copy wont pop "Transcode failed!" messages to the user
                            item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed;
                        }
                    }
                    else // Clip, or clip as still
                    {
                        // We need to force the extension to change to "mov", this should result
                        // in a transcode which defaults the file with an AlphaChannel, so
                        // it can still be used as a clip in either workflow
                        var exportLocation = Path.GetFullPath(String.Format("{0}{1}.mov", GetImportDirectory(ShortcutType.Clip), Path.GetFileNameWithoutExtension(item.FileLocation)));

                        // Check if import would overwrite any existing copy
                        exportLocation = CreateAutoIncrementedFile(exportLocation);

                        // Perform the import/transcode operation
                        if (item.FileLocation.ToLower() == exportLocation.ToLower())
                        {
                            // A target equal to the source, ignoring case, means no transcode runs
                            // and the item is marked done at 100.
                            item.Progress = 100;
                            item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete;
                        }
                        else
                            PerformTranscoding(item.FileLocation, exportLocation, item, System.Diagnostics.ProcessPriorityClass.BelowNormal);
                    }

                    // The item is removed before its shortcuts fire; the local reference still
                    // holds its state and ImportLocation.
                    RemoveCompletedItems(); // Clean up any completed items

                    WriteToLog($"Finished item '{item.Title}'", (float)timer.ElapsedTicks / freq);

                    // Check transcode/copy against auto import locations
                    var isClip = item.IsClip;
                    var location = item.ImportLocation;

                    // Note - location could be different for BIN_HotStills, since we might want to insert completed
                    // stills into HotStills as well as the currently active bin
                    if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete && isClip && AllowImportClipToLocations)
                    {
                        foreach (var bin in _AvailableClipBins)
                        {
                            if (bin.IsSelected)
                            {
                                // Each selected bin gets a shortcut named after its id plus
                                // _add_clips, carrying the imported path; bin id 4 gives
                                // 4_add_clips. Still bins use the same suffix.
                                string shortcutName = String.Format("{0}_add_clips", bin.ID);
                                Components.UI.Shortcuts.ShortcutEventArgs args = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);
                                TriggerShortcut(shortcutName, args);
                            }
                        }
                    }
                    else if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete && !isClip && AllowImportStillToLocations)
                    {
                        foreach (var bin in _AvailableStillBins)
                        {
                            if (bin.IsSelected)
                            {
                                string shortcutName = String.Format("{0}_add_clips", bin.ID);
                                Components.UI.Shortcuts.ShortcutEventArgs args = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);
                                TriggerShortcut(shortcutName, args);
                            }
                        }
                    }
                }
            } while (_IsImporting && processItem != null);
            IsThreadProcessRunning = false;
            float elapsed = (float)timer.ElapsedTicks / freq;
            WriteToLog(string.Format("Finished Sequential Processing in {0:0.00} seconds", elapsed), elapsed);
            timer.Stop();
        }

        /// <summary>
        /// Parallel loop used by both Begin methods. Each pass adds new pending items to itemList,
        /// starts tasks until TotalParallelProcesses are running, and waits for any task to end. It
        /// then drops entries whose item has left Queued. The loop ends when no task is running
        /// after a pass or importing is switched off.
        /// </summary>
        static private void FastProcessingThreadFunction()
        {
            if (IsThreadProcessRunning) return; // Only want one thread running
            if (gShortcuts == null) gShortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();

            var timer = new System.Diagnostics.Stopwatch();
            var freq = System.Diagnostics.Stopwatch.Frequency;
            float timecode = 0;

            WriteToLog("Starting Parallel Importer", timecode);
            timer.Start();
            IsThreadProcessRunning = true;

            var taskList = new List<Task>();
            var itemList = new List<Importing.ViewModels.ImportItem>();
            var processItems = new List<KeyValuePair<Importing.ViewModels.ImportItem, Task>>();

            do
            {
                // Ready list of processing items
                var count = itemList.Count;
                // The snapshot is taken on g_Dispatcher, so the list is not read while that thread
                // changes it.
                foreach (var item in g_Dispatcher.Invoke(() => _ImportItemCollection.ToList()))
                {
                    if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete ||
                     item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed ||
                     item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Queued)
                        continue;

                    if (!itemList.Contains(item))
                        itemList.Add(item);
                }

                WriteToLog(String.Format("Build Parallel {0} Tasks", itemList.Count - count), (float)timer.ElapsedTicks / freq);

                // Process items additively up to the parallel process count
                foreach (var processItem in itemList)
                {
                    // Stops starting tasks once the limit is reached; the remaining items wait for
                    // a later pass.
                    if (processItems.Count >= TotalParallelProcesses)
                        break;

                    // We do not want to accidentally restart this process
                    if (processItem.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Queued)
                        continue;

                    // Marked Queued before its task starts, so later snapshots skip it and the
                    // cleanup below keeps its entry until the task changes the state.
                    processItem.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Queued;

                    // Create the Action<ImportItem> function once
                    if (ImportAction == null)
                    {
                        // Built once and kept in a static field, so the routine keeps using the
                        // stopwatch of the first run for its log times.
                        ImportAction = (item) =>
                        {
                        item.IsProcessing = true;
                        WriteToLog($"Starting item '{item.Title}'", (float)timer.ElapsedTicks / freq);

                            // Same copy-or-transcode choice as the sequential loop, but here the
                            // bin shortcuts fire inside each branch, before completed items are
                            // removed.
                            var copyDirectly = !(!item.IsAudio && item.IsClip) || (item.IsSHQ && !item.ClipAsStill && item.AdditionalFiles.Count > 0);
                            if (copyDirectly)
                            {
                                try
                                {
                                var importType = item.IsAudio ? ShortcutType.Audio : (!item.IsClip) ? ShortcutType.Still : ShortcutType.Clip;

                                // Obtain the correct import folder
                                var exportLocation = Path.GetFullPath(String.Format("{0}{1}", GetImportDirectory(importType), Path.GetFileName(item.FileLocation)));

                                // Check if import would overwrite any existing copy
                                exportLocation = CreateAutoIncrementedFile(exportLocation);

                                // Perform the file copy
                                int AdditionalItemCount = item.AdditionalFiles.Count;
                                var mainExportName = Path.GetFileName(exportLocation);
                                PerformFileCopy(item.FileLocation, exportLocation, item, item.IsSHQ); // We want to track progress on copy
                                if (item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed)
                                    {
                                        foreach (var extFileLocation in item.AdditionalFiles)
                                        {
                                        // Need local copies of these properties, to ensure lambda closure doesn't modify it during copy operation e.g.
                                        double FileProgress = 0;
                                            int CurrentIndex = item.AdditionalFiles.IndexOf(extFileLocation);
                                        // Obtain the correct import folder
                                        exportLocation = Path.GetFullPath(String.Format("{0}{1}{2}", GetImportDirectory(importType), mainExportName, Path.GetFileName(extFileLocation).Substring(Path.GetFileName(item.FileLocation).Length)));

                                            PerformFileCopy(extFileLocation, exportLocation, progress =>
                                            {
                                                FileProgress = progress;
                                                item.Progress = (50 + (CurrentIndex * 100.0 / AdditionalItemCount)) + (progress / AdditionalItemCount);

                                                if (FileProgress == 0)
                                                    item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed;
                                            });

                                            if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed)
                                                break;
                                        }

                                    item.IsProcessing = false;

                                    if (item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed)
                                            item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete;
                                    }
                                }
                                catch
                                {
                                // If our import fails at any copy operation, swallow the exception
                                // Important any failure to copy wont pop "Transcode failed!" messages to the user
                                item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed;
                                }

                                // Check transcode/copy against auto import locations
                            if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete)
                                {
                                var isClip = item.IsClip;
                                var location = item.ImportLocation;

                                // Note - location could be different for BIN_HotStills, since we might want to insert completed
                                // stills into HotStills as well as the currently active bin
                                if (isClip && AllowImportClipToLocations)
                                    {
                                        foreach (var bin in _AvailableClipBins)
                                        {
                                            if (bin.IsSelected)
                                            {
                                                string shortcutName = String.Format("{0}_add_clips", bin.ID);
                                            Components.UI.Shortcuts.ShortcutEventArgs args = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);
                                                TriggerShortcut(shortcutName, args);
                                            }
                                        }
                                    }
                                else if (!isClip && AllowImportStillToLocations)
                                    {
                                        foreach (var bin in _AvailableStillBins)
                                        {
                                            if (bin.IsSelected)
                                            {
                                                string shortcutName = String.Format("{0}_add_clips", bin.ID);
                                            Components.UI.Shortcuts.ShortcutEventArgs args = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);
                                                TriggerShortcut(shortcutName, args);
                                            }
                                        }
                                    }
                                }

                                RemoveCompletedItems(); // Clean up any completed items

                                WriteToLog($"Finished item '{item.Title}'", (float)timer.ElapsedTicks / freq);
                            }
                            else
                            {
                            // Reached only for non-audio clips, so the clip directory is used.
                            // ClipAsStill switches the target extension from mov to png. The
                            // transcoder priority below follows the parallel count.
                            string fileExt = ((item.IsClip && !item.ClipAsStill) ? "mov" : "png");

                            // Obtain the correct import folder
                            var exportLocation = Path.GetFullPath(String.Format("{0}{1}.{2}", GetImportDirectory(item.IsClip ? ShortcutType.Clip : ShortcutType.Still), Path.GetFileNameWithoutExtension(item.FileLocation), fileExt));

                            // Check if import would overwrite any existing copy
                            exportLocation = CreateAutoIncrementedFile(exportLocation);

                            // Perform the import/transcode operation
                            if (item.FileLocation.ToLower() == exportLocation.ToLower())
                                {
                                    item.Progress = 100;
                                    item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete;
                                }
                            else
                                    PerformTranscoding(item.FileLocation, exportLocation, item, (TotalParallelProcesses == 1) ? System.Diagnostics.ProcessPriorityClass.BelowNormal : System.Diagnostics.ProcessPriorityClass.AboveNormal);

                            if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete)
                                {
                                var isClip = item.IsClip;
                                var location = item.ImportLocation;

                                // Note - location could be different for BIN_HotStills, since we might want to insert completed
                                // stills into HotStills as well as the currently active bin
                                if (isClip && AllowImportClipToLocations)
                                    {
                                        foreach (var bin in _AvailableClipBins)
                                        {
                                            if (bin.IsSelected)
                                            {
                                                string shortcutName = String.Format("{0}_add_clips", bin.ID);
                                            Components.UI.Shortcuts.ShortcutEventArgs args = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);
                                                TriggerShortcut(shortcutName, args);
                                            }
                                        }
                                    }
                                else if (!isClip && AllowImportStillToLocations)
                                    {
                                        foreach (var bin in _AvailableStillBins)
                                        {
                                            if (bin.IsSelected)
                                            {
                                                string shortcutName = String.Format("{0}_add_clips", bin.ID);
                                            Components.UI.Shortcuts.ShortcutEventArgs args = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);
                                                TriggerShortcut(shortcutName, args);
                                            }
                                        }
                                    }
                                }

                                RemoveCompletedItems(); // Clean up any completed items

                                WriteToLog($"Finshed item '{item.Title}'", (float)timer.ElapsedTicks / freq);
                            }
                        };
                    }

                    // Create task for processing item
                    var newTask = Task.Factory.StartNew(() => ImportAction(processItem), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);

                    // Kept in taskList for WaitAny and in processItems so a finished task can be
                    // matched to its item. The tasks use LongRunning because each blocks for a
                    // whole copy or transcode. They have no cancellation token, so only
                    // _IsImporting stops them.
                    taskList.Add(newTask);
                    processItems.Add(new KeyValuePair<Importing.ViewModels.ImportItem, Task>(processItem, newTask));
                }

                // No more tasks to do
                if (taskList.Count == 0)
                {
                    // No task was started or still running, so nothing is left to process.
                    break;
                }

                // Wait for first task to free itself
                Task.WaitAny(taskList.ToArray());

                // Remove completed tasks
                for (int i = (processItems.Count - 1); i >= 0; i--)
                {
                    // Runs after WaitAny returns. processItems is walked backwards so RemoveAt
                    // keeps the remaining indexes valid. An entry is dropped once its item has
                    // left Queued, which frees a slot for the next pass.
                    var oldItem = processItems[i].Key;
                    var oldTask = processItems[i].Value;

                    if (oldItem.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Queued)
                    {
                        taskList.Remove(oldTask);
                        itemList.Remove(oldItem);
                        processItems.RemoveAt(i);
                    }
                }
            } while (_IsImporting);
            IsThreadProcessRunning = false;
            float elapsed = (float)timer.ElapsedTicks / freq;
            WriteToLog(string.Format("Finished Parallel Processing in {0:0.00} seconds", elapsed), elapsed);
            timer.Stop();
        }

        /// <summary>
        /// Copies one file and blocks until the copier reports completion; an existing target is
        /// deleted first. Progress is passed on at most about every 0.167 seconds, skipping zero
        /// percentages. On completion the callback gets 100 for success, or 0 for failure or
        /// cancellation. Clearing _IsImporting sets the copier's cancel flag on its next progress
        /// event.
        /// </summary>
        static private void PerformFileCopy(string inputFileLocation, string exportLocation, Action<double> ProgressUpdateCallback)
        {
            if (File.Exists(exportLocation))
                File.Delete(exportLocation);

            //Perform long task while running..
            var resetEvent = new ManualResetEvent(false);
            var fileCopy = new Robocopy();

            var timer = new System.Diagnostics.Stopwatch();
            var freq = System.Diagnostics.Stopwatch.Frequency;
            // The stopwatch has not started yet, so this is 0 and the first progress event after
            // about 0.167 seconds is passed on.
            var lastUpdate = (float)timer.ElapsedTicks;

            fileCopy.CopyProgress += (object sender, FileCopy.CopyProgressEventArgs args) =>
            {
                if (!_IsImporting)
                {
                    fileCopy.pbCancel = 1;
                }
                else if (((float)timer.ElapsedTicks / freq) >= (lastUpdate + 0.167))
                {
                    if (args.percentage != 0)
                        ProgressUpdateCallback((double)args.percentage);

                    lastUpdate = (float)timer.ElapsedTicks / freq;
                }
            };

            fileCopy.FileCopyCompleted += new FileCopy.FileCopyCompletedEventHandler((sender, args) =>
           {
               if (!_IsImporting || !args.Successful)
                   ProgressUpdateCallback(0);
               else
                   ProgressUpdateCallback(100);
               resetEvent.Set();
           });

            timer.Start();
            fileCopy.CopyFile(inputFileLocation, exportLocation); //begin copy
            resetEvent.WaitOne();

            timer.Stop();
        }

        /// <summary>
        /// Copies an item's file, blocks until done, and writes progress and state straight to the
        /// item. Failure marks it Failed and posts a warning. Cancellation marks it Cancelled and
        /// deletes the partial target.
        /// </summary>
        static private void PerformFileCopy(string inputFileLocation, string exportLocation, Importing.ViewModels.ImportItem importItem, bool multipleSteps = false)
        {
            var item = importItem; // Copy to local closure variable

            if (File.Exists(exportLocation))
                File.Delete(exportLocation);

            //Perform long task while running..
            var resetEvent = new ManualResetEvent(false);
            var fileCopy = new Robocopy();
            // With multipleSteps, progress is halved, so 80 percent copied shows 40. On success
            // the item stays unfinished at 50 with ImportLocation set, ready for the companion
            // copies.
            var halfProgress = multipleSteps;

            var timer = new System.Diagnostics.Stopwatch();
            var freq = System.Diagnostics.Stopwatch.Frequency;
            var lastUpdate = (float)timer.ElapsedTicks;

            fileCopy.CopyProgress += (object sender, FileCopy.CopyProgressEventArgs args) =>
            {
                if (!_IsImporting)
                {
                    fileCopy.pbCancel = 1;
                }
                else if (((float)timer.ElapsedTicks / freq) >= (lastUpdate + 0.167))
                {
                    // Progress is written at most about every 0.167 seconds.
                    item.Progress = (float)args.percentage * ((!halfProgress) ? 1 : 0.5);
                    lastUpdate = (float)timer.ElapsedTicks / freq;
                }
            };

            fileCopy.FileCopyCompleted += new FileCopy.FileCopyCompletedEventHandler((sender, args) =>
            {
                if (!_IsImporting || !args.Successful)
                {
                    item.Progress = 0;
                    item.State = (_IsImporting) ? Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed : Components.UI.Services.Interfaces.Entities.ImportProcessingState.Cancelled;

                    if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Cancelled)
                    {
                        try
                        {
                            File.Delete(exportLocation);
                        }
                        catch { }
                    }
                    else
                        Components.UI.Config.NotificationSystem.Instance.AddMessage("Unable to copy file to target location", Components.UI.Config.PriorityLevel.Warning);
                }
                else
                {
                    item.Progress = 100 * ((!halfProgress) ? 1 : 0.5);
                    item.ImportLocation = exportLocation;
                    if (!halfProgress)
                    {
                        item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete;
                        item.IsProcessing = false;
                    }
                }

                resetEvent.Set();
            });

            timer.Start();
            fileCopy.CopyFile(item.FileLocation, exportLocation); //begin copy
            resetEvent.WaitOne();

            timer.Stop();
        }

        // Perform the transcoding task for the supplied item
        static private void PerformTranscoding(string inputFileLocation, string exportLocation, Importing.ViewModels.ImportItem importItem, System.Diagnostics.ProcessPriorityClass priority = System.Diagnostics.ProcessPriorityClass.BelowNormal)
        {
            // Blocks until the transcoder returns. Success sets 100, ImportLocation and Complete.
            // Failure sets 0 and marks the item Failed while importing, or Cancelled after a stop.
            // IsProcessing is cleared in every case.
            var item = importItem; // Copy to local closure variable
            var transcoder = new Transcoder(item.IsProRes);

            string parameters = $"\"{item.FileLocation}\" \"{exportLocation}\"";
            item.IsProcessing = true;

            // -pipe_reader is added only for clips not flagged IsSHQ.
            if (!importItem.IsSHQ && importItem.IsClip) 
                parameters += " -pipe_reader";

            var timer = new System.Diagnostics.Stopwatch();
            var freq = System.Diagnostics.Stopwatch.Frequency;
            var lastUpdate = (float)timer.ElapsedTicks;

            // Perform the import task
            timer.Start();
            bool result = transcoder.Start(parameters, progress =>
            {
                if (((float)timer.ElapsedTicks / freq) >= (lastUpdate + 0.167f))
                {
                    item.Progress = progress;
                    lastUpdate = (float)timer.ElapsedTicks / freq;
                }

                // Checked on every progress report, so a stop takes effect at the next report.
                if (!_IsImporting)
                    transcoder.Stop();
            }, priority);

            // Check if failed, cancelled or complete
            if (!result)
            {
                // Failure and cancellation are told apart only by _IsImporting at this moment.
                item.Progress = 0;
                item.State = (_IsImporting) ? Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed : Components.UI.Services.Interfaces.Entities.ImportProcessingState.Cancelled;

                // If we cancelled for some reason, make sure to delete
                // the unfinished file so we never see it in any bins
                if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Cancelled)
                {
                    try
                    {
                        File.Delete(exportLocation);
                    }
                    catch { }
                }
            }
            else
            {
                item.Progress = 100;
                item.ImportLocation = exportLocation;
                item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Complete;
            }
            item.IsProcessing = false;
            timer.Stop();
        }

        #endregion

        #region Utility Functions

        /// <summary>
        /// Finds a free name in the target folder, creating the folder if needed, and reserves that
        /// name with an empty file while the lock is held.
        /// </summary>
        static private string CreateAutoIncrementedFile(string baseFilename)
        {
            var filename = baseFilename;
            lock (FileLockSyncContext)
            {
                // Ensure output directory exists
                string directory = System.IO.Path.GetDirectoryName(baseFilename);
                if (!System.IO.Directory.Exists(directory))
                    System.IO.Directory.CreateDirectory(directory);

                // Check if import would overwrite any existing copy
                bool anyFilesExist = false;
                int postfix = 0;

                try
                {
                    string[] existingFiles = null;
                    var baseFilenameNoExt = Path.GetFileNameWithoutExtension(baseFilename);
                    var baseFilenameExt = Path.GetExtension(baseFilename);
                    // Example: for clip.mov with clip.mov and clip (1).mov already present,
                    // postfix 0 and 1 both find a match and postfix 2 finds none, so the result is
                    // clip (2).mov in the same folder. If the folder scan throws, the base name is
                    // used.
                    string autoIncrementingFilenameMatchers = "{0} ({1}){2}";

                    do
                    {
                        // Perform the check
                        if (postfix == 0)
                            existingFiles = Directory.GetFiles(directory, Path.GetFileName(baseFilename));
                        else
                            existingFiles = Directory.GetFiles(directory, String.Format(autoIncrementingFilenameMatchers, baseFilenameNoExt, postfix, baseFilenameExt));

                        // A match at the current postfix makes the loop try the next number.
                        anyFilesExist = existingFiles.Length != 0;

                        // If nothing matches modify the target filename if required
                        if (!anyFilesExist)
                        {
                            if (postfix == 0)
                                filename = baseFilename;
                            else
                                filename = Path.Combine(directory, String.Format(autoIncrementingFilenameMatchers, baseFilenameNoExt, postfix, baseFilenameExt));
                        }
                        postfix++;
                    } while (anyFilesExist);
                }
                catch
                {
                    // Failed to find any existing files (BAD), ignore and use original file location
                    filename = baseFilename;
                }

                // Create an empty file to bypass other possible race conditions
                if (!File.Exists(filename))
                {
                    // Created inside the lock, so a parallel task looking for a name sees it as
                    // taken. PerformFileCopy deletes this placeholder before copying.
                    File.Create(filename).Dispose();
                }
            }
            return filename;
        }

        static private void WriteToLog(string message, float timeCode)
        {
        }

        /// <summary>
        /// Queues the shortcut and makes sure the drain loop is running; it does not wait for the
        /// shortcut to fire.
        /// </summary>
        static private void TriggerShortcut(string shortcutName, Components.UI.Shortcuts.ShortcutEventArgs shortcutEvent)
        {
            _ShortcutTriggers.Add(new KeyValuePair<string, Components.UI.Shortcuts.ShortcutEventArgs>(shortcutName, shortcutEvent));
            lock (ShortcutSyncObject)
            {
                ProcessShortcuts();
            }
        }

        /// <summary>
        /// Starts one long-running drain loop the first time it is called. The loop keeps polling
        /// the queue, waiting up to 150 ms on each attempt.
        /// </summary>
        static private void ProcessShortcuts()
        {
            if (IsShortcutTriggerRunning)
                return;

            IsShortcutTriggerRunning = true;
            Task.Factory.StartNew(() =>
            {
                KeyValuePair<string, Components.UI.Shortcuts.ShortcutEventArgs> ShortcutHolder = default(KeyValuePair<string, Components.UI.Shortcuts.ShortcutEventArgs>);
                // Drain queued shortcuts on a background thread
                while (true)
                {
                    // Find any shortcuts which need processing
                    if (_ShortcutTriggers.TryTake(out ShortcutHolder, 150))
                    {
                        // Perform async handler dispatch for each valid shortcut map
                        Task.Run(() => gShortcuts.TriggerShortcut(ShortcutHolder.Key, ShortcutHolder.Value, false)).ConfigureAwait(false);
                        // Spaces fired shortcuts 200 ms apart; each one is fired on the thread
                        // pool without waiting for it.
                        Thread.Sleep(200);
                    }
                }
            }, TaskCreationOptions.LongRunning).ConfigureAwait(false);
        }

        /// <summary>
        /// Deselects the item first, removes it under RemovalSyncContext, and returns whether it
        /// was in the list.
        /// </summary>
        static private bool RemoveItem(Importing.ViewModels.ImportItem item)
        {
            var result = false;

            RemoveItemSelection(item);

            lock (RemovalSyncContext)
            {
                result = _ImportItemCollection.Remove(item);
            }

            return result;
        }

        /// <summary>
        /// One cancellation source is added by each AddItems call. The bag is disposed and set to
        /// null on session exit.
        /// </summary>
        static ConcurrentBag<CancellationTokenSource> _TokenSource { get; set; }
        /// <summary>
        /// One entry per item with a failed read: retryItem is null after the first failure and the
        /// item itself after later ones. triedUpconvertAccelerating marks the final attempt.
        /// </summary>
        static List<(Importing.ViewModels.ImportItem retryItem, Importing.ViewModels.ImportItem originalItem, bool triedUpconvertAccelerating)> RetryImportItems { get; set; }

        #endregion
    }
}
