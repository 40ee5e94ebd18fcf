/*
 * Keeps control-surface source selection and feedback in step with shortcut state: bank button
 * presses become source selection shortcuts, and the current sources become per-bank button
 * indices and LCD names. Button lists come from _lookupDictionary (keyed by SurfaceBank) or
 * GetGeminiLookupDictList, and state is read and written through m_shortcuts by shortcut name.
 * SetGeminiSwitcherSourcesLitStates and SetMixOutGeminiState build their keys in shared
 * StringBuilder fields, so each builder must be emptied between keys. HandleShortcut and the
 * MiniCS/TCS handlers go the other way, turning a pressed index back into a source name and
 * triggering a derived shortcut. SendSourcesToLcds sets the stripe bitmaps before filling the LCD
 * name lists.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows;
using Components.UI.Controls;
using Components.UI.Styles;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using String = System.String;
using Components.UI.Config;
using System.Text;

namespace Modules.UI
{
    public partial class ProductSurfaceDelegate
{
        /// <summary>
        /// For every stripe, works out which source each bank button row shows and writes that
        /// button's index (or -1) as the bank state. Stripes whose sorted first delegate is a
        /// mix-out are handed to SetMixOutGeminiState. Otherwise each _source_middle entry is
        /// handled as a row, gated by the layer flag, or as a DSK entry, gated by the DSK select
        /// flag.
        /// </summary>
        private void SetGeminiSwitcherSourcesLitStates()
        {
            // Every key below is built in a shared StringBuilder field, so two runs of this method
            // must not interleave their appends.
            lock (objGemini)
            {
                // Builders are cleared before use because each key is made by Append followed by
                // ToString; leftover text would be glued onto the next key.
                _sbDskDelegateSelectShortcut.Clear();
                _sbLayerFlagShortCut.Clear();
                _sbShortCut.Clear();
                _sbState.Clear();
                _sbGeminiBankShortcut.Clear();

                _sbDelegateShortCut.Clear();
                _sbDelegateState.Clear();
                _sbStripDelegateState.Clear();
                if (ProductSurfaceDelegate.GeminiConnected)
                {
                    foreach (var strip in _stripes_prefix)
                    {
                        // Builds the key strip + _delegate and appends its state. A null state
                        // appends nothing, so the stripe is then skipped by the empty check below.
                        _sbDelegateState.Append((string)m_shortcuts.GetState(_sbDelegateShortCut.Append(strip).Append(_delegate).ToString()));
                        if (!string.IsNullOrEmpty(_sbDelegateState.ToString()))
                        {
                            // Compares the whole stored string, so a combined value such as
                            // "x|main" is not treated as main.
                            bool isMain = _sbDelegateState.ToString().Equals(_main);
                            // Sorts the split delegate list so the first entry does not depend on
                            // the stored order; "b|a" gives ["a","b"] and "a" is checked for
                            // mix-out.
                            List<String> StripeDelegates = _sbDelegateState.ToString().Split('|').ToList();
                            StripeDelegates.Sort();
                            var FirstStripeDelegate = StripeDelegates.First();
                            // Once the first delegate is a mix-out, that method handles the whole
                            // stripe and the _source_middle loop below is not entered, because the
                            // foreach is the body of the else.
                            var IsMixOut = _stripe_mix_out_middle.Contains(FirstStripeDelegate);
                            // Declared once per strip, so it is not reset between entries of
                            // _source_middle.
                            var skip_dsk = false;
                            if (IsMixOut)
                            {
                                SetMixOutGeminiState(strip, StripeDelegates);
                            }
                            else
                            foreach (var row_middle in _source_middle)
                            {
                                // Entries ending in _row are button rows gated by the layer flag;
                                // every other entry is treated as a DSK entry gated by the DSK
                                // select flag.
                                var isRow = row_middle.EndsWith(_row);
                                if (isRow)
                                {
                                    // rowLayerflag must hold an entry for every row name in
                                    // _source_middle; the resulting key is strip plus that entry.
                                    var layerFlagShortcut = _sbLayerFlagShortCut.Append(strip).Append(rowLayerflag[row_middle]).ToString();
                                    var layerFlag = m_shortcuts.GetState(layerFlagShortcut);
                                    if (layerFlag != null)
                                    {
                                        // On the main delegate the flag is forced to 1. Otherwise
                                        // an Int64 or Int32 state is widened to long, and any
                                        // other type skips this entry.
                                        long activeFlag = 0;
                                        if (isMain)
                                            activeFlag = 1;
                                        else
                                        if (layerFlag is Int64)
                                            activeFlag = (Int64)layerFlag;
                                        else if (layerFlag is Int32)
                                            activeFlag = Convert.ToInt64(layerFlag);
                                        else
                                        {
                                            // continue jumps past the clears at the end of the
                                            // loop body, so the one builder used so far is cleared
                                            // here.
                                            _sbLayerFlagShortCut.Clear();
                                            continue;
                                        }
                                        // A zero flag is written back as 1 and the row is skipped
                                        // for this pass; a later call reads 1 and takes the mask
                                        // test.
                                        if (activeFlag == 0)
                                        {
                                            activeFlag = 1;
                                            m_shortcuts.SetState(layerFlagShortcut, activeFlag);
                                            _sbLayerFlagShortCut.Clear();
                                            continue;
                                        }
                                        // The row passes only when all bits of its layer index are
                                        // set in the flag: with index 2, flag 3 gives 3&2=2 and
                                        // passes, while flag 1 gives 0 and does not. An index of 0
                                        // always passes.
                                        if ((rowLayerIndex[row_middle] & activeFlag) == rowLayerIndex[row_middle])
                                        {
                                            _sbStripDelegateState.Append(strip).Append(_delegate);
                                            // Reads the same strip + _delegate key as at the top
                                            // of the loop, but through its own builder.
                                            var stripeDelegateState = (string)m_shortcuts.GetState(_sbStripDelegateState.ToString());
                                            if (!string.IsNullOrEmpty(stripeDelegateState))
                                            {
                                                // Uses the first delegate in stored order, not the
                                                // sorted one. The key delegate + row +
                                                // _named_input_suffix holds the name of the source
                                                // now on this row.
                                                _sbShortCut.Append(stripeDelegateState.Split('|').FirstOrDefault()).Append(row_middle).Append(_named_input_suffix);
                                                _sbState.Append(m_shortcuts.GetState(_sbShortCut.ToString()));
                                                if (!string.IsNullOrEmpty(_sbState.ToString()))
                                                {
                                                    foreach (var BankPerStripeKV in GetGeminiLookupDictList(strip))
                                                    {
                                                        List<String> Names = BankPerStripeKV.Value;
                                                        if (Names.Count() == 0) continue;
                                                        // Bank lists are searched with the lowercased source
                                                        // name. When the source is not on that bank, IndexOf
                                                        // gives -1, and -1 is still written as the state.
                                                        int idx = Names.IndexOf(_sbState.ToString().ToLower());
                                                        // The state key is bank key + _gemini_bank_prefix +
                                                        // strip + the row's toggle suffix, giving one index
                                                        // per bank per row.
                                                        _sbGeminiBankShortcut.Append(BankPerStripeKV.Key).Append(_gemini_bank_prefix).Append(strip).Append(rowToggle[row_middle]);
                                                        m_shortcuts.SetState(_sbGeminiBankShortcut.ToString(), idx);
                                                        // Emptied right after each write so the next bank's
                                                        // key starts clean.
                                                        _sbGeminiBankShortcut.Length = 0;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Same key construction as the row branch, but the flag comes
                                    // from the strip's DSK delegate select state.
                                    var stripDskState = _sbDskDelegateSelectShortcut.Append(strip).Append(dskDelegateSelect).ToString();
                                    var stripeDesk = m_shortcuts.GetState(stripDskState);
                                    if (stripeDesk != null)
                                    {
                                        long dskSelectedFlag = 0;

                                        // Accepts Int64 or Int32 states. Any other type clears the
                                        // builder and skips the entry, for the same reason as in
                                        // the row branch.
                                        if (stripeDesk is Int64)
                                            dskSelectedFlag = (Int64)stripeDesk;
                                        else if (stripeDesk is Int32)
                                            dskSelectedFlag = Convert.ToInt64(stripeDesk);
                                        else
                                        {
                                            _sbDskDelegateSelectShortcut.Clear();
                                            continue;
                                        }

                                        // Same all-bits mask test as for rows, using the entry's
                                        // value in dskSelectedflag; only done while no DSK entry
                                        // has yet been written for this stripe.
                                        if ((dskSelectedflag[row_middle] & dskSelectedFlag) == dskSelectedflag[row_middle] && !skip_dsk)
                                        {
                                            _sbStripDelegateState.Append(strip).Append(_delegate);
                                            var stripeDelegateState = (string)m_shortcuts.GetState(_sbStripDelegateState.ToString());
                                            if (!string.IsNullOrEmpty(stripeDelegateState))
                                            {
                                                _sbShortCut.Append(stripeDelegateState.Split('|').FirstOrDefault()).Append(row_middle).Append(_named_input_suffix);
                                                _sbState.Append(m_shortcuts.GetState(_sbShortCut.ToString()));
                                                if (!string.IsNullOrEmpty(_sbState.ToString()))
                                                {
                                                    foreach (var BankPerStripeKV in GetGeminiLookupDictList(strip))
                                                    {
                                                        List<String> Names = BankPerStripeKV.Value;
                                                        if (Names.Count() == 0) continue;
                                                        int idx = Names.IndexOf(_sbState.ToString().ToLower());
                                                        // Every DSK entry writes to the one key ending in
                                                        // _dskrow_select_suffix; this is why skip_dsk stops
                                                        // later entries from overwriting it.
                                                        _sbGeminiBankShortcut.Append(BankPerStripeKV.Key).Append(_gemini_bank_prefix).Append(strip).Append(_dskrow_select_suffix);
                                                        m_shortcuts.SetState(_sbGeminiBankShortcut.ToString(), idx);
                                                        _sbGeminiBankShortcut.Length = 0;
                                                    }
                                                }
                                                // Set only when the delegate state was non-empty,
                                                // even if the source name state turned out empty.
                                                skip_dsk = true;
                                            }
                                        }
                                    }
                                }
                                // Empties every per-entry builder so the next _source_middle entry
                                // builds its keys from nothing.
                                _sbDskDelegateSelectShortcut.Clear();
                                _sbLayerFlagShortCut.Clear();
                                _sbShortCut.Clear();
                                _sbState.Clear();
                                _sbGeminiBankShortcut.Clear();
                                _sbStripDelegateState.Clear();
                            }
                        }
                        // Reset after every stripe, including stripes whose delegate state was
                        // empty.
                        _sbDelegateShortCut.Length = 0;
                        _sbDelegateState.Length = 0;
                    }

                }
            }
        }

        /// <summary>
        /// Shows a mix-out source on the a and c rows and clears the b and d rows. A source is
        /// shown only when every delegate in StripeDelegates has the same crosspoint state.
        /// </summary>
        private void SetMixOutGeminiState(string strip, List<string> StripeDelegates)
        {
            var mixOutState = string.Empty;
            // Takes at most the first three characters of the first sorted delegate. The same
            // prefix is built by HandleShortcut when it looks up the same bank lists.
            var StripeDelegateNoStripe = new string(StripeDelegates.First().Take(3).ToArray());
            List<string> DelStateValues = new List<string>();
            StripeDelegates.ForEach(del =>
            {
                // Delegates starting with _mix read crosspoint suffix 0, all others read suffix 1.
                var stripe_suffix = del.StartsWith(_mix) ? _stripe_output_crosspoint_suffix[0] : _stripe_output_crosspoint_suffix[1];
                sbMixOutShortcut.Length = 0;
                sbMixOutShortcut.Append(del).Append(stripe_suffix);
                DelStateValues.Add((string)m_shortcuts.GetState(sbMixOutShortcut.ToString()));
            });
            // Example: states ["cam1","cam1"] give "cam1", while ["cam1","cam2"] or all null leave
            // mixOutState empty. The caller's list comes from a non-empty split, so First has an
            // element.
            if (DelStateValues.All(item => item == DelStateValues.First()) && DelStateValues.First() != null) mixOutState = DelStateValues.First();
            sbMixOutName.Length = 0;
            // Maps the state to a surface name by a case-insensitive match on the key.
            var kvUI2SurfaceNamesMapping = dictUI2SurfaceMappings.Where(x => x.Key.ToLower() == mixOutState.ToLower()).FirstOrDefault();
            string strip_del;
            // Name precedence: the mapped surface name, then "-1" when the delegates disagree or
            // have no state, then the lowercased column id. If none applies, the name stays empty.
            if (kvUI2SurfaceNamesMapping.IsKeyValuePairNotDefault() && !string.IsNullOrEmpty(kvUI2SurfaceNamesMapping.Value))
            {
                sbMixOutName.Append(kvUI2SurfaceNamesMapping.Value);
            }
            else if (string.IsNullOrEmpty(mixOutState))
            {
                sbMixOutName.Append("-1");
            }
            else
            {
                var column = ColumnList.GetColumnList().GetColumnById(mixOutState);
                if (column != null)
                    sbMixOutName.Append(column.Id.ToLower());
            }

            // Forms the same strip + _underline + prefix key that HandleShortcut and
            // SendSourcesToLcds use for mix-out bank lists.
            strip_del = strip + _underline + StripeDelegateNoStripe;

            foreach (var BankPerStripeKV in GetGeminiLookupDictList(strip_del))
            {
                List<String> Names = BankPerStripeKV.Value;
                if (Names.Count() == 0) continue;
                // The index is -1 when the name is not in this bank's list.
                int idx = Names.IndexOf(sbMixOutName.ToString().ToLower());

                _sbGeminiBankShortcut.Length = 0;
                // The a and c rows get the found index, and the b and d rows are always set to -1.
                _sbGeminiBankShortcut.Append(BankPerStripeKV.Key).Append(_gemini_bank_prefix).Append(strip).Append(rowToggle[_a_row]);
                m_shortcuts.SetState(_sbGeminiBankShortcut.ToString(), idx);

                _sbGeminiBankShortcut.Length = 0;
                _sbGeminiBankShortcut.Append(BankPerStripeKV.Key).Append(_gemini_bank_prefix).Append(strip).Append(rowToggle[_b_row]);
                m_shortcuts.SetState(_sbGeminiBankShortcut.ToString(), -1);

                _sbGeminiBankShortcut.Length = 0;
                _sbGeminiBankShortcut.Append(BankPerStripeKV.Key).Append(_gemini_bank_prefix).Append(strip).Append(rowToggle[_c_row]);
                m_shortcuts.SetState(_sbGeminiBankShortcut.ToString(), idx);

                _sbGeminiBankShortcut.Length = 0;
                _sbGeminiBankShortcut.Append(BankPerStripeKV.Key).Append(_gemini_bank_prefix).Append(strip).Append(rowToggle[_d_row]);
                m_shortcuts.SetState(_sbGeminiBankShortcut.ToString(), -1);
            }
            sbMixOutName.Length = sbMixOutShortcut.Length;
        }

        /// <summary>
        /// Turns a bank button press into the shortcut that selects that source. The name looks
        /// like surface_bankN_function and the value is the pressed button index.
        /// </summary>
        protected void HandleShortcut(Object sender, ShortcutEventArgs args)
        {
            // expected shortcut name is exactly either: gemini_bank1_main_named_input, cs8242_bank1_main_named_input, tcs_bank1_main_named_input etc
            String[] thaItems = args.ShortcutName.Split('_');
            // At least three parts are needed: surface, bank and function.
            if (thaItems.Length <= 2)
                return;
            if (!(args.Value is Int32) || (int)args.Value < 0) return; // Y not use signed shorts and bytes generally: because then, you will need another int to specify it is -1 (its not necessary).
            Int32 keyIndex = (int)args.Value;

            String thaMainkbmkt = thaItems[0];
            Int32 bank = 1;
            String rowType = null;

            // The bank comes from the last character of the second part: "bank1" gives 1. A
            // non-digit makes TryParse set bank to 0, replacing the default 1.
            Int32.TryParse(thaItems[1].Last().ToString(), out bank);
            // "gemini_bank1_main_named_input" gives "main_named_input"; names starting with
            // "toggle" become e.g. "main_toggle_procamp".
            var functionName = String.Join("_", thaItems.Skip(2));
            if (functionName.StartsWith("toggle")) functionName = "main_" + functionName;
            // The first _rowTypes entry that prefixes the function name wins, so list order
            // matters when one type is a prefix of another.
            foreach (String type in _rowTypes)
            {
                if (functionName.StartsWith(type))
                {
                    rowType = type;
                    break;
                }
            }
            var isGemini = thaMainkbmkt.StartsWith(_gemini);
            if (!String.IsNullOrEmpty(rowType))
            {
                List<String> Surfacers;
                // For mix-out delegated row types, only presses ending in "rowtoggle_ac_row" send
                // anything, and every other press stops at the return below.
                if (IsDelegateMixOut(rowType, out Surfacers))
                {
                    if (args.ShortcutName.EndsWith("rowtoggle_ac_row"))
                        Surfacers.ForEach(mixoutDel =>
                        {
                            // Builds the same rowType + _underline + three-character key that
                            // SetMixOutGeminiState uses, so the pressed index refers to the same
                            // list.
                            var del = rowType + _underline + new string(mixoutDel.Take(3).ToArray());
                            foreach (var BankPerStripeKV in GetGeminiLookupDictList(del))
                            {
                                List<String> Names = BankPerStripeKV.Value;
                                if (Names.Count() == 0) continue;
                                // Presses beyond the end of a bank's list are ignored for that
                                // bank.
                                if (keyIndex >= Names.Count) continue;
                                var idx_source = Names.ElementAt(keyIndex);
                                if (!string.IsNullOrEmpty(idx_source))
                                {
                                    var stripe_suffix = mixoutDel.StartsWith(_mix) ? _stripe_output_crosspoint_suffix[0] : _stripe_output_crosspoint_suffix[1];
                                    var strShortcut = new StringBuilder();
                                    // Reverse mapping: finds the UI key whose surface value is
                                    // this name, falling back to the lowercased column id.
                                    var kvUI2SurfaceNamesMapping = dictUI2SurfaceMappings.Where(KV => KV.Value.Equals(idx_source)).FirstOrDefault();
                                    if (kvUI2SurfaceNamesMapping.IsKeyValuePairNotDefault())
                                    {
                                        strShortcut.Append(kvUI2SurfaceNamesMapping.Key);
                                    }
                                    else
                                    {
                                        Column column = ColumnList.GetColumnList().GetColumnById(idx_source);
                                        if (column != null)
                                            strShortcut.Append(column.Id.ToLower());
                                    }

                                    // A cloned event marked CreatedByDelegate carries the new name
                                    // and value, while the original is flagged Delegated; the
                                    // trigger runs asynchronously and keeps the original's logging
                                    // flag.
                                    ShortcutEventArgs a = args.Clone();
                                    a.ShortcutName = mixoutDel + stripe_suffix;
                                    a.CreatedByDelegate = true;
                                    a.Value = strShortcut.ToString();
                                    args.Delegated = true;
                                    m_shortcuts.TriggerShortcut(a.ShortcutName, a, ShortcutProcessing.Async, args.IsLogged);
                                    strShortcut.Length = 0;
                                }
                            }
                        });
                    return;
                }
                // Gemini surfaces take the bank stored per row type in dictGeminiBankPerStripe; if
                // none is stored, key stays default(SurfaceBank). Other surfaces use the bank
                // parsed from the name.
                GeminiSurfaceBankPerStripe geminiBankNumber = new GeminiSurfaceBankPerStripe();
                SurfaceBank key = default(SurfaceBank);
                if (isGemini)
                {
                    if (dictGeminiBankPerStripe.TryGetValue(rowType, out geminiBankNumber))
                        key = new SurfaceBank(_surfaceProduct, thaMainkbmkt, rowType, geminiBankNumber.Bank);
                }
                else
                {
                    key = new SurfaceBank(_surfaceProduct, thaMainkbmkt, rowType, bank);
                }

                if (_lookupDictionary.ContainsKey(key))
                {
                    bool isProcampFunction = functionName.EndsWith("_toggle_procamp");
                    bool isLiveMatteFunction = functionName.EndsWith("_toggle_livematte");

                    if (isProcampFunction || isLiveMatteFunction)
                    {
                        // Procamp and live matte presses carry a bit value, so the list index is
                        // its base-2 log: 8 gives 3, and 6 gives 2 after truncating about 2.58.
                        var idx = (int)Math.Log(keyIndex, 2);
                        if (idx >= _lookupDictionary[key].Count || idx < 0) return;

                        var colName = _lookupDictionary[key][idx];
                        Column col = ColumnList.GetColumnList().GetColumnByName(colName);
                        // Each press flips the column input's UI-enabled flag rather than
                        // triggering a shortcut.
                        if (col != null && col.Input != null)
                        {
                            if (isProcampFunction)
                                col.Input.Procamp.IsUiEnabled = !col.Input.Procamp.IsUiEnabled;
                            else if (isLiveMatteFunction)
                                col.Input.Matte.IsUiEnabled = !col.Input.Matte.IsUiEnabled;
                        }
                    }
                    else
                    {
                        if (_lookupDictionary[key].Count() > keyIndex)
                        {
                            String sourceName = _lookupDictionary[key][keyIndex];
                            Object value = sourceName;
                            String shortcutSuffix = "named_input";

                            // A source with a color group translation, on a non-rowtoggle
                            // function, is sent as that group value on a _select/color_group
                            // shortcut: "main_a_row" becomes "main_a_select_color_group".
                            if (_colorGroupTranslations.ContainsKey(sourceName) && !functionName.Contains("rowtoggle"))
                            {
                                value = _colorGroupTranslations[sourceName];
                                shortcutSuffix = "color_group";
                                if (!functionName.Contains("rowtoggle"))
                                    functionName = functionName.Replace("_row", "_select");
                                // Check if Color group is already selected.
                                // We do it here (at an end lookup based) for multiStripe
                                Object state = m_shortcuts.GetState(String.Join("_", new String[] { functionName, shortcutSuffix }));
                                // Pressing the group already selected sends -1 instead, but only
                                // when both state and value are Int32.
                                if (state is Int32 && value is Int32 && (Int32)state == (Int32)value)
                                    value = -1;
                            }
                            ShortcutEventArgs a = args.Clone();
                            // Without a translation this gives e.g. "main_a_row_named_input"
                            // carrying the source name.
                            a.ShortcutName = String.Join("_", new String[] { functionName, shortcutSuffix });
                            a.CreatedByDelegate = true;
                            a.Value = value;
                            args.Delegated = true;
                            m_shortcuts.TriggerShortcut(a.ShortcutName, a, ShortcutProcessing.Async, args.IsLogged);
                        }
                    }
                }
            }
        }

        protected void HandleMiniCSShortcut(Object sender, ShortcutEventArgs args)
        {
            // Names starting with "swit45" use that prefix and all others use "minics"; the prefix
            // then picks the keys and the lookup surface.
            String minicsKey = args.ShortcutName.StartsWith("swit45") ? "swit45" : "minics";
            Dictionary<String, String> shortcut_row = new Dictionary<String, String>
                {
                    { minicsKey + "_bank1_a_row", "main" }, { minicsKey + "_bank1_b_row", "main" }, { minicsKey + "_bank1_toprow", "virtualinputs_dskrow" },
                    { minicsKey + "_bank2_a_row", "main" }, { minicsKey + "_bank2_b_row", "main" }, { minicsKey + "_bank2_toprow", "virtualinputs_dskrow" }
                };
            SurfaceBank key = default(SurfaceBank);
            // The bank comes from _cS.Alt and not from the bank in the shortcut name, so
            // "minics_bank1_a_row" with Alt set reads the bank 2 list.
            Int32 bank = _cS.Alt ? 2 : 1;
            String rowtype;
            if (shortcut_row.TryGetValue(args.ShortcutName, out rowtype))
            {
                key = new SurfaceBank(_surfaceProduct, minicsKey, rowtype, bank);
                List<String> sourceNames = null;
                Int32 keyIndex;
                if (_lookupDictionary.TryGetValue(key, out sourceNames) && args.Value is Int32)
                {
                    keyIndex = (Int32)args.Value;
                    if (keyIndex >= 0 && keyIndex < sourceNames.Count)
                    {
                        // Removes the bank part: "minics_bank2_a_row" gives
                        // "minics_a_row_named_input". Empty source names are not sent.
                        String outShortcut = args.ShortcutName.Replace("_bank1", String.Empty).Replace("_bank2", String.Empty) + "_named_input";
                        String value = sourceNames[keyIndex];
                        if (!String.IsNullOrEmpty(value))
                        {
                            m_shortcuts.TriggerShortcut(outShortcut, value);
                        }
                    }
                }
            }
        }

        protected void HandleMiniCSState(Object sender, FeedbackEventArgs args)
        {
            // Feedback direction: the value is a column index, and for both banks the button index
            // of that column is written to the bank's row state.
            String minicsKey = args.ShortcutName.StartsWith("swit45") ? "swit45" : "minics";
            Int32 sourceIndex;
            if (args.Value is Int32)
            {
                sourceIndex = (Int32)args.Value;
                // obj - shortcut name, value - Value List
                var shortcut_state = new Dictionary<String, List<String>>
                    {
                        { minicsKey + "_a_row", new List<String>{ "", minicsKey + "_bank1_a_row", minicsKey + "_bank2_a_row" } },
                        { minicsKey + "_b_row", new List<String>{ "", minicsKey + "_bank1_b_row", minicsKey + "_bank2_b_row" } },
                        { minicsKey + "_toprow", new List<String>{ "", minicsKey + "_bank1_toprow", minicsKey + "_bank2_toprow" } }
                    };
                var inputName = sourceIndex.ToString();
                var col = ColumnList.GetColumnList().GetColumnByColumnIndex(sourceIndex);
                // The top row reads the virtualinputs_dskrow lists, and the a and b rows read
                // main.
                var rowType = args.ShortcutName == minicsKey + "_toprow" ? "virtualinputs_dskrow" : "main";

                var surface = minicsKey;
                // Nothing is written unless the column exists and this surface is in
                // _connectedSurfaces.
                if (col != null && _connectedSurfaces.Contains(surface))
                {
                    foreach (var bank in Enumerable.Range(1, 2))
                    {
                        var key = new SurfaceBank(_surfaceProduct, surface, rowType, bank);
                        List<String> keys = new List<String>();
                        if (_lookupDictionary.TryGetValue(key, out keys))
                        {
                            // -1 is written when the column id, lowercased, is not in that bank's
                            // list.
                            var idx = keys.IndexOf(col.Id.ToLower());
                            var shortCut = shortcut_state[args.ShortcutName][bank];
                            m_shortcuts.SetState(shortCut, idx);
                        }
                    }
                }
            }
        }

        // This method does a lookup for current states of tcs rows 
        // Another oddity, under "bank1 dsk row": We lookup both bank 1 and bank 2 in the same method: this is because our way of displaying the TCS dsk row is sometimes bank1 - sometimes bank2
        // depending on what was selected before (this is a good solution, since we can allow full upstream and downstream key selection without it disturbing each other).
        protected void HandleTCSShortcut(Object sender, ShortcutEventArgs args)
        {
            SurfaceBank key = default(SurfaceBank);
            Int32 keyIndex;
            Int32 bank = _cS.Alt ? 2 : 1;
            // A and b row presses are dropped while the tcs_delegate state is "audio". Otherwise
            // the bank follows _cS.Alt and the press becomes tcs_a_row_named_input or
            // tcs_b_row_named_input.
            if (ControlsHelper.FastEquals(args.ShortcutName, "tcs_main_virtualinputs_a_row") || ControlsHelper.FastEquals(args.ShortcutName, "tcs_main_virtualinputs_b_row"))
            {
                var del = m_shortcuts.GetState("tcs_delegate");
                var dels = del as string;
                if (dels != null && ControlsHelper.FastEquals(dels, "audio"))
                    return;
                key = new SurfaceBank(_surfaceProduct, "tcs", "main_virtualinputs", bank);
                List<String> sourceNames = null;
                if (_lookupDictionary.TryGetValue(key, out sourceNames) && args.Value is Int32)
                {
                    keyIndex = (Int32)args.Value;
                    if (keyIndex >= 0 && keyIndex < sourceNames.Count)
                    {
                        String outShortcut = args.ShortcutName.Contains("_a_") ? args.ShortcutName.Replace("tcs_main_virtualinputs_a_row", "tcs_a_row_named_input") : args.ShortcutName.Replace("tcs_main_virtualinputs_b_row", "tcs_b_row_named_input");
                        String value = sourceNames[keyIndex];
                        if (!String.IsNullOrEmpty(value))
                        {
                            m_shortcuts.TriggerShortcut(outShortcut, value);
                        }
                    }
                }
            }
            else if (args.ShortcutName.StartsWith("tcs_main_virtualinputs_dskrow_bank"))
            {
                // Here the bank comes from the name suffix, not from Alt, and both banks send to
                // tcs_dsk_select_named_input. Names with neither suffix do nothing.
                var isBank1 = args.ShortcutName.EndsWith("_bank1");
                var isBank2 = args.ShortcutName.EndsWith("_bank2");
                if (isBank1 || isBank2)
                {
                    key = new SurfaceBank(_surfaceProduct, "tcs", "main_virtualinputs", isBank1 ? 1 : 2);
                    List<String> sourceNames = null;
                    if (_lookupDictionary.TryGetValue(key, out sourceNames) && args.Value is Int32)
                    {
                        keyIndex = (Int32)args.Value;
                        if (keyIndex >= 0 && keyIndex < sourceNames.Count)
                        {
                            String outShortcut = "tcs_dsk_select_named_input";
                            String value = sourceNames[keyIndex];
                            if (!String.IsNullOrEmpty(value))
                            {
                                m_shortcuts.TriggerShortcut(outShortcut, value);
                            }
                        }
                    }
                }
            }
        }

        // Catcher for TCSvsCS8242 menu select shortcut handling
        protected void TranslateCSesShortcutChange(Object sender, ShortcutEventArgs args)
        {
            String inShortcut = args.ShortcutName;
            if (args.Value is Int32)
            {
                // Only Int32 values are forwarded, wrapped as a nullable preset.
                Int32? preset = new Int32?((Int32)args.Value);
                String[] oldTestes = { "cs8000_", "tc1l_", "strip1_", "strip2_", "strip3_", "strip4_" };
                // Removes the first matching prefix and stops, so "strip2_x" is retriggered as
                // "x". Framebuffer names carry the preset under the "preset" key, and all others
                // carry it as the value.
                foreach (String oldTest in oldTestes)
                    if (inShortcut.StartsWith(oldTest))
                    {
                        ShortcutEventArgs a = new ShortcutEventArgs();
                        a.ShortcutName = inShortcut.ReplaceFirst(oldTest, String.Empty);
                        if (inShortcut.Contains("framebuffer"))
                            a.SetValue("preset", preset);
                        else
                            a.Value = preset;
                        m_shortcuts.TriggerShortcut(a.ShortcutName, a);
                        break;
                    }
            }
        }

        /// <summary>
        /// Does nothing unless GeminiConnected. Stripe bitmaps are set first, then each stripe's
        /// LCD names are filled and sent.
        /// </summary>
        protected void SendSourcesToLcds()
        {
            if (!GeminiConnected) return;

            SetGeminiBitmapsForAllStripes();

            _stripes_prefix.ForEach(strip =>
            {
                var del = m_shortcuts.GetState(strip + _delegate);
                if (!string.IsNullOrEmpty((string)del))
                {
                    List<String> StripeDelegates = ((string)del).Split('|').ToList();
                    StripeDelegates.Sort();
                    var FirstStripeDelegate = StripeDelegates.First();
                    var mixOutDel = false;
                    // Mix-out is decided here by the whitespace-stripped, lowercased
                    // TheMixOutNames keys, not by the _stripe_mix_out_middle list used when
                    // setting lit states.
                    mixOutDel = TheMixOutNames.Select(KV => KV.Key.RemoveWhitespace().ToLower()).Contains(FirstStripeDelegate);
                    int stripeIndex = strip.ExtractNumbersAsInt();
                    if (mixOutDel)
                    {
                        var strip_del = strip + _underline + new string(FirstStripeDelegate.Take(3).ToArray());
                        foreach (var BankPerStripeKV in GetGeminiLookupDictList(strip_del))
                        {
                            List<String> Names = BankPerStripeKV.Value;
                            if (Names.Count() == 0) continue;
                            var ThaList = new List<String>();
                            // Adds exactly one display name per list entry so LCD positions match
                            // button indices. It tries the mix-out name, then the UI mapping, then
                            // the column short name, and finally an empty string.
                            Names.ForEach(src =>
                            {
                                Column col = null;
                                var mixNames = TheMixOutNames.Where(KV => KV.Key.RemoveWhitespace().ToLower().Equals(src)).FirstOrDefault();
                                var kvUI2SurfaceNamesMapping = dictUI2SurfaceMappings.Where(KV => KV.Value.Equals(src)).FirstOrDefault();
                                if (mixNames.IsKeyValuePairNotDefault()) ThaList.Add(mixNames.Value);
                                else if (kvUI2SurfaceNamesMapping.IsKeyValuePairNotDefault()) ThaList.Add(kvUI2SurfaceNamesMapping.Value);
                                else if ((col = ColumnList.GetColumnList().GetColumnById(src)) != null) ThaList.Add(col.CustomShortName);
                                else ThaList.Add(string.Empty);
                            });

                            // Every LCD panel type is filled for the stripe before any panel sends
                            // that stripe's state.
                            _cSLCDPanelsPerGeminiType.ForEach(geminiType => geminiType.Value.FillByStripFromList(stripeIndex, ThaList.ToList()));
                            _cSLCDPanelsPerGeminiType.ForEach(geminiType => geminiType.Value.SendLCDStateForStrip(stripeIndex));
                        }
                    }
                    else
                    {
                        // Non-mix-out stripes use the per-stripe sender and attach handlers for
                        // the DSK delegate flags and the DSK select state of this stripe.
                        SendSourcesToLcd(strip);
                        m_shortcuts.AttachToStateChange(strip + "_select_dskrow_delegate_flags", DskRowDelegateFlags);
                        m_shortcuts.AttachToStateChange(strip + "_dsk" + stripeIndex + "_select_named_input", DskSelectNamedInput);
                    }
                }
            });

        }

        /// <summary>
        /// Picks the delegate each connected surface should show. A session attribute containing
        /// '|' takes precedence; otherwise the stripe's delegate state is used.
        /// </summary>
        void SetGeminiBitmapsForAllStripes()
        {
            foreach (var stripeToSurfaces in GeminiSurfacesPerStrip)
            {
                foreach (var geminiSurface in stripeToSurfaces.Value)
                {
                    if (geminiSurface.Connected)
                    {
                        string strip = stripeToSurfaces.Key;
                        string strip_delegate = strip + _delegate;
                        string sessionAttrib = SessionHandler.GetSessionHandler().GetAttribute(strip + "_oled_delegates");
                        if (sessionAttrib.Contains("|"))
                        {
                            SetGeminiBitmapForStripe(strip, geminiSurface, sessionAttrib);
                            continue;
                        }
                        // A non-string or missing state reads as null here, and like an empty
                        // string it falls back to "main".
                        string strStripDelegate = m_shortcuts.GetState(strip_delegate) as string;
                        if (strStripDelegate != null)
                        {
                            if (!string.IsNullOrEmpty(strStripDelegate))
                            {
                                SetGeminiBitmapForStripe(strip, geminiSurface, strStripDelegate);
                            }
                            else //Delegate is empty, send main
                            {
                                SetGeminiBitmapForStripe(strip, geminiSurface, "main");
                            }
                        }
                        else //Delegate is not set, send main
                        {
                            SetGeminiBitmapForStripe(strip, geminiSurface, "main");
                        }

                    }
                }
            }
        }

    }

}
