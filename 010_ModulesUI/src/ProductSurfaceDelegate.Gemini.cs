/*
 * Turns control-surface shortcut events into switcher actions and keeps surface button states in
 * step with modifier keys. A numeric button value is used as an index into per-surface input-name
 * lists held in _lookupDictionary under SurfaceBank keys, and the chosen name is fired as a
 * record_replay_cs shortcut. Joystick delegate shortcuts are relayed without their tcs_ prefix,
 * and joystick flag feedback is reduced to one stored flag. Modifier changes either defer a
 * Ctrl+Alt update or refresh the Gemini display and re-light the select-input buttons of each
 * surface for bank 1 or 2. GeminiSurfaceBankPerStripe resolves which bank a stripe uses, and
 * GeminiSurface holds the bitmap text of its two stripes.
 */
using Components.UI.Controls;
using Components.UI.Styles;
using Components.UI.Shortcuts;
using Framework.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using FrameWork.Versions.Base.CLR;
using Components.UI.Switcher;
using Components.UI.Services.Services;
using Components.UI.Switcher.Entities;
using FrameWork.Win32Utilities;

namespace Modules.UI
{
    public partial class ProductSurfaceDelegate
    {
        private enum Stripe { strip1 = 0, strip2, strip3, strip4 }

        #region Shortcut intercepting functions
        /// <summary>
        /// Resolves a record/replay add-select press to an input name and fires record_replay_cs
        /// with replay:false, adding dur_factor:2 when the shortcut name ends in _x2dur. Names
        /// starting with _gemini search banks 1 to 3 of every connected Gemini surface. Other names
        /// use their first underscore segment as the surface, the row "main", and bank 2 while
        /// _cS.Alt is set, otherwise bank 1.
        /// </summary>
        private void OnRecordReplayAddSelectChanged(object sender, ShortcutEventArgs e)
        {
            // The Gemini path reads segment index 2 as the row type, so its names need at least
            // three underscore-separated parts or ElementAt throws.
            var split = e.ShortcutName.Split('_');

            // A value that is not a boxed int becomes null here and the handler returns below
            // without firing anything.
            var val = e.Value as int?;            
            var extended = e.ShortcutName.Contains("2");
            var replayDur = e.ShortcutName.EndsWith("_x2dur");

            string shortCut = @"record_replay_cs";

            if (val == null) return;

                        
            //GEMINI CONSOLE          
            if (e.ShortcutName.StartsWith(_gemini))
            {
                bool idBanksShortcutExecuted = false;

                //new rule: SET MAX of 3, since Gemini no longer supports 4 preset bank per strip.

                StringBuilder _sb = new StringBuilder().Append(split.ElementAt(2));

                GeminiSurfaceBankPerStripe gs_ = new GeminiSurfaceBankPerStripe();
                

                // Banks are tried in order 1, 2, 3 and the first list that holds the index wins.
                // For example, with val 5, a bank 1 list of 4 names and a bank 2 list of 8, the
                // name at position 5 of bank 2 is fired.
                foreach (var bank in Enumerable.Range(1, 3))
                {

                    // One entry per connected Gemini surface that has a list for this row and
                    // bank; the first list long enough stops the search.
                    foreach(KeyValuePair<string, List<string>> kv in GetGeminiLookupDictList(_sb.ToString(), bank))
                    {
                        var idlist = kv.Value;
                        // Both bounds are checked here, so negative values and values past the end
                        // of the list are skipped and the next surface or bank is tried.
                        if (val >= 0 && val < idlist.Count)
                        {
                            // Gemini names are sent as stored, while the path for other consoles
                            // uppercases them.
                            string vName = idlist[val.Value];
                            if (replayDur) { 
                                m_shortcuts.TriggerShortcut(shortCut, "name:" + vName + "|replay:false|dur_factor:2");
                            }
                            else {
                                m_shortcuts.TriggerShortcut(shortCut, "name:" + vName + "|replay:false");
                            }

                            idBanksShortcutExecuted = true;
                            // Leaves the surface loop; the flag then stops the bank loop, so at
                            // most one shortcut fires per press.
                            break;
                        }
                    }

                    if (idBanksShortcutExecuted)
                    {
                        break;
                    }

                }
            }
            else //OLD CONSOLES
            {
                Dictionary<string, List<string>> idListDictionary = new Dictionary<string, List<string>>();

                var surface = split.FirstOrDefault();
                var rowType = @"main";
                // The Alt state picks the bank for these consoles, where the Gemini path searches
                // all three banks instead.
                var bank = _cS.Alt ? 2 : 1;



                if(!string.IsNullOrEmpty(surface) && val != null)
                {
                    SurfaceBank key = new SurfaceBank(_surfaceProduct, surface, rowType, bank);
                    List<string> idList = null;

                    if (_lookupDictionary.TryGetValue(key, out idList))
                    {

                        idListDictionary[surface] = idList;

                        // Only the upper bound is tested here; val is known to be non-null from
                        // the earlier return.
                        if (val.Value < idListDictionary[surface].Count)
                        {
                            string vName = idListDictionary[surface][val.Value];


                            // Empty entries in a list are treated as unassigned buttons and fire
                            // nothing.
                            if (!string.IsNullOrEmpty(vName))
                            {
                                if (replayDur)
                                {
                                    m_shortcuts.TriggerShortcut(shortCut, "name:" + vName.ToUpper() + "|replay:false|dur_factor:2");
                                }
                                else
                                {
                                    m_shortcuts.TriggerShortcut(shortCut, "name:" + vName.ToUpper() + "|replay:false");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Relays a tcs_ joystick delegate shortcut under its name with every "tcs_" removed, so
        /// tcs_x becomes x, passing the same int value, and then triggers the delegate popup.
        /// Non-int values are ignored.
        /// </summary>
        private void OnTcsJoystickDelegateChanged(object sender, ShortcutEventArgs e)
        {
            if (e.Value is int iGroup) {                                   
                   string newShortcut = e.ShortcutName.Replace("tcs_", "");
                   m_shortcuts.TriggerShortcut(newShortcut, e.Value);
                   m_shortcuts.TriggerShortcut("tcs_joystick_delegate_popup", true);            
            }
        }

        /// <summary>
        /// Reduces joystick flag feedback to one stored flag in tcs_joystick_delegate_flags. Each
        /// mask is 2 raised to the position of its option in JoystickDelegate.JoystickOptions, so
        /// only a value equal to exactly one mask is stored; a value with several bits set matches
        /// no branch and leaves the state as it was.
        /// </summary>
        protected void TcsJoystickDelegateStateChanges(object sender, FeedbackEventArgs args)
        {
            if (args.Value is long iJFlags)
            {
                // For example, an option at index 2 gives mask 4. An option absent from the list
                // gives IndexOf -1 and Pow 0.5, which Convert.ToInt64 rounds to 0.
                long Virtual_ZOOM  = Convert.ToInt64(Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.VIRTUAL_ZOOM_PREFIX)));
                long MAIN_DSK1     = Convert.ToInt64(Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.MAIN_DSK1_PREFIX)));
                long MAIN_DSK2     = Convert.ToInt64(Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.MAIN_DSK2_PREFIX)));
                long VI_DSK1 = Convert.ToInt64(Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.VI_DSK1_PREFIX)));
                long VI_DSK2 = Convert.ToInt64(Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.VI_DSK2_PREFIX)));
                long VI_ROW_A = Convert.ToInt64(Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.VI_ROW_A_PREFIX)));
                long VI_ROW_B = Convert.ToInt64(Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.VI_ROW_B_PREFIX)));

                //safety check
                if (m_shortcuts.GetState(@"virtualinputs_delegate") is string _s_tmp)
                { 
                        if(iJFlags == Virtual_ZOOM)
                        {               
                            m_shortcuts.SetState(@"tcs_joystick_delegate_flags", Virtual_ZOOM);
                        }
                        else if (iJFlags == MAIN_DSK1 || iJFlags == VI_DSK1)
                        {
                            // The main DSK1 and virtual-input DSK1 flags are both stored as
                            // VI_DSK1, and the DSK2 branch below does the same with VI_DSK2.
                            m_shortcuts.SetState(@"tcs_joystick_delegate_flags", VI_DSK1);
                        }
                        else if (iJFlags == MAIN_DSK2 || iJFlags == VI_DSK2)
                        {
                            m_shortcuts.SetState(@"tcs_joystick_delegate_flags", VI_DSK2);
                        }
                        else if (iJFlags == VI_ROW_A)
                        {
                            m_shortcuts.SetState(@"tcs_joystick_delegate_flags", VI_ROW_A);
                        }
                        else if (iJFlags == VI_ROW_B)
                        {
                            m_shortcuts.SetState(@"tcs_joystick_delegate_flags", VI_ROW_B);
                        }
                }
                
            }
        }



        private void OnSurfaceMacroChanged(object sender, ShortcutEventArgs e)
        {
        }
        

        #endregion


        #region Utilities and setters
        /// <summary>
        /// Builds a map from each connected Gemini surface name to its lookup list for this row
        /// type and bank. Surfaces without a list are left out, so the result can be empty. When no
        /// bank is given, the bank comes from dictGeminiBankPerStripe under the first underscore
        /// segment of the row type.
        /// </summary>
        private Dictionary<string, List<string>> GetGeminiLookupDictList(string RowType, int? Bank = null) {

            Dictionary<string, List<string>> idListDictionary = new Dictionary<string, List<string>>();            

            string[] rowTypeParts = RowType.Split('_');

            GeminiSurfaceBankPerStripe gs_ = new GeminiSurfaceBankPerStripe();


            // If no bank was passed and the stripe has no entry, Bank stays null and Bank.Value
            // below throws InvalidOperationException once a Gemini surface is connected.
            if(!Bank.HasValue && dictGeminiBankPerStripe.TryGetValue(rowTypeParts.FirstOrDefault(), out gs_))
            {
                // Bank yields the shared GlobalBank while the entry is global, otherwise its own
                // StripeBank.
                Bank = gs_.Bank;
            }

            foreach (var surface in _connectedSurfaces)
            {
                if (surface.StartsWith(_gemini))
                {
                    SurfaceBank key = new SurfaceBank(_surfaceProduct, surface, RowType, Bank.Value);
                    List<string> idList = null;

                    if (_lookupDictionary.TryGetValue(key, out idList))
                    {
                        idListDictionary[surface] = idList;                      
                    }
                }
            }

            return idListDictionary;
        }


        /// <summary>
        /// Returns the static array itself, so every caller shares the same instance.
        /// </summary>
        public static string[] GetStripeNames()
        {
            return _stripes_prefix;
        }

        /// <summary>
        /// Reacts to modifier key changes, but only after Switcher.bLoadedAllSwitcherPreset is set
        /// and when the sender is a ControlSurface. Ctrl+Alt without Shift, with
        /// GeminiIndividualStripSupport on, is deferred by 55.5 ms. Any other combination first
        /// refreshes the Gemini display and then handles the key by name: shift refreshes DSK
        /// source states for the THREED product, and select_input or alt re-lights the select-input
        /// buttons.
        /// </summary>
        private void pa(object o, Components.UI.Services.Interfaces.Services.ModifierKeyChangedEventArgs e)
        {
            if (Switcher.bLoadedAllSwitcherPreset)
            {
                if (o is ControlSurface cControlSurface)
                {
                    Utilities.FrameworkDebugOutput(string.Format("{0},{1},{2},{3}", Versioning.GeminiIndividualStripSupport.ToString(), _cS.Shift.ToString(), _cS.Ctrl.ToString(), _cS.Alt.ToString()), "CS-GEMINI");

                    if (Versioning.GeminiIndividualStripSupport && !_cS.Shift && _cS.Ctrl && _cS.Alt)
                    {
                        //This code ensures the "deferred" call, to avoid issues while updating CNTRL + ALT
                        //(in case you press and hold SHIFT+CNTRL+ALT)
                        Utilities.FrameworkDebugOutput("_cS.Ctrl && _cS.Alt", "CS-GEMINI");
                        _deferUpdatingCntrlAlt.Defer(TimeSpan.FromMilliseconds(55.5));
                    }
                    else {
                        // Runs on every non-deferred modifier change, before the key-specific
                        // handling below.
                        GeminiDisplay();

                        if (ControlsHelper.FastEquals(e.ModifierKey, @"dlgt_stripe"))
                        {
                            if (_cS.DlgtStripe)
                            {

                            }
                        }
                        else if (ControlsHelper.FastEquals(e.ModifierKey, @"shift"))
                        {
                            if (_cS.Shift)
                            {
                                // Replays the stored DSK source through TranslateTCSStateChange so
                                // the surface shows it again. Any other string delegate value sets
                                // both DSK row bank states to -1, and a non-string value does
                                // nothing.
                                if (_currentProduct == ProductType.THREED.ToString())
                                {
                                    var selectedDSK = m_shortcuts.GetState(@"tcs_dsk_src_delegate");

                                    if (selectedDSK is string dsk)
                                    {
                                        if (ControlsHelper.FastEquals(dsk, @"dsk1"))
                                        {
                                            var dsk1Src = m_shortcuts.GetState(@"tcs_dsk1_select_named_input");
                                            TranslateTCSStateChange(null, new FeedbackEventArgs() { ShortcutName = @"tcs_dsk1_select_named_input", Value = dsk1Src });
                                        }
                                        else if (ControlsHelper.FastEquals(dsk, @"dsk2"))
                                        {
                                            var dsk2Src = m_shortcuts.GetState(@"tcs_dsk2_select_named_input");
                                            TranslateTCSStateChange(null, new FeedbackEventArgs() { ShortcutName = @"tcs_dsk2_select_named_input", Value = dsk2Src });
                                        }
                                        else
                                        {
                                            m_shortcuts.SetState(@"tcs_main_virtualinputs_dskrow_bank1", -1);
                                            m_shortcuts.SetState(@"tcs_main_virtualinputs_dskrow_bank2", -1);

                                        }
                                    }

                                }
                            }
                        }
                        else if (ControlsHelper.FastEquals(e.ModifierKey, @"select_input") ||
                            ControlsHelper.FastEquals(e.ModifierKey, @"alt") && _cS.SelectInput)
                        {
                            // This branch runs for the select_input key, or for alt while
                            // _cS.SelectInput is set, because && binds tighter than ||. Nothing is
                            // re-lit while follow_preview is true.
                            var follow = m_shortcuts.GetState(@"follow_preview");

                            if (follow != null && follow is bool fw && fw)
                            {
                                return;
                            }
                            var _selectedInput = m_shortcuts.GetState(@"select_input");

                            if (_selectedInput != null)
                            {
                                Dictionary<string, List<string>> idListDictionary = new Dictionary<string, List<string>>();
                                Dictionary<string, List<string>> idListDictionary2 = new Dictionary<string, List<string>>();

                                var rowType = @"virtualinputs_dskrow";
                                var bank = _cS.Alt ? 2 : 1;

                                // Every surface in this fixed list is checked, and each one is
                                // looked up in both banks whatever the Alt state.
                                var supportedSurfaces = new string[] { @"cs450", @"cs850", @"cs8000", @"tc1l", @"tcs" };

                                foreach (var surface in supportedSurfaces)
                                {
                                    List<string> idList = null;

                                    SurfaceBank key = new SurfaceBank(_surfaceProduct, surface, rowType, 1);
                                    int idx = -1;
                                    if (_lookupDictionary.TryGetValue(key, out idList))
                                    {
                                        idListDictionary[surface] = idList;
                                        // The cast throws InvalidCastException if the select_input
                                        // state holds a non-string value. IndexOf leaves -1 when
                                        // the name is not in the list.
                                        idx = idListDictionary[surface].IndexOf((string)_selectedInput);
                                    }

                                    SurfaceBank key2 = new SurfaceBank(_surfaceProduct, surface, rowType, 2);
                                    int idx2 = -1;

                                    if (_lookupDictionary.TryGetValue(key2, out idList))
                                    {
                                        idListDictionary2[surface] = idList;
                                        idx2 = idListDictionary2[surface].IndexOf((string)_selectedInput);
                                    }

                                    // The active bank's index is lit directly. If the input is
                                    // only in the other bank, select_input is set to 255 and the
                                    // index goes to the blink state. For example, with Alt up, idx
                                    // -1 and idx2 3 give select_input 255 and blink 3. When
                                    // neither bank holds the input, the states of that surface are
                                    // left unchanged.
                                    if (bank == 1)
                                    {
                                        if (idx != -1)
                                        {
                                            m_shortcuts.SetState(surface + @"_select_input", idx);
                                        }
                                        else if (idx2 != -1)
                                        {
                                            m_shortcuts.SetState(surface + @"_select_input", 255);
                                            m_shortcuts.SetState(surface + @"_select_input_blink", idx2);
                                        }
                                    }
                                    else if (bank == 2)
                                    {
                                        if (idx != -1)
                                        {
                                            m_shortcuts.SetState(surface + @"_select_input", 255);
                                            m_shortcuts.SetState(surface + @"_select_input_blink", idx);
                                        }
                                        else if (idx2 != -1)
                                        {
                                            m_shortcuts.SetState(surface + @"_select_input", idx2);
                                        }
                                    }
                                }

                            }

                        }
                    }
                }
            }

        }
        #endregion
    }


    /// <summary>
    /// Chooses the bank for one stripe. While IsGlobalBank is set, Bank returns the static
    /// GlobalBank, which starts at 1 and is shared by every instance. A new instance also copies
    /// the current GlobalBank into StripeBank, so with GlobalBank 2, clearing IsGlobalBank still
    /// gives Bank 2 until StripeBank is changed.
    /// </summary>
    public class GeminiSurfaceBankPerStripe
    {
        public bool IsGlobalBank;
        public static int GlobalBank;
        public int StripeBank;
        public int Bank
        {
            get { return IsGlobalBank ? GlobalBank : StripeBank; }
        }

        static GeminiSurfaceBankPerStripe()
        {
            GlobalBank = 1;
        }

        public GeminiSurfaceBankPerStripe()
        {
            IsGlobalBank = true;
            StripeBank = GlobalBank;
        }

    }


    /// <summary>
    /// One Gemini surface with two named stripes, each with its bitmap text held in a reused
    /// StringBuilder. SelectedStripe decides which of the two GetStripeBitmap returns.
    /// </summary>
    public class GeminiSurface
    {
        public readonly string SurfaceName;

        public string BitmapId { get; set; }

        private Pair<string, StringBuilder> _stripeBitmap1st;
        private Pair<string, StringBuilder> _stripeBitmap2nd;

        public int StripeIndex { get; set; }
        public string SelectedStripe { get; set; }

        private bool _connected;
        public bool Connected
        {
            get { return _connected; }
            // Setting false clears both bitmaps so stale text is not shown on reconnect; setting
            // true leaves them as they are.
            set
            {
                _connected = value;

                if(!_connected)
                {
                    _stripeBitmap1st.Second.Length = 0;
                    _stripeBitmap2nd.Second.Length = 0;
                }
            }
        }

        public GeminiSurface(string SurfName, string strip1st, string strip2nd)
        {
            SurfaceName = SurfName;

            _stripeBitmap1st = new Pair<string, StringBuilder>(strip1st, new StringBuilder());
            _stripeBitmap2nd = new Pair<string, StringBuilder>(strip2nd, new StringBuilder());
        }

        #region Utilities and Setters
        /// <summary>
        /// Returns an empty string when SelectedStripe matches neither stripe name.
        /// </summary>
        public string GetStripeBitmap()
        {
            var strip = SelectedStripe;
            if (ControlsHelper.FastEquals(_stripeBitmap1st.First, strip))
            {
                return _stripeBitmap1st.Second.ToString();
            }
            else if (ControlsHelper.FastEquals(_stripeBitmap2nd.First, strip))
            {
                return _stripeBitmap2nd.Second.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns false only when the stripe is known and already holds this bitmap, so callers
        /// can skip redundant updates. An unknown stripe name stores nothing but still returns
        /// true.
        /// </summary>
        public bool SetStripeBitmap(string strip, string bitmap)
        {
            if (ControlsHelper.FastEquals(_stripeBitmap1st.First, strip))
            {
                if (BitmapEquals(strip, bitmap))
                    return false;

                // Clearing Length and appending reuses the same builder rather than allocating a
                // new one.
                _stripeBitmap1st.Second.Length = 0;
                _stripeBitmap1st.Second.Append(bitmap);

            }
            else if (ControlsHelper.FastEquals(_stripeBitmap2nd.First, strip))
            {
                if (BitmapEquals(strip, bitmap)) 
                    return false;

                _stripeBitmap2nd.Second.Length = 0;
                _stripeBitmap2nd.Second.Append(bitmap);
            }

            return true;
        }

        /// <summary>
        /// An unknown stripe name gives false.
        /// </summary>
        public bool BitmapEquals(string strip, string bitmap)
        {
            if (ControlsHelper.FastEquals(_stripeBitmap1st.First, strip))
            {
                return ControlsHelper.FastEquals(_stripeBitmap1st.Second.ToString(), bitmap);
            }
            else if (ControlsHelper.FastEquals(_stripeBitmap2nd.First, strip))
            {
                return ControlsHelper.FastEquals(_stripeBitmap2nd.Second.ToString(), bitmap);
            }
            else {

                return false;
            }
        }

        public List<string> GetStripes()
        {

            return new List<string>() { _stripeBitmap1st.First, _stripeBitmap2nd.First };
        }

        /// <summary>
        /// The copy is shallow, so it refers to the same StringBuilder instances and bitmap changes
        /// through either object show in both.
        /// </summary>
        public GeminiSurface CloneMe()
        {
            return (GeminiSurface)MemberwiseClone();
        }

        /// <summary>
        /// Clears only when connected, because the Connected setter already clears the bitmaps on
        /// disconnect.
        /// </summary>
        public void Reset()
        {
            if (_connected)
            {
                _stripeBitmap1st.Second.Length = 0;
                _stripeBitmap2nd.Second.Length = 0;
            }
        }
        #endregion

    }
}
