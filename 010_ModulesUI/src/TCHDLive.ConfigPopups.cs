/*
 * Opens and positions the popups of this window and routes monitor and column requests into them.
 * Output-config and live-panel requests compute an absolute screen point beside the requesting
 * element and clamp it into the working area of that element's display. The config panel is filled
 * from a Column and its auto-color, external-input and DDR delay data before its popup opens, and
 * the DDR delay is written back to the session when it closes. Grab requests become a "grab_still"
 * shortcut naming the source, output rows are forwarded to an OpenGLPreview as a source type and
 * index, and the macro process is started again each time it exits.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Styles;
using Components.UI.DDR;
using Components.UI.IsoMonitors;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Modules.UI.OutputConfig;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Application = System.Windows.Application;
using Point = System.Windows.Point;
using Constants = Components.UI.Switcher.Interfaces.Constants;

namespace Modules.UI
{
    public partial class TCHDLive
    {

        #region Outputs
        /// <summary>
        /// Turns the video source chosen for an output row into the output index, source type and
        /// source index that the preview expects. A null row, a row with no OutputIndex, or a row
        /// with no resolvable source is ignored. The name tests ignore case because InternalName is
        /// lowercased before each comparison.
        /// </summary>
        private void ProcessOutputsForOpenGlPreview(OutputConfig.OutputConfigRow row, OpenGLPreview oglp)
        {
            if (row != null)
            {
                if (row.OutputIndex.HasValue)
                {
                    Source videoSource = TheOutputConfigPanel.GetVideoSource(row);
                    if (videoSource == null)
                        return;

                    // Hardware outputs are matched by prefix, so any name starting with "output"
                    // lands here before the program and preview checks.
                    if (videoSource.InternalName.ToLower().StartsWith("output"))
                    {
                        int outputIndex;
                        // All digits in the name are joined, parsed and decremented to a
                        // zero-based index: "output3" gives 2 and "output12" gives 11. A name with
                        // no digits fails TryParse and leaves 0, so the index sent is -1.
                        string outputIndexS = new string(videoSource.InternalName.ToCharArray().Where(c => Char.IsDigit(c)).ToArray());
                        Int32.TryParse(outputIndexS, out outputIndex);
                        outputIndex--;
                        oglp.ProcessOutputChanged(row.OutputIndex.Value, OpenGLPreview.VideoSourceHwOutput, outputIndex);
                    }
                    else if (videoSource.InternalName.ToLower().Equals("program") || videoSource.InternalName.ToLower().Equals("program_clean"))
                    {
                        // Both program names share this branch. The source's Clean flag, not the
                        // name, picks the clean or the normal type, and the index is always 0.
                        int videoSourceType = videoSource.Clean ? OpenGLPreview.VideoSourceClean : OpenGLPreview.VideoSourceOutput;
                        int videoSourceIndex = 0;
                        oglp.ProcessOutputChanged(row.OutputIndex.Value, videoSourceType, videoSourceIndex);
                    }
                    else if (videoSource.InternalName.ToLower().Equals("preview"))
                    {
                        int videoSourceType = OpenGLPreview.VideoSourceSimulated;
                        // In the designer the column list is not read and index 0 is used. At run
                        // time the index is the switcher input number of the column named
                        // "PREVIEW".
                        int videoSourceIndex = DesignerProperties.GetIsInDesignMode(this) ? 0 : m_ColumnList.GetColumnByName("PREVIEW").SwitcherInputNumber.Value;
                        oglp.ProcessOutputChanged(row.OutputIndex.Value, videoSourceType, videoSourceIndex);
                    }
                    else if (videoSource.InternalName.ToLower().Equals("me_preview"))
                    {
                        int videoSourceType = OpenGLPreview.VideoSourceSimulated;
                        int videoSourceIndex = DesignerProperties.GetIsInDesignMode(this) ? 0 : m_ColumnList.GetColumnByName("ME_PREVIEW").SwitcherInputNumber.Value;
                        oglp.ProcessOutputChanged(row.OutputIndex.Value, videoSourceType, videoSourceIndex);
                    }
                    else if (videoSource.InternalName.ToLower().Equals("me_program"))
                    {
                        int videoSourceType = OpenGLPreview.VideoSourceSimulated;
                        // The "me_program" source reads the column named "ME_FOLLOW".
                        int videoSourceIndex = DesignerProperties.GetIsInDesignMode(this) ? 0 : m_ColumnList.GetColumnByName("ME_FOLLOW").SwitcherInputNumber.Value;
                        oglp.ProcessOutputChanged(row.OutputIndex.Value, videoSourceType, videoSourceIndex);
                    }
                    else
                    {
                        // Any other name is treated as a column id. If no column has that id,
                        // nothing is sent for this row.
                        Column column = m_ColumnList.GetColumnById(videoSource.InternalName);
                        if (column != null)
                        {
                            int videoSourceType = 0;
                            // The source type is a raw number passed through as given: 6 for
                            // columns whose switcher type is HD and 5 for all others. The column's
                            // switcher input number is the index.
                            if (column.SwitcherType == Constants.SwitcherType.HD)
                            {
                                videoSourceType = 6;
                            }
                            else
                            {
                                videoSourceType = 5;
                            }
                            int videoSourceIndex = column.SwitcherInputNumber.Value;
                            oglp.ProcessOutputChanged(row.OutputIndex.Value, videoSourceType, videoSourceIndex);
                        }
                    }
                }
            }
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Keeps the macro process running. Each time it exits, its handler is detached and a new
        /// process is started with this same method attached, so the cycle repeats on every exit. A
        /// sender that is not a Process is ignored.
        /// </summary>
        private void OnMacroApplicationExited(object sender, EventArgs e)
        {
            if (sender is Process)
            {
                Process theProcess = (Process)sender;
                // Detaching from the exited process first stops its subscription from lingering
                // across restarts.
                theProcess.Exited -= OnMacroApplicationExited;
                // The start runs on a named background thread, so it does not block the code that
                // raised Exited and does not keep the application alive at shutdown.
                new Thread(() =>
                {
                    // The process gets no window, no error dialog and no shell. UseShellExecute
                    // has to be false for RedirectStandardError to be allowed.
                    var startInfo = new ProcessStartInfo
                    {
                        CreateNoWindow = true,
                        ErrorDialog = false,
                        FileName = "Application.Macros.exe",
                        RedirectStandardError = true,
                        UseShellExecute = false,
                        WorkingDirectory = Environment.CurrentDirectory
                    };

                    Process process = new Process();
                    process.Exited += OnMacroApplicationExited;
                    process.StartInfo = startInfo;
                    // Exited is only raised when EnableRaisingEvents is set.
                    process.EnableRaisingEvents = true;
                    process.Start();
                })
                { Name = "UI.OnMacroApplicationExited", IsBackground = true }.Start();
            }
        }
        #endregion
        #region OutputConfig

        /// <summary>
        /// Opens the output configuration popup at an absolute screen point next to the element
        /// that asked for it, keeping it inside the working area of the display that element is on.
        /// </summary>
        private void OnRequestOutputConfig(object sender, EventArgs e)
        {
            // Measuring with unbounded size fills DesiredSize before the popup is shown, so the
            // size checks below use the panel's natural size.
            TheOutputConfigPanel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            FrameworkElement target = sender as FrameworkElement;
            if (target == null) return;
            Window targetWindow = sender as Window;
            var p0 = new Point();
            // For a window sender the anchor is that window's top-right corner. For any other
            // element it is the element's top-left offset within the main window, and the method
            // returns when there is no application or main window.
            if (target is Window)
            {
                Window w = target as Window;
                if (w == null) return;
                p0 = new Point(w.Left + w.Width, w.Top);
            }
            else
            {
                if (Application.Current == null) return;
                var mw = Application.Current.MainWindow;
                if (mw == null) return;
                GeneralTransform childTransform = target.TransformToAncestor(mw);
                p0 = childTransform.Transform(new Point(0, 0));
            }
            // The display is chosen from the requester's own screen position, so the edges come
            // from the monitor the request came from.
            var outputControlPosition = target.PointToScreen(new Point(0, 0));
            var display = DisplayManager.GetDisplayFromPoint(outputControlPosition);
            double rightScreenEdge = display.WorkingArea.Left + display.WorkingArea.Width;
            double bottomScreenEdge = display.WorkingArea.Top + display.WorkingArea.Height;
            double leftScreenEdge = display.WorkingArea.Left;
            double topScreenEdge = display.WorkingArea.Top;

            // The default spot is just below the requester, offset by this window's Left and Top.
            // Window senders add no height.
            double left = p0.X + this.Left;
            double top = p0.Y + this.Top + ((target is Window) ? 0 : target.ActualHeight);
            // If the panel would run past the bottom edge, it moves beside the requester instead.
            // It goes to the left when its width fits before the left edge, otherwise to the
            // right, and its top lines up with the requester's top.
            if (top + TheOutputConfigPanel.DesiredSize.Height > bottomScreenEdge)
            {
                if (p0.X + this.Left - TheOutputConfigPanel.DesiredSize.Width >= leftScreenEdge)
                {
                    left = p0.X + this.Left - TheOutputConfigPanel.DesiredSize.Width;
                }
                else
                {
                    left = p0.X + this.Left + target.ActualWidth;
                }
                top = p0.Y + this.Top;
            }

            // Clamps the point into the working area. Max runs after Min, so when the panel is
            // larger than the area the left and top edges win. Example: bottom edge 1080, panel
            // height 400, requested top 930 gives min(680, 930) = 680.
            left = Math.Min(rightScreenEdge - TheOutputConfigPanel.DesiredSize.Width, left);
            top = Math.Min(bottomScreenEdge - TheOutputConfigPanel.DesiredSize.Height, top);
            left = Math.Max(leftScreenEdge, left);
            top = Math.Max(topScreenEdge, top);

            TheOutputConfigPopup.Placement = PlacementMode.Absolute;
            TheOutputConfigPopup.PlacementRectangle = new Rect(left, top, 0, 0);
            TheOutputConfigPopup.IsOpen = true;
            // Removing before adding keeps exactly one Closed handler however often the popup is
            // reopened.
            TheOutputConfigPopup.Closed -= FocusTriCasterWindowOnPopupClose;
            TheOutputConfigPopup.Closed += FocusTriCasterWindowOnPopupClose;
        }

        /// <summary>
        /// Places the live panel popup with the same anchor, flip and clamp steps as
        /// OnRequestOutputConfig, measured against TheOutputConfigPanel's desired size. Before
        /// opening, it syncs the editor with the requesting monitor's preset.
        /// </summary>
        private void OnRequestLivePanelConfig(object sender, EventArgs e)
        {
            TheOutputConfigPanel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            FrameworkElement target = sender as FrameworkElement;
            if (target == null) return;
            Window targetWindow = sender as Window;
            var p0 = new Point();
            if (target is Window)
            {
                Window w = target as Window;
                if (w == null) return;
                p0 = new Point(w.Left + w.Width, w.Top);
            }
            else
            {
                if (Application.Current == null) return;
                var mw = Application.Current.MainWindow;
                if (mw == null) return;
                GeneralTransform childTransform = target.TransformToAncestor(mw);
                p0 = childTransform.Transform(new Point(0, 0));
            }
            var outputControlPosition = target.PointToScreen(new Point(0, 0));
            var display = DisplayManager.GetDisplayFromPoint(outputControlPosition);
            double rightScreenEdge = display.WorkingArea.Left + display.WorkingArea.Width;
            double bottomScreenEdge = display.WorkingArea.Top + display.WorkingArea.Height;
            double leftScreenEdge = display.WorkingArea.Left;
            double topScreenEdge = display.WorkingArea.Top;

            double left = p0.X + this.Left;
            double top = p0.Y + this.Top + ((target is Window) ? 0 : target.ActualHeight);
            if (top + TheOutputConfigPanel.DesiredSize.Height > bottomScreenEdge)
            {
                if (p0.X + this.Left - TheOutputConfigPanel.DesiredSize.Width >= leftScreenEdge)
                {
                    left = p0.X + this.Left - TheOutputConfigPanel.DesiredSize.Width;
                }
                else
                {
                    left = p0.X + this.Left + target.ActualWidth;
                }
                top = p0.Y + this.Top;
            }

            left = Math.Min(rightScreenEdge - TheOutputConfigPanel.DesiredSize.Width, left);
            top = Math.Min(bottomScreenEdge - TheOutputConfigPanel.DesiredSize.Height, top);
            left = Math.Max(leftScreenEdge, left);
            top = Math.Max(topScreenEdge, top);

            TheLivePanelPopup.Placement = PlacementMode.Absolute;
            TheLivePanelPopup.PlacementRectangle = new Rect(left, top, 0, 0);
            // Only an IsoMonitorLayout sender with monitor data carries a preset selection. Other
            // senders open the popup with whatever the editor already holds.
            if (sender is IsoMonitorLayout)
            {
                var isoLayout = sender as IsoMonitorLayout;
                if (isoLayout != null)
                {
                    if (isoLayout.IsoMonitorData != null)
                    {
                        Trace.WriteLine(isoLayout.IsoMonitorData.LivePanelPresetSelection, "PRESET SELECTION");
                        // The monitor's saved preset index becomes both the editor's current
                        // selection and the active preset of the shared live panel data, so the
                        // two agree when the popup appears.
                        TheLivePanelEditor.CurrentPresetSelectionIndex = isoLayout.IsoMonitorData.LivePanelPresetSelection;
                        IsoMonitorData.TheLivePanelData.SetActivePreset(TheLivePanelEditor.CurrentPresetSelectionIndex);
                        // The shared data is handed to the editor only while the editor has none.
                        // IgnoreUpdating is set to true for the assignment and cleared afterwards.
                        if (TheLivePanelEditor.TheLivePanelData == null)
                        {
                            IsoMonitorData.TheLivePanelData.IgnoreUpdating = true;
                            TheLivePanelEditor.TheLivePanelData = IsoMonitorData.TheLivePanelData;
                            IsoMonitorData.TheLivePanelData.IgnoreUpdating = false;
                        }
                    }
                }
            }
            TheLivePanelPopup.IsOpen = true;
            TheLivePanelPopup.Closed -= FocusTriCasterWindowOnPopupClose;
            TheLivePanelPopup.Closed += FocusTriCasterWindowOnPopupClose;
        }

        #endregion
        #region selectorbar

        /// <summary>
        /// Opens the selector bar popup near the bottom of the display that contains screen point
        /// (300, 300). Left is half the right edge minus half the popup's ActualWidth: a right edge
        /// of 1920 and a width of 400 give 960 - 200 = 760. Top is the bottom edge minus the
        /// popup's height.
        /// </summary>
        private void SetupSelectorBar()
        {

            TheSelectorBarPopup.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Framework.UI.Graphics.Display display = DisplayManager.GetDisplayFromPoint(new System.Drawing.Point(300, 300));

            double rightScreenEdge = display.WorkingArea.Left + display.WorkingArea.Width;
            double bottomScreenEdge = display.WorkingArea.Top + display.WorkingArea.Height;
            double leftScreenEdge = display.WorkingArea.Left;
            double topScreenEdge = display.WorkingArea.Top;
            double panelWidth = this.TheSelectorBarPopup.ActualWidth / 2;
            double panelHeight = this.TheSelectorBarPopup.ActualHeight;
            double left = (rightScreenEdge / 2) - panelWidth;
            double top = bottomScreenEdge - panelHeight;

            TheSelectorBarPopup.Placement = PlacementMode.Absolute;
            TheSelectorBarPopup.PlacementRectangle = new Rect(left, top, 0, 0);
            TheSelectorBarPopup.IsOpen = true;
            TheSelectorBarPopup.Closed -= FocusTriCasterWindowOnPopupClose;
            TheSelectorBarPopup.Closed += FocusTriCasterWindowOnPopupClose;
        }
        #endregion
        #region Config Panel
        /// <summary>
        /// Only frame buffer columns open the input config from this request. A null column or any
        /// other type is ignored.
        /// </summary>
        private void OnRequestBufferConfig(object sender, RequestConfigArgs e)
        {
            if (e.Column == null) return;
            if (e.Column.Type != ColumnType.FrameBuffer) return;
            OpenInputConfig(e.Column, sender as FrameworkElement);
        }
        /// <summary>
        /// Turns a grab request from a monitor into a "grab_still" shortcut whose "sources" value
        /// names what to capture, then triggers it. The tests run in order, so the followed bus
        /// beats the monitor type, and the output and input fallbacks come last.
        /// </summary>
        private void OnRequestGrab(object sender, GrabArgs e)
        {
            IsoMonitorLayout iso = sender as IsoMonitorLayout;
            if (iso == null) return;

            ShortcutEventArgs args = new ShortcutEventArgs { ShortcutName = "grab_still" };

            // what source do we want?
            if (iso.IsoMonitorData.BusFollowing == IsoBus.Program)
            {
                args.SetValue("sources", "program");
            }
            else if (iso.IsoMonitorData.BusFollowing == IsoBus.Preview)
            {
                args.SetValue("sources", "preview");
            }
            else if (iso.IsoMonitorData.IsoType == IsoType.AnyPlayer || iso.IsoMonitorData.IsoType == IsoType.DDR)
            {
                // determine ddr number
                Column ddrColumn = ColumnList.GetColumnList().GetColumn(iso.SwitcherIoIndex);
                // A DDR is numbered by its 1-based position among all columns of its type, ordered
                // by ColumnIndex: the second such column gives "ddr2". If the column is not found,
                // no "sources" value is set.
                var list = ddrColumn == null ? new List<Column>() : ColumnList.GetColumnList(ddrColumn.Type).OrderBy(x => x.ColumnIndex).ToList();
                if (ddrColumn != null && list.Contains(ddrColumn))
                    args.SetValue("sources", "ddr" + (list.IndexOf(ddrColumn) + 1).ToString());
            }
            else if (iso.IsoMonitorData.IsoType == IsoType.FrameBuffer)
            {
                // Frame buffers use the same 1-based ordering, so the lowest-indexed frame buffer
                // column gives "framebuffer1".
                var fbList = ColumnList.GetColumnList().GetColumnByType(ColumnType.FrameBuffer).OrderBy(x => x.ColumnIndex).ToList();
                Column fbColumn = ColumnList.GetColumnList().GetColumn(iso.SwitcherIoIndex);
                if (fbColumn != null && fbList.Contains(fbColumn))
                    args.SetValue("sources", "framebuffer" + (fbList.IndexOf(fbColumn) + 1).ToString());
            }
            else if (iso.IsoMonitorData.IsoType == IsoType.MixeffEffect)
            {
                Column fbColumn = ColumnList.GetColumnList().GetColumn(iso.SwitcherIoIndex);
                if (fbColumn != null)
                {
                    int number;
                    // The number is the column Id with its first character removed: an Id such as
                    // "M2" gives "me2". If the rest of the Id is not an integer, "sources" stays
                    // unset.
                    if (Int32.TryParse(fbColumn.Id.Remove(0, 1), out number))
                        args.SetValue("sources", "me" + number);
                }
            }
            else if (iso.IsoMonitorData.IsoSource == IsoSource.Output)    //clicked one of the output buttons
            {
                // Outputs are numbered from IsoSourceIndex and inputs from SwitcherIoIndex, both
                // 1-based: index 0 becomes "output1" or "input1".
                args.SetValue("sources", "output" + (iso.IsoSourceIndex + 1).ToString());
            }
            else
            {
                args.SetValue("sources", "input" + (iso.SwitcherIoIndex + 1).ToString());
            }

            // "addto" is written only when the request asks not to add, so otherwise the shortcut
            // receives no such value.
            if (e.IsDontAddToRequested) args.SetValue("addto", false);

            // send the request
            Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
        }
        /// <summary>
        /// Opens the config panel for the column behind the clicked monitor after binding two of
        /// the monitor's properties to the panel. If no column matches SwitcherIoIndex, the column
        /// is null and OpenConfigPanel returns without opening.
        /// </summary>
        private void OnRequestConfig(object sender, RequestIsoConfigArgs e)
        {
            IsoMonitorLayout iso = sender as IsoMonitorLayout;
            if (iso == null) return;

            Column column = Components.UI.Switcher.Switcher.TheColumnList.GetColumn(iso.SwitcherIoIndex);

            // set tracking value filters on tracking slider & hotspots window
            Binding trackbinding = new Binding("IsAdjustingTracking");
            trackbinding.Source = this.TheConfigPanel.TrackerControl;
            trackbinding.Mode = BindingMode.TwoWay;
            // The TwoWay bindings let the tracker and hotspot controls report their adjusting
            // state to the monitor and let the monitor set it back. They are set on every request,
            // replacing the monitor's previous binding.
            iso.SetBinding(IsoMonitorLayout.IsAdjustingTrackingProperty, trackbinding);

            Binding hotsbinding = new Binding("IsAdjustingHotspots");
            hotsbinding.Source = this.TheConfigPanel.HotSpotsControl;
            hotsbinding.Mode = BindingMode.TwoWay;
            iso.SetBinding(IsoMonitorLayout.IsAdjustingHotspotsProperty, hotsbinding);

            // open config panel
            this.OpenConfigPanel(sender as FrameworkElement, column, e.EatFirstMouseUp);
        }
        private void OpenInputConfig(Column col, FrameworkElement target)
        {
            OpenConfigPanel(target, col, false);
        }
        /// <summary>
        /// Fills the shared config panel from a column and opens its popup. Columns whose type is
        /// not in the map, or that have no switcher input number, return before the panel is
        /// touched.
        /// </summary>
        private void OpenConfigPanel(FrameworkElement target, Column col, bool eatFirstMouseUp)
        {
            // Maps column types to the monitor type the panel shows. MediaPlayer and ME both map
            // to DDR, and MACRO and MaskLuminance both map to Output.
            Dictionary<ColumnType, IsoType> map = new Dictionary<ColumnType, IsoType>
            {
                {ColumnType.Input, IsoType.Input},
                {ColumnType.SIMPLE, IsoType.Simple},
                {ColumnType.MediaPlayer, IsoType.DDR},
                {ColumnType.ME, IsoType.DDR},            // they are sharing media player for DDRs and ME effects for the time being (no time)
                {ColumnType.MixEffect, IsoType.MixeffEffect},
                {ColumnType.FrameBuffer, IsoType.FrameBuffer},
                {ColumnType.MACRO, IsoType.Output},
                {ColumnType.MaskLuminance, IsoType.Output}
            };

            if (col == null || !map.ContainsKey(col.Type)) return;
            if (col == null || col.ColumnIndex < -1) return;

            Point p;
            if (col.SwitcherInputNumber == null) return;
            TheConfigPanel.SwitcherAlphaMatteText = String.Empty;
            if (eatFirstMouseUp) TheConfigPanel.EatAMouseUp();
            // The alpha text was cleared above, so an earlier column's text never carries over.
            // The switcher input number indexes the external source controller list, and a number
            // outside the list leaves the panel with no controller.
            if (col.SwitcherInputNumber >= 0 && col.SwitcherInputNumber < m_ExtInputVideoSourceControllerList.Count)
            {
                TheConfigPanel.ExternalInputSourceController = m_ExtInputVideoSourceControllerList[col.SwitcherInputNumber.Value];

                // When the controller acts as alpha, the text names the column just before this
                // one, using the localized format string. The first column, at index 0, gets no
                // text.
                if (TheConfigPanel.ExternalInputSourceController.HasActAsAlpha)
                {
                    int index = this.m_ColumnList.IndexOf(col);
                    if (index > 0 && index < this.m_ColumnList.Count)
                    {
                        string value = this.m_ColumnList[index - 1].CustomLongName;
                        string format = LocalizedString.GetStringResource("InputConfigPanel_Alpha_FormatString");
                        TheConfigPanel.SwitcherAlphaMatteText = string.Format(format, value);
                    }
                }
            }
            else
            {
                TheConfigPanel.ExternalInputSourceController = null;
            }
            TheConfigPanel.Column = col;
            if (map.ContainsKey(col.Type))
                TheConfigPanel.IsoType = map[col.Type];
            else
                TheConfigPanel.IsoType = IsoType.Full;
            TheConfigPanel.SwitcherIoName = col.Id;
            TheConfigPanel.SwitcherIoIndex = col.ColumnIndex;
            TheConfigPanel.SwitcherPhysicalInputNumber = col.SwitcherInputNumber.Value;
            TheConfigPanel.Input = col.Input;
            // Auto-color configs are indexed by ColumnIndex with a bounds check, so a negative or
            // too-large index gives null. The B config and the positioning are reset on every
            // open.
            TheConfigPanel.InputAutoColorConfig = (col.ColumnIndex >= 0 && col.ColumnIndex < ColumnList.AutoColorConfig.InputConfigs.Count) ? ColumnList.AutoColorConfig.InputConfigs[col.ColumnIndex] : null;
            TheConfigPanel.InputAutoColorConfigB = null;
            TheConfigPanel.Positioning = null;

            // Media players take their A and B configs from the DdrSourceA and DdrSourceB indexes,
            // and an index past the end of the config list gives null. A null or negative index
            // leaves A at its ColumnIndex value and B at null.
            if (col.Type == ColumnType.MediaPlayer)
            {
                //Get DDR A Input Color Property Stuff
                if (col.DdrSourceA != null && col.DdrSourceA >= 0)
                    TheConfigPanel.InputAutoColorConfig = col.DdrSourceA.Value < ColumnList.AutoColorConfig.InputConfigs.Count && col.DdrSourceA >= 0 ? ColumnList.AutoColorConfig.InputConfigs[col.DdrSourceA.Value] : null;

                //Get DDR B Input Color Property Stuff
                if (col.DdrSourceB != null && col.DdrSourceB >= 0)
                    TheConfigPanel.InputAutoColorConfigB = col.DdrSourceB.Value < ColumnList.AutoColorConfig.InputConfigs.Count && col.DdrSourceB >= 0 ? ColumnList.AutoColorConfig.InputConfigs[col.DdrSourceB.Value] : null;


                // Takes the DDR objects from the lower tab pane. The list is empty when the pane
                // or its list is missing, and an empty list skips the slider hookup.
                List<DDR> tempDdrList = m_LowerTabPane == null || m_LowerTabPane.DdrList == null ? new List<DDR>() : m_LowerTabPane.DdrList.Select(x => x.Ddr).ToList();

                //Set Visual delay value & Event handler to help the user identify when they are changing the value
                if (TheConfigPanel.Column.SwitcherInputNumber != null && TheConfigPanel.Column.SwitcherInputNumber < tempDdrList.Count)
                {
                    // The DDR is matched by a Name equal to the column Id. With no match, the
                    // slider handler is not attached on this open.
                    int foundIndex = tempDdrList.FindIndex(rdd => rdd.Name.Equals(TheConfigPanel.Column.Id));

                    if (foundIndex != -1)
                    {
                        var currentRocketDdr = tempDdrList[foundIndex];

                        // The handler is created once and kept in a field, so the remove-then-add
                        // below finds the same delegate. It keeps the DDR list of the call that
                        // created it. On each change it walks up from the slider to its
                        // ConfigPanel, finds the DDR named by that panel's column Id and sends the
                        // slider value to that DDR's model.
                        if (ddrDelaySliderHandler == null)
                            ddrDelaySliderHandler = (s, e) =>
                            {

                                ControlsHelper.FindSpecificParentIncludingSelfAndDoAction<ConfigPanel>((TextSlider)s, theConfigPanel =>
                                {
                                    int delayIndex = tempDdrList.FindIndex(rdd => rdd.Name.Equals(theConfigPanel.Column.Id));
                                    if (delayIndex != -1)
                                    {
                                        var ddr = tempDdrList[delayIndex];
                                        if (ddr.Model != null && e != null)
                                        {
                                            ddr.Model.NLESendVideoDelay(e.TextSliderValue);
                                        }
                                    }
                                });

                            };
                        // Removing before adding keeps a single subscription across repeated
                        // openings.
                        TheConfigPanel.DDRDelaySlider.ValueChanged -= ddrDelaySliderHandler;
                        TheConfigPanel.DDRDelaySlider.ValueChanged += ddrDelaySliderHandler;
                    }
                }

                // The delay is read from the session under section "DdrVideoDelay" and key Id +
                // "VideoDelay", the same pair written when the popup closes. It is assigned only
                // when it parses and differs from the current value.
                string valueKey = col.Id + "VideoDelay";
                string savedValue = SessionHandler.GetSessionHandler().GetAttribute("DdrVideoDelay", valueKey).ToLower();
                if (double.TryParse(savedValue, out double valueAsDouble) && TheConfigPanel.DDRVideoDelay != valueAsDouble)
                {
                    TheConfigPanel.DDRVideoDelay = valueAsDouble;
                }
            }
            else if (col.Type != ColumnType.MaskLuminance)
            {
                TheConfigPanel.InputAutoColorConfig = (col.ColumnIndex >= 0 && col.ColumnIndex < ColumnList.AutoColorConfig.InputConfigs.Count) ? ColumnList.AutoColorConfig.InputConfigs[col.ColumnIndex] : null;
            }

            // Refreshes the auto-color state for the column just set, before the panel is placed.
            UpdateConfigPanelAutocolor(null, EventArgs.Empty);
            // With a target, the panel goes to the target's left. Without one it is centered in
            // the primary working area: a 1920 by 1080 area at the origin and a 600 by 400 panel
            // give (660, 340). With no primary display it is centered over this window instead.
            if (target != null)
                p = DisplayManager.GetPlacementPointForPanel(target, TheConfigPanel, DisplayManager.PanelPlacement.Left);
            else
            {
                var primary = DisplayManager.PrimaryDisplay;
                if (primary != null)
                {
                    var workArea = primary.WorkingArea;
                    p = new Point(workArea.Left + (workArea.Width - TheConfigPanel.ActualWidth) / 2.0,
                                  workArea.Top + (workArea.Height - TheConfigPanel.ActualHeight) / 2.0);
                }
                else
                {
                    p = DisplayManager.GetPlacementPointForPanel(this, TheConfigPanel, DisplayManager.PanelPlacement.Left);
                    p.Offset((this.ActualWidth - TheConfigPanel.ActualWidth) / 2.0, (this.ActualHeight - TheConfigPanel.ActualHeight) / 2.0);
                }
            }

            TheConfigPopup.PlacementRectangle = new Rect(p.X, p.Y, 0, 0);
            // Uses the same remove-then-add pattern, so each close runs TheConfigPopup_Closed
            // once.
            TheConfigPopup.Closed -= TheConfigPopup_Closed;
            TheConfigPopup.Closed += TheConfigPopup_Closed;
            TheConfigPopup.IsOpen = true;
        }
        /// <summary>
        /// Saves the DDR delay shown in the panel when the popup closes, so the next open restores
        /// it. ME columns also map to DDR, so their delay is saved under their own Id as well.
        /// </summary>
        private void TheConfigPopup_Closed(object sender, EventArgs e)
        {
            if (TheConfigPanel.IsoType == IsoType.DDR)
            {
                string valueKey = TheConfigPanel.Column.Id + "VideoDelay";
                SessionHandler.GetSessionHandler().SetAttribute("DdrVideoDelay", TheConfigPanel.DDRVideoDelay.ToString(), valueKey, true);
            }
        }
        #endregion


    }
}
