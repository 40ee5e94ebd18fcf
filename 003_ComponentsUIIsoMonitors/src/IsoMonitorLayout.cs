/*
 * Shows one monitor tile and writes the choices made on it into its IsoMonitorData: the
 * right-click menu, double clicks, SetSource, SetImage and output changes all end up there, and
 * source names go through SelectSource, which maps a name to source, index, bus and type. A data
 * change of mode, image path or scope, or one with no property name, calls UpdateView, which shows
 * the still image over the engine preview and creates or drops the menu's scopes window. Picking
 * an output raises OutputsChanged; ProcessOutputChanged then takes over what that output carries.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using ColumnType = Components.UI.Switcher.Interfaces.Constants.ColumnType;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// One monitor tile: its picture, its image, and its right-click menu. What the menu chooses is
    /// written into the tile's IsoMonitorData.
    /// </summary>
    public class IsoMonitorLayout : UserControl
    {
        /// <summary>The engine's names of the buses an output can follow.</summary>
        public const string MePreviewBusString = "me_preview";
        /// <summary>
        /// "me_follow" is also the name SelectSource maps to IsoBus.Me1Follow, as "me_preview" is
        /// for Me1Preview.
        /// </summary>
        public const string MeFollowBusString = "me_follow";
        public const string WebFollowBusString = "web_follow";

        /// <summary>
        /// A change of data moves the tile's listener and the menu to the new data; see
        /// OnIsoMonitorDataChanged.
        /// </summary>
        public static readonly DependencyProperty IsoMonitorDataProperty =
            DependencyProperty.Register("IsoMonitorData", typeof(IsoMonitorData), typeof(IsoMonitorLayout), new PropertyMetadata(null, OnIsoMonitorDataChanged));

        public static readonly DependencyProperty IsAdjustingTrackingProperty =
            DependencyProperty.Register("IsAdjustingTracking", typeof(bool), typeof(IsoMonitorLayout), new PropertyMetadata(false));

        public static readonly DependencyProperty IsAdjustingHotspotsProperty =
            DependencyProperty.Register("IsAdjustingHotspots", typeof(bool), typeof(IsoMonitorLayout), new PropertyMetadata(false));

        private readonly IsoContextMenu m_Menu;
        /// <summary>
        /// Collapsed until UpdateView finds Image mode with an existing file.
        /// </summary>
        private readonly Image m_Image = new Image { Visibility = Visibility.Collapsed };

        public IsoMonitorLayout()
        {
            OpenGLPreview = new OpenGLPreview();
            var grid = new Grid();
            grid.Children.Add(OpenGLPreview);
            // Added after the preview, so the image draws on top of it in the same grid cell.
            grid.Children.Add(m_Image);
            Content = grid;

            // The menu gets a back link to the tile; its data is set in OnIsoMonitorDataChanged.
            m_Menu = new IsoContextMenu { IsoParent = this };
            m_Menu.SourceSelected += OnSourceSelected;
            m_Menu.ScopesChanged += OnScopesChanged;
            m_Menu.RequestPreviewRefresh += (s, e) => UpdateView();
            // False: a menu item opened the settings, so no click is still in progress.
            m_Menu.RequestOpenConfig += (s, e) => RequestConfig?.Invoke(this, new RequestIsoConfigArgs(false));
            ContextMenu = m_Menu;

            Loaded += OnLoaded;
        }

        /// <summary>Raised when the tile starts to show an output and needs the outputs' sources.</summary>
        public event EventHandler OutputsChanged;

        /// <summary>Raised when the tile asks for its source's input settings.</summary>
        public event EventHandler<RequestIsoConfigArgs> RequestConfig;

        /// <summary>Raised when a tile showing LivePanel buttons asks for their editor.</summary>
        public event EventHandler RequestLivePanelConfig;

        public IsoMonitorData IsoMonitorData
        {
            get { return (IsoMonitorData)GetValue(IsoMonitorDataProperty); }
            set { SetValue(IsoMonitorDataProperty, value); }
        }

        public bool IsAdjustingTracking
        {
            get { return (bool)GetValue(IsAdjustingTrackingProperty); }
            set { SetValue(IsAdjustingTrackingProperty, value); }
        }

        public bool IsAdjustingHotspots
        {
            get { return (bool)GetValue(IsAdjustingHotspotsProperty); }
            set { SetValue(IsAdjustingHotspotsProperty, value); }
        }

        /// <summary>The engine's picture of the tile.</summary>
        public OpenGLPreview OpenGLPreview { get; }

        public int IsoSourceIndex => IsoMonitorData?.IsoSourceIndex ?? -1;

        public int SwitcherIoIndex => IsoMonitorData?.SwitcherIoIndex ?? -1;

        /// <summary>
        /// An output's source changed. A tile showing that output takes over what the output
        /// carries: its switcher column, or the bus it follows.
        /// </summary>
        public void ProcessOutputChanged(int outputIndex, Source videoSource)
        {
            IsoMonitorData data = IsoMonitorData;
            // Only a tile showing this very output reacts; an update for output index 1 matches
            // data stored from "output2".
            if (data == null || videoSource == null || data.IsoSource != IsoSource.Output || data.IsoSourceIndex != outputIndex)
                return;
            if (videoSource.Column != null)
            {
                // A column-backed output fills the switcher column and clears the bus, so the tile
                // follows a fixed column.
                data.SwitcherIoIndex = videoSource.Column.ColumnIndex;
                data.IsoType = ToIsoType(videoSource.Column.Type);
                data.BusFollowing = IsoBus.None;
                return;
            }
            // Without a column the tile follows a bus: for "program" or "program_clean" the Clean
            // flag alone picks ProgramClean or Program.
            data.IsoType = IsoType.Other;
            if (videoSource.InternalName == "program" || videoSource.InternalName == "program_clean")
                data.BusFollowing = videoSource.Clean ? IsoBus.ProgramClean : IsoBus.Program;
            else if (videoSource.InternalName == "preview")
                data.BusFollowing = IsoBus.Preview;
            else
                data.BusFollowing = IsoBus.None;
        }

        /// <summary>Shows the source on the tile: a switcher column, a bus or an output.</summary>
        public void SetSource(Source source)
        {
            if (IsoMonitorData == null || source == null)
                return;
            // A column is chosen by its Id; program with Clean set becomes "program_clean", and a
            // null name becomes the empty one, which matches none of SelectSource's named cases.
            if (source.Column != null)
                SelectSource(IsoMonitorData, source.Column.Id);
            else
                SelectSource(IsoMonitorData, source.InternalName == "program" && source.Clean ? "program_clean" : source.InternalName ?? "");
            UpdateView();
        }

        /// <summary>Shows a still image on the tile.</summary>
        public void SetImage(string path)
        {
            if (IsoMonitorData == null)
                return;
            // The path is stored before the mode, so when the mode change triggers UpdateView the
            // new file is already in place.
            IsoMonitorData.ImagePath = path;
            IsoMonitorData.IsoMode = IsoMode.Image;
            UpdateView();
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (IsoMonitorData == null)
                return;
            // The double click's mouse-up is still to come when the settings open.
            if (IsoMonitorData.IsIsoMonitorMacroButtons)
                RequestLivePanelConfig?.Invoke(this, EventArgs.Empty);
            else
                RequestConfig?.Invoke(this, new RequestIsoConfigArgs(true));
            // Handled keeps the double click from also reaching the tile's parents.
            e.Handled = true;
        }

        /// <summary>
        /// The window hosting the tile hears of it once, and then feeds it the outputs' sources.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires each time the tile enters a visual tree, so unsubscribing limits
            // OnPreviewLoaded to the first load.
            Loaded -= OnLoaded;
            (Window.GetWindow(this) as I_PreviewHandler)?.OnPreviewLoaded(this, EventArgs.Empty);
        }

        private static void OnIsoMonitorDataChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var layout = (IsoMonitorLayout)o;
            // The old data must lose this tile's handler, or its later changes would still update
            // this tile.
            if (e.OldValue is IsoMonitorData oldData)
                oldData.PropertyChanged -= layout.OnDataPropertyChanged;
            if (e.NewValue is IsoMonitorData newData)
                newData.PropertyChanged += layout.OnDataPropertyChanged;
            // The menu reads and writes the same data object as the tile.
            layout.m_Menu.IsoMonitorData = e.NewValue as IsoMonitorData;
            layout.UpdateView();
        }

        private void OnDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only mode, image path and scope type change what UpdateView shows; a null or empty
            // name, as ClearData sends, means everything changed.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(IsoMonitorData.IsoMode) ||
                e.PropertyName == nameof(IsoMonitorData.ImagePath) || e.PropertyName == nameof(IsoMonitorData.ScopeType))
                UpdateView();
        }

        private void UpdateView()
        {
            IsoMonitorData data = IsoMonitorData;
            // An image shows only in Image mode with an existing file; File.Exists is false for a
            // null path, so a cleared ImagePath hides it.
            bool isImage = data != null && data.IsoMode == IsoMode.Image && System.IO.File.Exists(data.ImagePath);
            m_Image.Source = isImage ? new BitmapImage(new Uri(data.ImagePath)) : null;
            m_Image.Visibility = isImage ? Visibility.Visible : Visibility.Collapsed;
            // A scopes window is created once a scope type is set and reused while it stays set;
            // ScopeType.None drops it.
            if (data != null && data.ScopeType != ScopeType.None)
                m_Menu.CurrentScopesWindow = m_Menu.CurrentScopesWindow ?? new ScopesWindow();
            else
                m_Menu.CurrentScopesWindow = null;
        }

        private void OnScopesChanged(object sender, ScopeDataChangedEventArgs e)
        {
            // Colour choices made while no scope is shown are dropped, not kept for later.
            if (m_Menu.CurrentScopesWindow == null)
                return;
            // Outside single-colour mode the window's Color is left as it was.
            m_Menu.CurrentScopesWindow.ShowSourceVideoColors = !e.IsSingleColor;
            if (e.IsSingleColor)
                m_Menu.CurrentScopesWindow.Color = new ScopesWindow.ScopeColor(e.Color);
        }

        /// <summary>
        /// Writes the menu's choice into the tile's data. Options the menu already stored (image
        /// path, PTZ pane, timecode, thumbnail, LivePanel presets) only need the view updated.
        /// </summary>
        private void OnSourceSelected(object sender, IsoSourceChangedEventArgs e)
        {
            IsoMonitorData data = IsoMonitorData;
            string name = e.InternalName;
            if (data == null || string.IsNullOrEmpty(name))
                return;

            if (name.StartsWith("scope_"))
            {
                // E.g. "scope_program" stores "program" as the scopes source; the tile's own
                // source stays.
                data.CurrentScopesSource = name.Substring("scope_".Length);
            }
            else if (name == "image")
            {
                data.IsoMode = IsoMode.Image;
            }
            else if (name == "clock")
            {
                data.IsoMode = IsoMode.Clock;
            }
            else if (name == "isomonitor_macro_buttons_enabled" || name.StartsWith("ptz_presets_") ||
                     name.StartsWith("full_timecode_") || name.StartsWith("full_thumbnail_"))
            {
                // already stored by the menu
            }
            else
            {
                // Any other name is taken as a bus, output, crosspoint, colour group or column
                // name.
                SelectSource(data, name);
            }
            // Runs for every accepted name, covering options whose data the menu already wrote.
            UpdateView();
        }

        private void SelectSource(IsoMonitorData data, string name)
        {
            IsoSource source = IsoSource.Switcher;
            IsoBus bus = IsoBus.None;
            int index = -1;
            // All digits of the name, minus one, give a zero-based index: "output2" gives 1,
            // "crosspoint12" gives 11; no digits, or too many for an int, give -1.
            int digits = int.TryParse(new string(name.Where(char.IsDigit).ToArray()), out int number) ? number - 1 : -1;
            // Program and preview are switcher columns too; the tile keeps its column otherwise.
            Column column = ColumnList.GetColumnList().GetColumnByName(name);

            // Named buses win over a column of the same name, but that column still sets
            // SwitcherIoIndex below.
            if (name == "program") { source = IsoSource.Program; bus = IsoBus.Program; }
            else if (name == "program_clean") { source = IsoSource.ProgramClean; bus = IsoBus.ProgramClean; }
            else if (name == "preview") { source = IsoSource.Preview; bus = IsoBus.Preview; }
            else if (name == "me_preview") { source = IsoSource.MEPreview; bus = IsoBus.Me1Preview; }
            else if (name == "me_follow") { source = IsoSource.MEFollow; bus = IsoBus.Me1Follow; }
            else if (name.StartsWith("output")) { source = IsoSource.Output; index = digits; }
            else if (name.StartsWith("crosspoint")) { source = IsoSource.Crosspoint; index = digits; }
            else if (name.StartsWith("#") && Enum.TryParse(name.Substring(1), true, out IsoColorGroup group))
            {
                // "#red" or "#Red" parses case-insensitively to IsoColorGroup.Red, index 0; the
                // bus is then parsed from the group's exact name, which IsoBus shares.
                source = IsoSource.ColorGroup;
                index = (int)group;
                Enum.TryParse(group.ToString(), out bus);
            }
            else if (column != null)
            {
                // A plain column keeps source Switcher, with the column's position as the index.
                index = column.ColumnIndex;
            }
            else
            {
                // Unknown names leave the data untouched and raise nothing.
                return;
            }

            // A source choice turns the tile back to switcher mode and clears the image and the
            // LivePanel buttons.
            data.IsoMode = IsoMode.Switcher;
            data.ImagePath = null;
            data.IsIsoMonitorMacroButtons = false;
            data.IsoSource = source;
            data.IsoSourceIndex = index;
            data.BusFollowing = bus;
            if (column != null)
                data.SwitcherIoIndex = column.ColumnIndex;
            // Source stays Switcher only in the column branch, so column is set whenever its Type
            // is read here.
            data.IsoType = source == IsoSource.Switcher ? ToIsoType(column.Type) : IsoType.Other;

            // Raised after the data is stored, so a handler calling ProcessOutputChanged finds the
            // output index already matching.
            if (source == IsoSource.Output)
                OutputsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only four column types get their own IsoType; media players become DDR and every other
        /// type Other.
        /// </summary>
        private static IsoType ToIsoType(ColumnType type)
        {
            switch (type)
            {
                case ColumnType.Input: return IsoType.Input;
                case ColumnType.MediaPlayer: return IsoType.DDR;
                case ColumnType.MixEffect: return IsoType.MixeffEffect;
                case ColumnType.FrameBuffer: return IsoType.FrameBuffer;
                default: return IsoType.Other;
            }
        }
    }
}
