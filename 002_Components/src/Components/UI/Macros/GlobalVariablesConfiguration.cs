/*
 * A WPF window for editing the global macro variables held by MacroVariables. It copies
 * MacroVariables.GlobalVars into a working dictionary, shows that copy as a two-column DataTable
 * bound to VariableDataGrid, and writes it back only on Apply or OK. Row commits are validated in
 * the row edit handler and mirrored into the working copy, and the context menu inserts or deletes
 * rows. While subscribed, changes to the globals from elsewhere rebuild the grid and restore the
 * cell selection, and a flag stops the window's own Apply from triggering that rebuild. Closing
 * only hides the window, so the instance, its table and its working copy are reused at the next
 * showing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Framework.UI;
using Components.UI.Controls.ControlsHelper;

namespace Components.UI.Macros
{
    public partial class GlobalVariablesConfiguration : Window
    {
        #region Data Members

        /// <summary>
        /// Set while the row edit handler calls CommitEdit itself, which re-enters RowEditEnding.
        /// The nested call returns early on this flag.
        /// </summary>
        private bool m_committing_row;
        /// <summary>
        /// Tracks whether OnGlobalVariablesChanged is hooked to
        /// MacroVariables.GlobalVariablesChanged. Cancel unhooks it, and the next showing hooks it
        /// again only once.
        /// </summary>
        private bool m_am_subscribed;
        /// <summary>
        /// True while Apply writes into GlobalVars, so any GlobalVariablesChanged raised meanwhile
        /// does not rebuild the grid.
        /// </summary>
        private bool m_applying_changes;

        /// <summary>
        /// Backs the grid, with column 0 holding the variable name and column 1 the value. It is
        /// created once in CreateDataTable and refilled by ResetDataGrid.
        /// </summary>
        private DataTable m_item_source;

        /// <summary>
        /// The working copy edited by the grid until Apply. Its keys are names trimmed of spaces
        /// and surrounding braces, and an empty dictionary tells OnVisibilityChanged to reload from
        /// the globals.
        /// </summary>
        private Dictionary<string, string> m_working_vars;

        #endregion // Data Members

        #region Constructors

        public GlobalVariablesConfiguration()
        {
            m_working_vars = new Dictionary<string, string>();

            InitializeComponent();

            // Every close request, including the title bar button, becomes a hide, so later
            // showings reuse this instance.
            Closing += Window_Closing;
        }

        // Cancel the close and simply hide
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }

        #endregion // Constructors

        #region Miscellaneous

        /// <summary>
        /// Builds the table, fills it through ResetDataGrid, binds its default view and hooks the
        /// row edit and global change events. A non-null ItemsSource marks this as already done, so
        /// a second call adds no handlers twice.
        /// </summary>
        private void CreateDataTable()
        {
            // Only need to do once
            if (VariableDataGrid.ItemsSource != null)
            {
                return;
            }

            m_item_source = new DataTable();

            // Ensure that rows may be added or removed at runtime.
            m_item_source.DefaultView.AllowEdit = true;
            m_item_source.DefaultView.AllowNew = true;
            m_item_source.DefaultView.AllowDelete = true;
            m_item_source.Columns.Add("Variable Name");
            m_item_source.Columns.Add("Value");
            // This needs the table and both columns to exist, and it runs before binding so the
            // grid first appears already filled.
            ResetDataGrid();

            VariableDataGrid.ItemsSource = m_item_source.DefaultView;

            // Defines behaviors around backing the user's data input through to the dictionary
            VariableDataGrid.RowEditEnding += OnDataGridRowEditEnding;

            // Stay updated with the globals
            m_am_subscribed = true;
            MacroVariables.GlobalVariablesChanged += OnGlobalVariablesChanged;
        }

        /// <summary>
        /// Discards unapplied edits by replacing the working copy with a fresh copy of GlobalVars
        /// and rebuilding one row per entry. With two globals the table has two rows; with none it
        /// gets a single blank row to type into. Apply is disabled because the working copy now
        /// matches the globals.
        /// </summary>
        private void ResetDataGrid()
        {
            m_working_vars = new Dictionary<string, string>(MacroVariables.GlobalVars);

            // Use AcceptChanges() rather than rebinding to prevent SelectedCells from clearing, for right click context menu editing.
            m_item_source.Rows.Clear();

            foreach (var v in m_working_vars)
            {
                var newRow = m_item_source.NewRow();

                // A row with fewer than two fields cannot hold a name and a value, so filling
                // stops at the first such row.
                if (newRow is null)
                {
                    break;
                }
                else if (newRow.ItemArray.Length < 2)
                {
                    break;
                }

                newRow[0] = v.Key;
                newRow[1] = v.Value;
                m_item_source.Rows.Add(newRow);
            }

            // Add an open row for extending when there are no variables
            if (m_item_source.Rows.Count == 0)
            {
                m_item_source.Rows.Add(m_item_source.NewRow());
            }

            ApplyButton.IsEnabled = false;
            // AcceptChanges makes the current cells the Original version. The row edit handler
            // reads that version as the name and value before the edit.
            m_item_source.AcceptChanges();
        }

        #endregion // Miscellaneous

        #region Overrides

        /// <summary>
        /// Outside the designer, this sets Window's non-public _ownerHandle field by reflection to
        /// the main window's handle, then builds the table and hooks the visibility and context
        /// menu events. Application.Current.MainWindow is expected to exist by now.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                typeof(Window).InvokeMember("_ownerHandle",
                                        BindingFlags.Instance | BindingFlags.SetField | BindingFlags.NonPublic | BindingFlags.Public,
                                        null,
                                        this,
                                        new object[] { new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle });

                CreateDataTable();

                IsVisibleChanged += OnVisibilityChanged;
                VariableDataGrid.ContextMenuOpening += OnDataGridContextMenuOpening;
            }
        }

        #endregion // Overrides

        #region Public Methods

        /// <summary>
        /// Prefers the handle from a main window implementing IHasSwitcherHwnd, otherwise uses the
        /// main window's own handle. It leaves the native owner unchanged when the chosen handle is
        /// zero.
        /// </summary>
        public void FixOwner()
        {
            IntPtr _ownerHandle = IntPtr.Zero;

            IHasSwitcherHwnd hasSwitcher = (Application.Current.MainWindow as IHasSwitcherHwnd);
            if (hasSwitcher != null)
                _ownerHandle = hasSwitcher.GetSwitcherHandle();
            else
                _ownerHandle = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;

            if (_ownerHandle != IntPtr.Zero)
            {
                System.Windows.Interop.WindowInteropHelper dialogHelper = new System.Windows.Interop.WindowInteropHelper(this);
                dialogHelper.Owner = _ownerHandle;
            }
        }

        #endregion // Public Methods

        #region Event Handling

        /// <summary>
        /// Overwrites the existing GlobalVars dictionary in place with the working copy, then
        /// persists it with SerializeGlobals.
        /// </summary>
        private void OnApplyButtonClicked(object sender, RoutedEventArgs e)
        {
            m_applying_changes = true;

            // Clearing first means a name removed from the working copy is removed from the
            // globals as well, not just left untouched.
            MacroVariables.GlobalVars.Clear();
            foreach (var v in m_working_vars)
            {
                MacroVariables.GlobalVars[v.Key] = v.Value;
            }

            MacroVariables.SerializeGlobals();

            m_applying_changes = false;

            ApplyButton.IsEnabled = false;
        }

        // Skip having to explicitly trigger the Apply button first
        private void OnOKButtonClicked(object sender, RoutedEventArgs e)
        {
            OnApplyButtonClicked(sender, e);
            // Cancel only unsubscribes, clears the working copy and hides. Apply has already
            // copied everything, so no edit is lost.
            OnCancelButtonClicked(sender, e);
        }

        /// <summary>
        /// Unapplied edits are dropped by emptying the working copy, which makes
        /// OnVisibilityChanged reload from the globals and resubscribe at the next showing. Handled
        /// stops the click from routing further.
        /// </summary>
        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            MacroVariables.GlobalVariablesChanged -= OnGlobalVariablesChanged;
            m_am_subscribed = false;

            m_working_vars.Clear();

            Visibility = Visibility.Hidden;

            e.Handled = true;
        }

        private void OnValueKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Handling for commitment from shift + [Enter]
            if (!(sender is TextBox textBox))
            {
                return;
            }
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // Only Shift alone inserts a line break, since Ctrl+Shift does not match. Plain
                // Enter is left unhandled, so the grid's own Enter handling runs.
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    // For example, with "abcdef" and the caret at 3, the text becomes "abc", a
                    // line break, then "def", and the caret moves to 5, just past the break.
                    int oldCaretIdx = textBox.CaretIndex;

                    // Insert at the caret
                    textBox.Text = textBox.Text.Insert(oldCaretIdx, "\r\n");

                    // Proceed past the inserted characters
                    textBox.CaretIndex = oldCaretIdx + "\r\n".Length;

                    e.Handled = true;
                }
            }
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Requests to reset table data and ties request frequency to View visibility which is updated on View hide
            if (Visibility != Visibility.Visible)
            {
                if (GlobalVariablesConfigurationWindow != null && GlobalVariablesConfigurationWindow.IsVisible)
                {
                    GlobalVariablesConfigurationWindow.Close();
                }
            }
            else if (!(m_working_vars != null && m_working_vars.Any()))
            {
                // Reloading happens only when the working copy is empty, as after Cancel or OK.
                // Edits left behind by a hide through the close button survive to the next
                // showing.
                ResetDataGrid();

                // Cancel and OK unhook the global change event, so showing the window again hooks
                // it back here.
                if (!m_am_subscribed)
                {
                    m_am_subscribed = true;
                    MacroVariables.GlobalVariablesChanged += OnGlobalVariablesChanged;
                }
            }
        }

        /// <summary>
        /// Rebuilds the grid from the globals when they change elsewhere, discarding unapplied
        /// edits but keeping the user's cell selection. It returns at once while Apply is writing.
        /// </summary>
        private void OnGlobalVariablesChanged(object sender, EventArgs e)
        {
            if (m_applying_changes)
                return;

            NetUtilities.InvokeIfNecessary(new Action(() =>
            {
                // Each pair stores the column display index as Key and the table row index as
                // Value. A selected value cell in the third row is stored as (1, 2).
                List<KeyValuePair<int, int>> previousSelections = new List<KeyValuePair<int, int>>();

                // Record row and column indexes for selected cells
                foreach (DataGridCellInfo selectedCell in VariableDataGrid.SelectedCells)
                {
                    var rowView = selectedCell.Item as DataRowView;
                    DataRow itemRow = rowView?.Row;

                    if (itemRow != null)
                    {
                        int rowId = m_item_source.Rows.IndexOf(itemRow);

                        previousSelections.Add(new KeyValuePair<int, int>(selectedCell.Column.DisplayIndex, rowId));
                    }
                }

                ResetDataGrid();

                // Re-apply the selections
                foreach (KeyValuePair<int, int> selectCoord in previousSelections)
                {
                    // Positions outside the rebuilt grid are dropped, for example when the new
                    // globals have fewer entries than there were rows.
                    if (VariableDataGrid.Items.Count > selectCoord.Value && VariableDataGrid.Columns.Count > selectCoord.Key)
                    {
                        DataGridCellInfo newSelectedCell = new DataGridCellInfo(VariableDataGrid.Items[selectCoord.Value], VariableDataGrid.Columns[selectCoord.Key]);
                        VariableDataGrid.SelectedCells.Add(newSelectedCell);
                    }
                }
            }));
        }

        /// <summary>
        /// Validates a committed row and mirrors it into the working copy. The old name and value
        /// come from the row's Original version, or from the current cells for a row that has none.
        /// CommitEdit then pushes the typed text into the DataRow so the new values can be read.
        /// Invalid or already used names, and any exception, roll the whole table back to its last
        /// accepted state with RejectChanges.
        /// </summary>
        private void OnDataGridRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                if (m_committing_row)
                {
                    return;
                }

                var rowView = e.Row.Item as DataRowView;
                if (rowView != null)
                {
                    try
                    {
                        // Names are compared after trimming spaces and braces from both ends and
                        // then whitespace, so typing "{ foo }" stores "foo".
                        var originalKeyText = (rowView.Row.HasVersion(DataRowVersion.Original) ? rowView.Row[0, DataRowVersion.Original] : rowView.Row.ItemArray[0]).ToString().Trim(' ', '{', '}').Trim();
                        var originalValText = (rowView.Row.HasVersion(DataRowVersion.Original) ? rowView.Row[1, DataRowVersion.Original] : rowView.Row.ItemArray[1]).ToString();
                        // Whitespace-only values are kept exactly as typed, while others are
                        // trimmed, so " x " becomes "x".
                        originalValText = string.IsNullOrWhiteSpace(originalValText) ? originalValText : originalValText.Trim();

                        // Need to do to push back to data before parsing
                        m_committing_row = true;
                        // Passing true also leaves edit mode. The nested RowEditEnding this raises
                        // is turned away by m_committing_row.
                        VariableDataGrid.CommitEdit(DataGridEditingUnit.Row, true);

                        var newKeyText = rowView.Row.ItemArray[0].ToString().Trim(' ', '{', '}').Trim();
                        var newValText = rowView.Row.ItemArray[1].ToString();
                        newValText = string.IsNullOrWhiteSpace(newValText) ? newValText : newValText.Trim();


                        // An empty name deletes the selected rows through the delete menu handler
                        // and removes the old name. Clearing the name of the row holding "foo"
                        // removes "foo" from the working copy.
                        if (string.IsNullOrEmpty(newKeyText))
                        {
                            // Trim the row for empty keys, accomplished simply by the inherited context menu delete command.
                            OnDeleteRowMenuItemClicked(sender, new RoutedEventArgs());
                            m_working_vars.Remove(originalKeyText);

                            ApplyButton.IsEnabled = true;
                        }
                        else if (MacroVariables.IsVariableNameValid(newKeyText) && (originalKeyText == newKeyText || !m_working_vars.ContainsKey(newKeyText)))

                        {
                            // Do the committal into working vars for both variable name and value.
                            if (originalKeyText != newKeyText)
                            {
                                m_working_vars.Remove(originalKeyText);
                            }
                            // A commit is accepted when IsVariableNameValid passes and the name is
                            // unchanged or not yet used. Renaming a=5 to b first drops a, leaving
                            // only b=5. AcceptChanges then makes these the Original values for the
                            // next edit.
                            m_working_vars[newKeyText] = newValText;
                            ApplyButton.IsEnabled = true;
                            m_item_source.AcceptChanges();
                        }
                        else
                        {
                            // Behaviors to cancel rebinding behaviors where the value was ambiguously nulled.
                            m_item_source.RejectChanges();
                        }
                    }
                    catch
                    {
                        // Behaviors to cancel rebinding behaviors where the value was ambiguously nulled.
                        m_item_source.RejectChanges();
                    }
                    finally
                    {
                        // This is cleared in finally so that a failed commit does not leave every
                        // later commit ignored.
                        m_committing_row = false;
                    }
                }
            }
        }

        private void OnDataGridContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (VariableDataGrid?.ContextMenu != null)
            {
                // The menu is opened directly. Marking the event handled cancels the default
                // opening path.
                VariableDataGrid.ContextMenu.IsOpen = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Adds a blank row above the selected row, or at the end when nothing is selected or the
        /// index is past the table. With row 2 selected in a four-row table, the new row becomes
        /// row 2.
        /// </summary>
        private void OnInsertMenuItemClicked(object sender, RoutedEventArgs e)
        {
            if (m_item_source == null)
            {
                return;
            }

            var row = m_item_source.NewRow();

            // Use desired behaviors of insertion above row or at end based on selection
            if (!(VariableDataGrid.SelectedIndex == -1 && VariableDataGrid.SelectedItems.Count == 0))
            {
                int index = VariableDataGrid.SelectedIndex;
                if (index < m_item_source.Rows.Count)
                {
                    m_item_source.Rows.InsertAt(row, index);
                }
                else
                {
                    m_item_source.Rows.Add(row);
                }
            }
            else
            {
                m_item_source.Rows.Add(row);
            }

            // The blank row gets an empty Original version, so its first commit sees an empty old
            // name. Nothing enters the working copy until a name is committed.
            m_item_source.AcceptChanges();
        }

        /// <summary>
        /// Removes every selected row from the table along with its name in the working copy. Apply
        /// is enabled only when a name was actually removed from the working copy.
        /// </summary>
        private void OnDeleteRowMenuItemClicked(object sender, RoutedEventArgs e)
        {
            if (m_item_source == null)
            {
                return;
            }

            // Ensure SelectedItems tracks SelectedCells
            if (VariableDataGrid.SelectedItems.Count < 1)
            {
                foreach (var selectedCell in VariableDataGrid.SelectedCells)
                {
                    if (selectedCell.IsValid)
                    {
                        if (selectedCell.Item is DataRowView)
                        {
                            // The cell's own item, since the view order differs from the row order
                            // once the grid is sorted.
                            object rowItem = selectedCell.Item;
                            if (rowItem != null)
                            {
                                if (!VariableDataGrid.SelectedItems.Contains(rowItem))
                                {
                                    VariableDataGrid.SelectedItems.Add(rowItem);
                                }
                            }
                        }
                    }
                }
            }

            // The single or multiple deletions/cascade rebindings introduce op invalidation. Need to evaluate by key after gathering values to remove.
            List<DataRow> rows = new List<DataRow>();
            foreach (var item in VariableDataGrid.SelectedItems)
            {
                // The row is taken from the item itself, not by its view index, which no longer
                // matches the table's row index once the grid is sorted. The DataGrid's
                // placeholder row for new entries is no DataRowView and is skipped.
                if (item is DataRowView rowView)
                {
                    rows.Add(rowView.Row);
                }
            }

            var changesMade = false;
            foreach (var row in rows)
            {
                if (row.ItemArray[0] != null)
                {
                    try
                    {
                        // Names are matched in the same trimmed form the edit handler stores, so a
                        // row showing "{x}" removes "x".
                        string keyString = row.ItemArray[0].ToString().Trim(' ', '{', '}').Trim();
                        if (m_working_vars.ContainsKey(keyString))
                        {
                            m_working_vars.Remove(keyString);
                            changesMade = true;
                        }

                        // Service bindings update
                        m_item_source.Rows.Remove(row);
                    }
                    catch {}
                }
            }

            if (changesMade)
            {
                ApplyButton.IsEnabled = true;
            }

            // Bindings object pass
            m_item_source.AcceptChanges();
        }


        #endregion // Event Handling
    }
}
