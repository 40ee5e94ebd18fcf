/*
 * Part of the replay main window that handles menu, button, drag-and-drop and shortcut events and
 * turns them into work on the main model, controllers, popups and session settings. Tag import and
 * export follow a two-step path: the button handlers show a file dialog, store the chosen folder
 * and format in the session, then raise the "import-tags" or "export-tags" shortcut with the file
 * path, and the shortcut handlers do the reading or writing. Excel export builds one worksheet per
 * tag set using the Open XML SDK, with CreateContentRow and SafeSheetName as helpers. Other
 * handlers open popups, eject drives through an external utility, launch the macro editor, write a
 * registry flag, open web pages, and prepare timecode and headphone settings at setup.
 */
namespace Modules2.Replay.WPF
{
    #region -------------------- using declarations

    using Framework.UI.Video;
    using Framework.UI.Video.WebServer;
    using Framework.Versions;
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Xml.XPath;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Spreadsheet;
    using Components.UI.Config;
    using Components.UI.Controls;
    using Components.UI.Controls.ControlsHelper;
    using Components.UI.Ext;
    using Components.UI.Macros;
    using Components.UI.Shortcuts;
    using Components.UI.Styles;
    using Components.UI.VideoControls;
    using Components.UI.WindowedControls;
    using Framework.UI.Admin;
    using Framework.UI.Localization;
    using Framework.UI.Graphics;
    using System.IO;
    using System.Xml.Linq;
    using System.Windows.Markup;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    
    #endregion //-- using declarations


    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged, IHasSwitcherHwnd
    {
        #region ========== wiring

        //
        // Called when the EjectDrive menu item is clicked
        //
        private void OnEjectDriveClicked(object sender, RoutedEventArgs e)
        {
            // Only menu items carry the drive letter in their Tag, so any other event source is
            // ignored.
            MenuItem menuItem = e.Source as MenuItem;

            if (menuItem == null)
                return;

            string driveLetter = menuItem.Tag as string;

            // An empty or missing Tag means no drive is known, so nothing is run and the cursor is
            // never changed.
            if (!string.IsNullOrEmpty(driveLetter))
            {
                //////////// Checks the Utilities folder
                string path = @"C:\";
                // Candidate folders for the eject utility are built from the application base
                // directory, with a trailing backslash added so the subfolder names below can be
                // appended directly.
                DirectoryInfo directoryInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

                if (directoryInfo != null)
                    path = directoryInfo.FullName + @"\";

                string filepath = @"RemoveDrive.exe";

                // The lookup falls through four candidates in order: the bare name, resolved
                // against the current directory, then the Utilities and cmd subfolders of the base
                // directory, then a relative development build folder. If none exists, the last
                // candidate is still used and Process.Start will fail on it.
                if (!System.IO.File.Exists(filepath))
                    filepath = path + @"Utilities\RemoveDrive.exe";

                if (!System.IO.File.Exists(filepath))
                    filepath = path + @"cmd\RemoveDrive.exe";

                if (!System.IO.File.Exists(filepath))
                    filepath = path + @"..\..\Common\Bin\Debug\Utilities\RemoveDrive.exe";

                //////////////////////////////////////

                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // The utility is started without shell execution so its output can be redirected
                // and no console window is created.
                ProcessStartInfo myProcessStartInfo = new ProcessStartInfo();
                // Hides the command prompt that opens up to say you can safely remove your disk

                myProcessStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                myProcessStartInfo.RedirectStandardOutput = true;
                myProcessStartInfo.UseShellExecute = false;
                myProcessStartInfo.CreateNoWindow = true;
                // Backslashes are removed from the drive letter, so a Tag of "E:\" is passed as
                // the argument "E:".
                myProcessStartInfo.Arguments = driveLetter.Replace(@"\", "");
                myProcessStartInfo.FileName = filepath;
                myProcessStartInfo.WindowStyle = ProcessWindowStyle.Normal;

                // The process runs on the UI thread, and the wait below blocks the window until
                // the utility finishes, which is why the wait cursor is set first.
                Process ejectDriveProcess = Process.Start(myProcessStartInfo);

                if (ejectDriveProcess != null && !ejectDriveProcess.HasExited)
                {
                    ejectDriveProcess.WaitForExit();
                }

                // An exit code of 0 is the only result treated as success; a null process or any
                // other code reports that the device could not be ejected.
                if (ejectDriveProcess != null && ejectDriveProcess.ExitCode == 0)
                {
                    NotificationSystem.Instance.AddMessage("Your external device can now be safely removed from the system.", PriorityLevel.INFO);
                }
                else
                {
                    NotificationSystem.Instance.AddMessage("Your external device could not be ejected.  Please check that it is not in use.", PriorityLevel.ERROR);
                }

                // Clearing the override restores the normal cursor for the whole application.
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        //
        // Called when the universal text box looses focus.
        //
        private void OnUniversalTextLostFocus(object sender, RoutedEventArgs e)
        {
            // Only the combo box raising the event may hide the error border.
            if (sender as ComboBox == null)
                return;

            // Any error shown for the universal text entry is hidden once the focus moves
            // elsewhere.
            UniversalTextBoxErrorBorder.Visibility = System.Windows.Visibility.Collapsed;
        }

        //
        // Called when a key is pressed in the transition preset buttons
        //
        private void OnPresetButtonKeyDown(object sender, KeyEventArgs e)
        {
            if (sender as Button == null)
                return;

            // Escape closes the whole transition popup, and marking the event handled stops the
            // key from reaching other handlers.
            if (e.Key == Key.Escape)
            {
                //close the popup
                Transition_popup.IsOpen = false;
                e.Handled = true;
            }
        }

        //
        // Called when the FailSafe camera configuration is clicked
        //
        private void OnFailSafeCamConfigClicked(object sender, RoutedEventArgs e)
        {
            // The popup is created elsewhere, so the handler does nothing until it exists.
            if (sender as MenuItem == null || m_InputConfigPopup == null)
                return;

            // The No. of inputs minus one is FailSafe Camera
            int FailSafeCameraIdx = m_no_inputs - 1;

            // Setup the data grid
            SetupInputConfigPopupDataContext(m_InputConfigPopup, FailSafeCameraIdx);
            // Offsets and the placement rectangle are reset so that placement left over from an
            // earlier opening does not shift the popup; it is then centred over the main grid.
            m_InputConfigPopup.VerticalOffset = 0;
            m_InputConfigPopup.HorizontalOffset = 0;
            m_InputConfigPopup.PlacementRectangle = Rect.Empty;
            m_InputConfigPopup.PlacementTarget = ReplayMainGrid;
            m_InputConfigPopup.Placement = PlacementMode.Center;
            m_InputConfigPopup.IsOpen = true;
        }

        //
        // Called when the DualMode checkbox is clicked or triggered by a shortcut
        //
        private void OnDualModeViewClick(object sender, RoutedEventArgs e)
        {
            // Only menu items are accepted; the shortcut path is expected to arrive with a
            // MenuItem sender as well.
            MenuItem menuItem = sender as MenuItem;

            if (menuItem == null)
                return;

            SetDualDisplayMode();
        }

        //
        // Called when a SpreadSheet or Playlist tab is clicked.  This is necessary to set the Z order on the Datagrids since
        // they're stacked on top of each other.
        //
        private void OnSpreadSheetTabMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only tab headers are handled here.
            TabItem tabItem = sender as TabItem;

            if (tabItem == null)
                return;

            // Store off the last clip so we can revert to it when the user leaves the playlist
            m_LastActiveClipsTab = ClipsTab.SelectedIndex;

            // Whether or not to show the clip or playlist spreadsheet
            bool showPlaylist = (tabItem.Content is PlaylistModel) ? true : false;

            // Passing true raises the playlist grid above the clip grid; false does the reverse.
            SetDatagridZIndex(showPlaylist);
        }

        /// <summary>
        /// Runs while a drag passes over a clips or playlist tab, letting the active output's grid
        /// decide whether a drop is allowed.
        /// </summary>
        private void OnTabItemDragOver(object sender, DragEventArgs e)
        {
            // Non-tab senders are ignored.
            TabItem tabItem = sender as TabItem;

            if (tabItem == null)
                return;

            // The grid used is the one for the active output, chosen by whether the tab shows a
            // clips or a playlist model.
            ReplayDataGrid dataGrid = null;

            if (tabItem.Content is ClipsModel)
                dataGrid = m_clip_spreadsheets[m_main_model.ActiveOutput];
            else
                dataGrid = m_playlist_spreadsheets[m_main_model.ActiveOutput];

            if (dataGrid == null)
                return;

            // CheckDropTarget sets e.Effects; when it leaves None the drag is refused and the
            // later checks are skipped.
            dataGrid.CheckDropTarget(this, e);

            if (e.Effects == DragDropEffects.None)
                return;

            // The data must carry the grid's own drag format, or the drag did not start from a
            // replay grid.
            if (!e.Data.GetDataPresent(ReplayDataGrid.DragDropData.Name))
                return;

            ReplayDataGrid.DragDropData dragDropData = e.Data.GetData(ReplayDataGrid.DragDropData.Name) as ReplayDataGrid.DragDropData;

            if (dragDropData == null || !dragDropData.DragDrop)
                return;

           
        }

        //
        // Called after a clip is dropped while in the CLIPS view
        //
        private void OnTabItemDrop(object sender, DragEventArgs e)
        {
            // Only tab headers can receive a dropped clip.
            TabItem tabItem = sender as TabItem;

            if (tabItem == null)
                return;

            // The drop is refused and handled up front, so every early return below leaves the
            // drop rejected without it bubbling to parent controls.
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            if (!e.Data.GetDataPresent(ReplayDataGrid.DragDropData.Name))
                return;

            // A missing or foreign payload ends the drop here.
            ReplayDataGrid.DragDropData dragDropData = e.Data.GetData(ReplayDataGrid.DragDropData.Name) as ReplayDataGrid.DragDropData;

            if (dragDropData == null)
                return;

            ReplayDataGrid dataGrid = null;
            Object clipsModel = null;

            // The tab's position in its parent TabControl is used as the index into the matching
            // Clips or Playlists collection, so those collections must stay in the same order as
            // the tabs.
            TabControl parentTabControl = UiUtils.GetVisualParent<TabControl>(tabItem);

            if (parentTabControl != null)
            {
                int tabIndex = parentTabControl.Items.IndexOf(tabItem.Content);
                // A tab not found in its parent (index -1) or out of range stops the drop before
                // any model is touched.
                if (tabIndex < 0 || tabIndex >= parentTabControl.Items.Count)
                    return;

                // It could either be a tab in Clips or Playlists
                if (tabItem.Content is ClipsModel)
                {
                    dataGrid = m_clip_spreadsheets[m_main_model.ActiveOutput];
                    clipsModel = m_main_model.Clips[tabIndex];
                    // The clips are also recorded as a shortcut for the target tab before the
                    // transfer itself runs.
                    AddClipsToTabShortcut(tabIndex, dataGrid.IsPlaylist, dragDropData);
                }

                else if (tabItem.Content is PlaylistModel)
                {
                    dataGrid = m_playlist_spreadsheets[m_main_model.ActiveOutput];
                    clipsModel = m_main_model.Playlists[tabIndex];
                    AddClipsToTabShortcut(tabIndex, dataGrid.IsPlaylist, dragDropData);
                }
            }

            if (dataGrid != null && clipsModel != null)
            {
                // Both the target grid and target model must be known; a drop outside a TabControl
                // leaves them null and skips the transfer.
                dataGrid.TransferData(dragDropData, null, clipsModel, false);
            }


            // When dragging and dropping clips/playlists into another model, we were removing some undo items from
            // their own stacks - and causing odd errors when pressing back/undo while in the dashboard.
            if (clipsModel is ClipsModel)
            {
                // The target's undo and redo stacks are emptied after the transfer.
                ClipsModel model = clipsModel as ClipsModel;
                if (model != null)
                {
                    model.UndoStack.Clear();
                    model.RedoStack.Clear();
                }
            }

            else
            {
                // For playlist targets the same stacks are cleared; when no target was found,
                // clipsModel is null and both branches do nothing.
                PlaylistModel model = clipsModel as PlaylistModel;
                if (model != null)
                {
                    model.UndoStack.Clear();
                    model.RedoStack.Clear();
                }
            }
        }

        //
        // Called when the mouse enters the clip repeat button.  Simulates a mouse click so that we can execute playback.
        //
        private void OnRepeatButtonDragEnter(object sender, DragEventArgs e)
        {
            // Entering the repeat button during a drag calls its click handler directly with null
            // arguments, so playback runs while the drag is still in progress.
            RepeatButton repeatButton = sender as RepeatButton;

            if (repeatButton != null)
                OnRepeatButtonClick(repeatButton, null);
        }

        /// <summary>
        /// Menu entry that shows the angle preview views.
        /// </summary>
        private void OnShowAnglePreviewClicked(object sender, RoutedEventArgs e)
        {
            ShowAnglePreviews();
        }

        /// <summary>
        /// Handles the import-tags shortcut; e.Value must hold the path of the file to read.
        /// </summary>
        private void OnImportShortcutTriggered(Object sender, ShortcutEventArgs e)
        {
            if (e == null)
                return;

            // A non-string value becomes null and is passed on to ReadTagsFromFile as is.
            m_controller_main.Ops.ReadTagsFromFile(e.Value as string);
        }

        // Called when user clicks on the Import Tags button
        private void OnImportTagsButtonClicked(object sender, RoutedEventArgs e)
        {
            // I don't add clicked events, so this makes sure there isn't an issue.
            if (sender as Button == null)
                return;

            // The dialog starts as CSV only and gains the spreadsheet filter only when Excel tags
            // are supported.
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Title = LocalizedString.GetStringResource("ImportTags");
            openFileDialog.Filter = "CSV files (*csv)|*.csv";
            openFileDialog.Multiselect = false;

            // The last import folder is kept in the session so the dialog reopens where the user
            // last browsed.
            string lastImportDir = SessionHandler.GetSessionHandler().GetAttribute("LastImportDir", "TagEditor_Settings");
            if (!string.IsNullOrEmpty(lastImportDir))
                openFileDialog.InitialDirectory = lastImportDir;

            // With Excel support, the filter index is preselected from the last imported format;
            // FilterIndex is 1-based, so 1 is CSV and 2 is xlsx.
            if (_supportsExcelTags)
            {
                openFileDialog.Filter = "CSV files (*csv)|*.csv| Spreadsheet (*.xlsx)|*.xlsx";

                string importFormat = SessionHandler.GetSessionHandler().GetAttribute("LastTagImportFormat", "TagEditor_Settings");
                // With no stored format, xlsx is the default.
                if (string.IsNullOrEmpty(importFormat))
                    importFormat = "xlsx";

                if (string.Compare(importFormat, "csv", ignoreCase: true) == 0)
                    openFileDialog.FilterIndex = 1;
                else if (string.Compare(importFormat, "xlsx", ignoreCase: true) == 0)
                    openFileDialog.FilterIndex = 2;
                else
                    // Defaulting to xlsx import
                    openFileDialog.FilterIndex = 2;
            }

            // ShowDialog returns a nullable bool, so it is compared with true to treat Cancel and
            // closing the dialog alike.
            if (openFileDialog.ShowDialog() == true)
            {
                // Store the folder so next time we ask we are in the same folder
                string directoryStr = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
                SessionHandler.GetSessionHandler().SetAttribute("LastImportDir", directoryStr, "TagEditor_Settings", true);
                // The format is remembered from the chosen file's extension: any extension
                // containing "xlsx" is stored as xlsx, and everything else, including no
                // extension, as csv.
                if (_supportsExcelTags)
                {
                    // Getting the extension of the selected file
                    string fileExtension = System.IO.Path.GetExtension(openFileDialog.FileName);
                    if (!string.IsNullOrEmpty(fileExtension) && fileExtension.ToLower().Contains("xlsx"))
                        SessionHandler.GetSessionHandler().SetAttribute("LastTagImportFormat", "xlsx", "TagEditor_Settings", false);
                    else
                        SessionHandler.GetSessionHandler().SetAttribute("LastTagImportFormat", "csv", "TagEditor_Settings", false);
                }

                // The file is not read here; the import-tags shortcut is raised with the path, and
                // OnImportShortcutTriggered takes the path from e.Value.
                Shortcuts.GetShortcuts().TriggerShortcut("import-tags", openFileDialog.FileName);
            }
        }

        // Called when user wants to export tags
        private void OnExportShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            // A null event carries no file name, so nothing is written.
            if (e == null)
                return;

            string fileName = e.Value as string;

            if (string.IsNullOrEmpty(fileName))
            {
                NotificationSystem.Instance.AddMessage("Tag Export requires a valid filename.");
                return;
            }

            // With Excel support, the extension picks the writer: "tags.xlsx" goes to
            // WriteTagsExcel, and "tags.csv" or a name with no extension goes to WriteTagsCsv; the
            // choice is also stored as the last export format.
            if (_supportsExcelTags)
            {
                // Getting the extension of the selected file
                string fileExtension = System.IO.Path.GetExtension(fileName);
                if (!string.IsNullOrEmpty(fileExtension) && fileExtension.ToLower().Contains("xlsx"))
                {
                    SessionHandler.GetSessionHandler().SetAttribute("LastTagExportFormat", "xlsx", "TagEditor_Settings", false);
                    WriteTagsExcel(fileName);
                }
                else
                {
                    SessionHandler.GetSessionHandler().SetAttribute("LastTagExportFormat", "csv", "TagEditor_Settings", false);
                    WriteTagsCsv(fileName);
                }
            }
            else
                WriteTagsCsv(fileName);
        }

        // Called when user clicks on the export tags button
        private void OnExportTagsButtonClicked(object sender, RoutedEventArgs e)
        {
            // Mirrors the import dialog: CSV only by default, with the spreadsheet filter and a
            // preselected FilterIndex (1 is CSV, 2 is xlsx) when Excel tags are supported.
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Title = LocalizedString.GetStringResource("ExportTags");
            saveFileDialog.Filter = "CSV files (*csv)|*.csv";
            saveFileDialog.CheckPathExists = true;

            string lastExportDir = SessionHandler.GetSessionHandler().GetAttribute("LastExportDir", "TagEditor_Settings");
            if (!string.IsNullOrEmpty(lastExportDir))
                saveFileDialog.InitialDirectory = lastExportDir;

            if (_supportsExcelTags)
            {
                saveFileDialog.Filter = "CSV files (*csv)|*.csv| Spreadsheet (*.xlsx)|*.xlsx";

                // No stored export format defaults the dialog to xlsx.
                string exportFormat = SessionHandler.GetSessionHandler().GetAttribute("LastTagExportFormat", "TagEditor_Settings");
                if (string.IsNullOrEmpty(exportFormat))
                    exportFormat = "xlsx";

                if (string.Compare(exportFormat, "csv", ignoreCase: true) == 0)
                    saveFileDialog.FilterIndex = 1;
                else if (string.Compare(exportFormat, "xlsx", ignoreCase: true) == 0)
                    saveFileDialog.FilterIndex = 2;
                else
                    // Defaulting to xlsx export
                    saveFileDialog.FilterIndex = 2;
            }

            // Only a confirmed save records the folder and raises "export-tags";
            // OnExportShortcutTriggered then picks the writer from the extension.
            if (saveFileDialog.ShowDialog() == true)
            {
                // Store the folder so next time we ask we are in the same folder
                string directoryStr = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
                SessionHandler.GetSessionHandler().SetAttribute("LastExportDir", directoryStr, "TagEditor_Settings", true);
                Shortcuts.GetShortcuts().TriggerShortcut("export-tags", saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Writes each tag set in TagsCollection as its own worksheet, one spreadsheet row per
        /// group of NO_TAGS_ROW tags.
        /// </summary>
        private void WriteTagsExcel(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            try
            {
                // Create overwrites an existing file, and disposing the document at the end of the
                // using block saves it.
                using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Create(fileName, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart workbookpart = spreadsheetDocument.AddWorkbookPart();
                    workbookpart.Workbook = new Workbook();
                    // The r prefix is the relationships namespace that sheet entries use to refer
                    // to their worksheet parts.
                    workbookpart.Workbook.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");

                    // Adding Sheets to the excel workbook
                    Sheets sheets = new Sheets();
                    workbookpart.Workbook.Append(sheets);

                    List<string> sheetNames = new List<string>();

                    for (int i = 0; i < m_main_model.TagsCollection.Count; i++)
                    {
                        // Sheet ids are 1-based, so the first tag set gets id 1 and relationship
                        // "rId1".
                        uint sheetIndex = (uint)(i + 1);

                        Tags tagsModel = m_main_model.TagsCollection[i];
                        // The tag set's name is first stripped of characters Excel rejects and
                        // capped at 31 characters.
                        string sheetName = SafeSheetName(tagsModel.Name);

                        // Sheets in excel can't have the same name, so add 1 at the end the name if so.
                        string tempSheet = sheetName;
                        int sheetNum = 2;
                        // Names are compared in lower case, so "Offense" and "offense" clash; a
                        // clash gives "Offense 2", then "Offense 3". Names over 29 characters are
                        // cut to 29 first, leaving room for a space and one digit within the
                        // 31-character limit.
                        while (sheetNames.Contains(tempSheet.ToLower()))
                        {
                            if (sheetName.Length > 29)
                                sheetName = sheetName.Remove(29);

                            tempSheet = string.Format("{0} {1}", sheetName, sheetNum.ToString());
                            sheetNum++;
                        }

                        sheetNames.Add(tempSheet.ToLower());

                        // The Sheet's Id must match the relationship id given to the worksheet
                        // part below, or the workbook cannot find the sheet's data.
                        Sheet sheet = new Sheet()
                        {
                            Name = tempSheet,
                            SheetId = sheetIndex,
                            Id = string.Format("rId{0}", sheetIndex)
                        };
                        sheets.Append(sheet);

                        WorksheetPart worksheetPart = workbookpart.AddNewPart<WorksheetPart>(string.Format("rId{0}", sheetIndex));
                        Worksheet worksheet = new Worksheet();

                        // Data for the sheet
                        SheetData sheetData = new SheetData();

                        // Rows are written only for a tag set that holds exactly MaxTags entries;
                        // any other count leaves its worksheet empty.
                        if (tagsModel.Count == Tags.MaxTags)
                        {
                            int noRows = Tags.MaxTags / Tags.NO_TAGS_ROW;
                            for (int rowNo = 0; rowNo < noRows; rowNo++)
                            {
                                List<string> rowData = new System.Collections.Generic.List<string>();
                                for (int tagNo = 0; tagNo < Tags.NO_TAGS_ROW; tagNo++)
                                {
                                    // Tags are laid out row by row; with a row width of 4, rowNo 2
                                    // and tagNo 1 give tag index 9. A null tag name is written as
                                    // an empty cell.
                                    int tagIdx = Tags.NO_TAGS_ROW * rowNo + tagNo;
                                    rowData.Add(tagsModel[tagIdx].Name ?? string.Empty);
                                }
                                // Spreadsheet rows are 1-based, hence rowNo + 1.
                                sheetData.Append(CreateContentRow(rowNo + 1, rowData, Tags.NO_TAGS_ROW));
                            }
                        }

                        worksheet.Append(sheetData);
                        worksheetPart.Worksheet = worksheet;
                    }
                }
            }
            catch
            {
                // Any failure, such as a locked file, only produces a notification; a partly
                // written file may remain.
                NotificationSystem.Instance.AddMessage("Failed to export tags to spreadsheet (.xlsx) file");
            }
        }

        // Create a row for the excel sheet
        private static Row CreateContentRow(int rowIndex, List<string> data, int maxColumns)
        {
            // Always returns exactly maxColumns cells; columns beyond the end of data are written
            // as empty strings.
            Row row = new Row() { RowIndex = (uint)rowIndex };

            for (int i = 0; i < maxColumns; i++)
            {
                string cellData = string.Empty;
                if (i < data.Count)
                    cellData = data[i];

                // CellReferences contain the column letter of the excel sheet + the row no
                char rowLetter = Convert.ToChar(Convert.ToInt32('A') + i);
                string cellReference = rowLetter.ToString() + rowIndex.ToString();

                // Inline strings keep the text in the cell itself, so no shared string table has
                // to be built.
                Cell dataCell = new Cell()
                {
                    CellReference = cellReference,
                    DataType = CellValues.InlineString,
                    InlineString = new InlineString()
                    {
                        Text = new Text()
                        {
                            Text = cellData ?? ""
                        }
                    }
                };

                row.Append(dataCell);
            }

            return row;
        }

        // Check if there are any disallowed excel sheet name characters and remove
        private static string SafeSheetName(string sheetName)
        {
            // Disallowed characters = [ ] : * ? / \
            char[] disallowedChars = { '[', ']', '*', '?', ':', '/', '\\' };

            // Each disallowed character is removed everywhere it appears, so "Q1/Q2: Offense"
            // becomes "Q1Q2 Offense".
            if (!string.IsNullOrWhiteSpace(sheetName))
            {
                // Remove the disallowed characters from sheet name
                for (int i = 0; i < disallowedChars.Length; i++)
                {
                    // Only remove the string if exists, else continue to the next char
                    string disallowedString = new string(disallowedChars[i], 1);
                    if (sheetName.Contains(disallowedChars[i]))
                        sheetName = sheetName.Replace(disallowedString, "");
                }
            }

            // if the sheetName is empty use the default
            if (string.IsNullOrWhiteSpace(sheetName))
            {
                // A name that is empty, or becomes empty or whitespace once the characters are
                // removed, falls back to this default.
                sheetName = "Untitled Macro";
            }

            // Cant be longer than 31 characters long
            if (sheetName.Length > 31)
            {
                // Remove(31) keeps the first 31 characters.
                sheetName = sheetName.Remove(31);
            }

            return sheetName;
        }

        /// <summary>
        /// Writes every tag set to one CSV file, delegating the row format to
        /// CsvFileWriter.WriteTags.
        /// </summary>
        private void WriteTagsCsv(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            try
            {
                // Disposing the writer closes the file even when a write throws.
                using (CsvFileWriter writer = new CsvFileWriter(fileName))
                {
                    foreach (Tags tag in m_main_model.TagsCollection)
                    {
                        writer.WriteTags(tag);
                    }
                }
            }
            catch
            {
                // Errors are only reported as a notification; the export is not retried.
                NotificationSystem.Instance.AddMessage("Failed to export tags to CSV file");
            }
        }

	    // Macro Editor
	    private void LaunchMacroConfiguration(Object sender, RoutedEventArgs e)
	    {
		    // Without macro support the menu item does nothing.
		    if (m_MacrosSupport != null)
		    {
				// This sometimes doesn't get the switcher windows object, so this ensures it is set.
				if (!m_MacrosSupport.OwnerHadleIsSet)
			    {
				    // The null-conditional chain skips setting the owner when the model or its
				    // switcher windows are not ready yet; the editor is still shown.
				    if (m_main_model?.SwitcherDisplaySettings?.SwitcherWindows != null)
				    {
					    m_MacrosSupport.SetOwnerHandle(m_main_model.SwitcherDisplaySettings.SwitcherWindows.HwndPreviews);
				    }
			    }

			    m_MacrosSupport.ShowEditor();
		    }
	    }

	    /// <summary>
	    /// Refreshes the DSK previews for the output whose overlay control changed its source.
	    /// </summary>
	    private void OnOverlayControlDskSourceChanged(Object sender, EventArgs e)
		{
			OverlayControl overlayControl = sender as OverlayControl;
			if (overlayControl != null)
				UpdateDSKPreviews(overlayControl.OutputIndex);
		}

        private void OnPlaylistImportMediaClicked(object sender, RoutedEventArgs e)
        {
            // Holding Shift or Ctrl while clicking bypasses the media browser and opens the
            // Windows file dialog instead.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ||
               (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // The user has requested the Windows file browser via shift/ctrl + click
                ShowWindowsFileBrowser(true);
                return;
            }


            // A non-null browser means one is already open, so a second click while it is showing
            // is ignored.
            if (m_MediaBrowser != null)
                return;

            m_MediaBrowser = new MediaBrowser(this);
            m_MediaBrowser.AllowMultiple = true;
            m_MediaBrowser.Clips = true;
            m_MediaBrowser.Stills = true;

            // Show returns true only when the user confirms; the selected paths are then joined
            // into one delimited string and passed to the import_file_playlist shortcut.
            if (m_MediaBrowser.Show() == true)
            {
                string fullFilePath = m_controller_main.Ops.JoinStringWithDelimiter(m_MediaBrowser.SelectedClips);
                ShortcutEventArgs shortcutEvent = new ShortcutEventArgs();
                shortcutEvent.Value = fullFilePath;
                Shortcuts.GetShortcuts().TriggerShortcut("import_file_playlist", shortcutEvent);
            }

            // Clearing the field lets the next click open a new browser.
            m_MediaBrowser = null;
        }

        private void OnClickProcampMonitorsMenuItem(object sender, RoutedEventArgs e)
        {
            // The desired size is calculated becaused the actual ActualWidth and ActualHeight are not
            // populated the first time this method runs. So, to prevent the popup appearing up in the center
            // of the monitor, the desired size is calculated first.
            TheWorkspacesProcampPanel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            // The popup is centred on the primary display's working area; with a work area at left
            // 0, width 1920 and a desired width of 600, left = 0 + 960 - 300 = 660.
            var primaryDisplayArea = DisplayManager.PrimaryDisplay.WorkingArea;
            double left = primaryDisplayArea.Left + (primaryDisplayArea.Width / 2) - (TheWorkspacesProcampPanel.DesiredSize.Width / 2);
            double top = primaryDisplayArea.Top + (primaryDisplayArea.Height / 2) - (TheWorkspacesProcampPanel.DesiredSize.Height / 2);

            // Absolute placement makes the placement rectangle's position count as screen
            // coordinates.
            TheWorkspacesProcampPopup.Placement = PlacementMode.Absolute;
            TheWorkspacesProcampPopup.PlacementRectangle = new Rect(left, top, 0, 0);
            TheWorkspacesProcampPopup.IsOpen = true;

            //Opening the dialog will break the Hotkey send to any outputs before, we need reset them.
            TheWorkspacesProcampPopup.Closed -= FocusWindowOnPopupClosed;
            // Removing the handler before adding it keeps exactly one subscription however many
            // times the menu item is clicked.
            TheWorkspacesProcampPopup.Closed += FocusWindowOnPopupClosed;
        }

        public void OnHelpDialogCloseClicked(object sender, RoutedEventArgs e)
        {
            // Clearing the help toggle is how the help dialog is closed.
            this.Help_toggle.IsChecked = false;
        }
        private void OnWebCSAlertDialogCloseClicked(object sender, RoutedEventArgs e)
        {
            // Closes the control surface alert popup.
            ControlSurfaceAlert_popup.IsOpen = false;
        }

        /// <summary>
        /// Gives focus back to the main window after the procamp popup closes.
        /// </summary>
        private void FocusWindowOnPopupClosed(object sender, EventArgs e)
        {
            SetFocusOnWindow(false);
        }
        
        /// <summary>
        /// The delegate is created once and reused, and Dispatcher.Invoke runs it synchronously on
        /// the UI thread, so the external inputs' macro state can be refreshed from any thread.
        /// </summary>
        private void OnMacrosStateChanged(object sender,EventArgs e)
        {
            if (m_MacroStateChangedAction == null)
                m_MacroStateChangedAction = () =>
                {
                    m_main_model.ExternalInputManager.ForceUpdateOnInputsMacroState();
                };
            Dispatcher.Invoke(m_MacroStateChangedAction);
        }

        private void OnShortcutStateChanged(Object sender, FeedbackEventArgs e)
        {
            // Without the loaded shortcut state XML there is nothing to update.
            if (m_shortcut_states_xml == null)
                return;

            bool updateData = false;
            // The page dictionary is created on first use.
            if (m_shortcut_pgDic == null)
            {
                m_shortcut_pgDic = new PageDictionary();
            }

            // Each child element carries a name attribute; the first one matching the shortcut
            // gets its value attribute set, and later duplicates are left unchanged.
            foreach(XElement node in m_shortcut_states_xml.Elements())
            {
                string attribute = node.Attribute("name").Value;
                if (e.ShortcutName == attribute)
                {
                    node.SetAttributeValue("value", e.Value);
                    updateData = true;
                    break;
                }
            }

            if (updateData)
            {
                // The whole state document is republished as the "shortcut_states" page only when
                // a matching entry changed.
                m_shortcut_pgDic.UpdatePage("shortcut_states", m_shortcut_states_xml.ToString());
            }
        }
        private void OnCSShowAlertPopupChecked(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Writing under HKEY_LOCAL_MACHINE needs write access; the key is opened writable
                // and created if it is missing.
                RegistryKey mHKLM = Microsoft.Win32.Registry.LocalMachine;
                RegistryKey versionKey = mHKLM.OpenSubKey(@"Software\ZennoNia\Version", true);
                if (versionKey == null)
                {
                    versionKey = mHKLM.CreateSubKey(@"Software\ZennoNia\Version");
                }
                if (versionKey != null)
                {
                    // The stored flag is inverted: a checked box writes 0 and an unchecked one
                    // writes 1.
                    versionKey.SetValue("show_webcs_alert", ((CheckBox)sender).IsChecked == true ? 0 : 1);
                    versionKey.Close();
                }
            }
            catch { }
        }
        /// <summary>
        /// Sends the input's low-bandwidth setting to macros when its checkbox is toggled.
        /// </summary>
        private void OnLowBandwidthClick(object sender, RoutedEventArgs e)
        {
            CheckBox CheckBox = sender as CheckBox;
            if (CheckBox == null)
                return;

            // The checkbox's DataContext must be the external input's controller, which supplies
            // the input number.
            ExternalInputSourceController extControl = CheckBox.DataContext as ExternalInputSourceController;
            if (extControl == null)
                return;

            ShortcutEventArgs shortcutEvent = new ShortcutEventArgs();
            // Input numbers in shortcut names are 1-based, so SwitcherIn 0 gives
            // "input1_force_low_bandwidth".
            shortcutEvent.ShortcutName = string.Format("input{0}{1}", extControl.SwitcherIn + 1, "_force_low_bandwidth");
            shortcutEvent.SetValue(CheckBox.IsChecked.Value);
            // The shortcut is sent by name with the checkbox state; the event object above is used
            // only to build that name.
            Shortcuts.GetShortcuts().SendShortcutToMacro(shortcutEvent.ShortcutName, CheckBox.IsChecked);

        }

        /// <summary>
        /// Opens the online store page in the default browser.
        /// </summary>
        private void VisitZennoNiaStore(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://store.vendor.example");
        }
        #endregion // -- wiring

        #region ========== ZennoNia Specific Links
        /// <summary>
        /// Opens the online help page in the default browser.
        /// </summary>
        protected void VisitSupport(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://help.vendor.example/help");
        }
        /// <summary>
        /// Opens a locally served web page in the default browser.
        /// </summary>
        protected void OpenEngineManager(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://localhost:8088");
        }
        /// <summary>
        /// Opens an external page; any failure to start the browser is ignored.
        /// </summary>
        public void OnUrlClicked(object sender, RoutedEventArgs e)
        {
            string url = "http://ndi.tv";
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch { }
        }
        #endregion
        #region ========== HELP -> Check For Updates...
        /// <summary>
        /// Opens the downloads page in the default browser.
        /// </summary>
        private void VisitCheckForUpdatesPage(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/downloads.html");
        }
        /// <summary>
        /// Writes the product name, build number and session tag to the framework debug output
        /// under the "VERS" category.
        /// </summary>
        private void LogVersion()
        {
            string productName = FrameWork.Versions.CLR.Access.Setting("/product/verbose_name");
            string versionNumber = FrameWork.Versions.CLR.Access.Setting("/product/version_id");
            string sessionTag = SessionHandler.GetSessionHandler().GetSessionTag();

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(productName + " " + BuildNumber.GetBuildNumber() + " " + sessionTag, "VERS");
        }

        #endregion

        
        
        
        /// <summary>
        /// Makes the timecode configuration hold at least m_no_inputs input entries, then wraps
        /// each entry in a TimecodeInputConfig tied to the production clock model.
        /// </summary>
        private void SetupTimecodeInputConfigs()
        {
            // With no timecode configuration, neither the entries nor the wrapper list are
            // created.
            if (m_main_model.TimecodeConfiguration != null)
            {
                // The additions are made inside a change block, and the loop repeats while
                // ChangedAndSync reports that the changes were not yet synchronised.
                using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(m_main_model.TimecodeConfiguration))
                {
                    do
                    {
                        // This only grows the input list up to the input count, the fail-safe
                        // camera included. Extra entries are never removed.
                        while (m_main_model.TimecodeConfiguration.Inputs.Count < m_no_inputs)
                        {
                            m_main_model.TimecodeConfiguration.AddDefaultItemToList("Inputs", null);
                        }
                    }
                    while (!m_main_model.TimecodeConfiguration.Owner.ChangedAndSync(cb));
                }
            // Each wrapper gets its input's index, so wrapper i always refers to Inputs[i]; the
            // list is created on first use.
            for (int i = 0; i < m_main_model.TimecodeConfiguration.Inputs.Count; i++)
            {
                if (m_TimecodeInputConfigList == null)
                {
                    m_TimecodeInputConfigList = new List<TimecodeInputConfig>();
                }
                this.m_TimecodeInputConfigList.Add(new TimecodeInputConfig(i, m_main_model.TimecodeConfiguration.Inputs[i], m_ProductionClockModel));
            }
            }
        }
        /// <summary>
        /// Shows a modal OK-only dialog whose text comes from the window resource with the given
        /// key, titled with the product name resource.
        /// </summary>
        private void MessageBox(string key)
        {
            CustomizableDialog dlg = new CustomizableDialog()
            {
                Focusable = true,
                Dialog_Title = { Content = Resources["txt_ProductName"] as string },
                Dialog_Message = { TextWrapping = System.Windows.TextWrapping.NoWrap, Text = Resources[key] as string },
            };
            // The single OK button is both default and cancel, so Enter and Escape both close the
            // dialog.
            dlg.Button_1.Content = Resources["txt_OK"] as string;
            dlg.Button_2.Visibility = Visibility.Collapsed;
            dlg.Button_1.IsDefault = true;
            dlg.Button_1.IsCancel = true;
            dlg.Width = 400;
            dlg.Height = 200;
            dlg.BorderVisibility = Visibility.Visible;
            dlg.DialogAlignment = System.Windows.HorizontalAlignment.Left;
            // The owner is set before centring so the dialog stays above the main window while it
            // is shown.
            dlg.Owner = this;
            UiUtils.CenterWindowOnPrimary(dlg);
            dlg.ShowDialog();
        }
        private void SetupHeadPhonesVolume()
        {
            // The saved headphone level is read from the session in dB; when none is saved, the
            // current HeadPhoneVolume is kept.
            string headphonesVolumeAttr = SessionHandler.GetSessionHandler().GetAttribute("HeadPhonesVolumedB");
            if (!String.IsNullOrEmpty(headphonesVolumeAttr))
            {
                HeadPhoneVolume = Double.Parse(headphonesVolumeAttr);
            }
            // A level of exactly 0 leads to the external output audio levels being set.
            if (HeadPhoneVolume == 0)
            {
                // We are OK for starting all outputs is muted
                // Warning: one of outputs may be muted individually
                SetExtOutAudioLevels();
            }
        }
    }
}
