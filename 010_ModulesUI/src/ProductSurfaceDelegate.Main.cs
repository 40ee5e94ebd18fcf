/*
 * Routes control-surface row buttons to switcher sources and relights the surfaces from the
 * switcher's state. The constructor subscribes fixed handlers for the Mini CS, SWIT45 and TCS
 * rows, for surface connection, for the TCS joystick delegate and for each strip's delegate.
 * InitLookupDictionary then loads the product's lookup file: it fills the bank lists, color groups
 * and UI-name mappings, and subscribes one shortcut per listed row. Connection changes keep
 * GeminiConnected current. GeminiDisplay is reached from connection changes, strip delegate
 * changes and RefreshSurfaceLights, and it relights the rows and refills the LCDs only while a
 * Gemini surface is connected. Bank lists are read by position: a source's index in its list is
 * what a row's state carries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Framework.UI;

namespace Modules.UI
{
    /// <summary>
    /// Translates the control surfaces' row buttons into the switcher's named-input shortcuts and
    /// lights the rows back from the switcher's state. Which source sits on which button comes
    /// from the product's surface lookup file (InitLookupDictionary): per product, surface, row
    /// type and bank, an ordered list of source ids.
    /// </summary>
    public partial class ProductSurfaceDelegate
    {
        #region Names of the surfaces' shortcuts and states

        /// <summary>
        /// The four strips. Each gets a delegate state handler and a GeminiSurface for every Gemini
        /// surface.
        /// </summary>
        private static readonly string[] _stripes_prefix = { "strip1", "strip2", "strip3", "strip4" };
        private const string _delegate = "_delegate";
        private const string _main = "main";
        private const string _mix = "mix";
        private const string _row = "_row";
        private const string _underline = "_";
        private const string _gemini = "gemini";
        private const string _gemini_bank_prefix = "_bank_";
        private const string _named_input_suffix = "_named_input";
        private const string _dskrow_select_suffix = "_dskrow_select";
        private const string dskDelegateSelect = "_select_dskrow_delegate_flags";
        private const string _a_row = "_a_row", _b_row = "_b_row", _c_row = "_c_row", _d_row = "_d_row";

        /// <summary>The rows and DSK selections a strip's lights follow, in the order they are lit.</summary>
        private static readonly string[] _source_middle = { _a_row, _b_row, "_dsk1_select", "_dsk2_select" };
        private static readonly Dictionary<string, string> rowLayerflag = new Dictionary<string, string>
        {
            { _a_row, "_select_arow_delegate_flags" }, { _b_row, "_select_brow_delegate_flags" }
        };
        private static readonly Dictionary<string, long> rowLayerIndex = new Dictionary<string, long> { { _a_row, 1 }, { _b_row, 2 } };
        private static readonly Dictionary<string, long> dskSelectedflag = new Dictionary<string, long> { { "_dsk1_select", 1 }, { "_dsk2_select", 2 } };
        private static readonly Dictionary<string, string> rowToggle = new Dictionary<string, string>
        {
            { _a_row, "_rowtoggle_a_row" }, { _b_row, "_rowtoggle_b_row" }, { _c_row, "_rowtoggle_c_row" }, { _d_row, "_rowtoggle_d_row" }
        };
        /// <summary>Suffix of a mix (first) or an output (second) delegate's crosspoint shortcut.</summary>
        private static readonly string[] _stripe_output_crosspoint_suffix = { "_output_named_input", "_source_named_input" };

        /// <summary>The options a strip's delegate picks from; a delegate flag has bit i for option i.</summary>
        private static readonly string[] _stripeDelegateOptions =
        {
            "main", "v1", "v2", "v3", "v4", "v5", "v6", "v7", "v8", "prev", "mix1", "mix2", "mix3", "mix4", "out1", "out2", "out3", "out4"
        };
        /// <summary>
        /// Keeps mix1 to mix4, then out1 to out4. TheMixOutNames turns "mix2" into the key "Mix 2"
        /// with the label "MIX2", taking only the last character as the number.
        /// </summary>
        private static readonly string[] _stripe_mix_out_middle = _stripeDelegateOptions.Where(o => o.StartsWith(_mix) || o.StartsWith("out")).ToArray();
        /// <summary>Mix and output delegates by their UI name, with the label their LCDs show.</summary>
        private static readonly Dictionary<string, string> TheMixOutNames = _stripe_mix_out_middle.ToDictionary(
            o => (o.StartsWith(_mix) ? "Mix " : "Out ") + o.Substring(o.Length - 1), o => o.ToUpper());

        /// <summary>Row types a surface shortcut's function name can start with (longest first).</summary>
        private static readonly string[] _rowTypes = { "main_virtualinputs", "virtualinputs_dskrow", "main", "strip1", "strip2", "strip3", "strip4" };

        #endregion

        /// <summary>
        /// Static, so every instance and caller sees one value. It is true while any connected
        /// surface name starts with "gemini".
        /// </summary>
        public static bool GeminiConnected { get; private set; }

        /// <summary>
        /// Taken by InitLookupDictionary while it rebuilds the tables, and by
        /// OnSurfaceConnectionChanged while it updates the connection list.
        /// </summary>
        private readonly object objGemini = new object();
        private readonly Shortcuts m_shortcuts;
        private readonly ControlSurface _cS;
        private readonly string _currentProduct;
        /// <summary>
        /// Starts as the running product and is replaced by the lookup file's product attribute.
        /// Every SurfaceBank key built here uses it, so lookups match the file's product rather
        /// than the running one.
        /// </summary>
        private string _surfaceProduct;
        private readonly DebounceDispatcher _deferUpdatingCntrlAlt;

        /// <summary>
        /// The key is the product, the lowercased surface, the row type and the bank. The value is
        /// the row's source ids in button order, with empty strings for empty slots.
        /// </summary>
        private readonly Dictionary<SurfaceBank, List<string>> _lookupDictionary = new Dictionary<SurfaceBank, List<string>>();
        /// <summary>
        /// Maps a lowercased source id to its color group number, which is 0 when the file gives
        /// none.
        /// </summary>
        private readonly Dictionary<string, object> _colorGroupTranslations = new Dictionary<string, object>();
        /// <summary>
        /// Maps a UI name to a lowercased surface source id; SendSourcesToLcd shows the UI name on
        /// the LCD for a mapped id.
        /// </summary>
        private readonly Dictionary<string, string> dictUI2SurfaceMappings = new Dictionary<string, string>();
        private readonly Dictionary<string, GeminiSurfaceBankPerStripe> dictGeminiBankPerStripe = _stripes_prefix.ToDictionary(s => s, s => new GeminiSurfaceBankPerStripe());
        private readonly Dictionary<string, List<GeminiSurface>> GeminiSurfacesPerStrip = new Dictionary<string, List<GeminiSurface>>();
        /// <summary>
        /// Every entry receives each strip's names in SendSourcesToLcd.
        /// </summary>
        private readonly List<KeyValuePair<string, SurfaceLcdPanels>> _cSLCDPanelsPerGeminiType = new List<KeyValuePair<string, SurfaceLcdPanels>>();
        /// <summary>
        /// Lowercased names of the connected surfaces, each held once.
        /// </summary>
        private readonly List<string> _connectedSurfaces = new List<string>();

        private readonly StringBuilder _sbDskDelegateSelectShortcut = new StringBuilder();
        private readonly StringBuilder _sbLayerFlagShortCut = new StringBuilder();
        private readonly StringBuilder _sbShortCut = new StringBuilder();
        private readonly StringBuilder _sbState = new StringBuilder();
        private readonly StringBuilder _sbGeminiBankShortcut = new StringBuilder();
        private readonly StringBuilder _sbDelegateShortCut = new StringBuilder();
        private readonly StringBuilder _sbDelegateState = new StringBuilder();
        private readonly StringBuilder _sbStripDelegateState = new StringBuilder();
        private readonly StringBuilder sbMixOutShortcut = new StringBuilder();
        private readonly StringBuilder sbMixOutName = new StringBuilder();

        public ProductSurfaceDelegate(ControlSurface controlSurface)
        {
            m_shortcuts = Shortcuts.GetShortcuts();
            _cS = controlSurface;
            _currentProduct = FrameWork.Versions.CLR.Access.ProductType().ToString();
            _surfaceProduct = _currentProduct;
            _deferUpdatingCntrlAlt = new DebounceDispatcher(GeminiDisplay);
            // Without a control surface there is no modifier key event to follow.
            if (_cS != null)
                _cS.ModifierKeyChanged += pa;

            m_shortcuts.AttachToShortcut("surface_connected", OnSurfaceConnectionChanged);
            m_shortcuts.AttachToShortcut("surface_disconnected", OnSurfaceConnectionChanged);
            // Attaches, for example, "minics_bank1_a_row", "minics_bank2_a_row" and the state
            // "minics_a_row". The B and top rows, and swit45, are attached the same way.
            foreach (var prefix in new[] { "minics", "swit45" })
                foreach (var row in new[] { "_a_row", "_b_row", "_toprow" })
                {
                    m_shortcuts.AttachToShortcut(prefix + "_bank1" + row, HandleMiniCSShortcut);
                    m_shortcuts.AttachToShortcut(prefix + "_bank2" + row, HandleMiniCSShortcut);
                    m_shortcuts.AttachToStateChange(prefix + row, HandleMiniCSState);
                }
            foreach (var name in new[] { "tcs_main_virtualinputs_a_row", "tcs_main_virtualinputs_b_row", "tcs_main_virtualinputs_dskrow_bank1", "tcs_main_virtualinputs_dskrow_bank2" })
                m_shortcuts.AttachToShortcut(name, HandleTCSShortcut);
            m_shortcuts.AttachToStateChange("tcs_dsk1_select_named_input", TranslateTCSStateChange);
            m_shortcuts.AttachToStateChange("tcs_dsk2_select_named_input", TranslateTCSStateChange);
            m_shortcuts.AttachToShortcut("tcs_joystick_delegate", OnTcsJoystickDelegateChanged);
            m_shortcuts.AttachToStateChange("joystick_delegate_flags", TcsJoystickDelegateStateChanges);
            // Any strip's delegate change relights the Gemini through GeminiDisplay.
            foreach (var strip in _stripes_prefix)
                m_shortcuts.AttachToStateChange(strip + _delegate, (s, e) => GeminiDisplay());
        }

        /// <summary>
        /// Reads the product's surface lookup file: &lt;surface_lookup product=".."&gt; with
        /// &lt;surface name=".."&gt;&lt;row type=".." bank=".."&gt;id,id,,id&lt;/row&gt;&lt;/surface&gt;, optional
        /// &lt;color_group source=".." group=".."/&gt; and &lt;ui_mapping ui=".." surface=".."/&gt;. Each row's
        /// buttons are then routed here: "&lt;surface&gt;_bank&lt;n&gt;_&lt;row type&gt;_row" and the record/replay add buttons.
        /// </summary>
        public void InitLookupDictionary(string path)
        {
            // The file is loaded before the lock and before anything is cleared. A missing or
            // malformed file therefore throws and leaves the previous tables in place.
            XElement root = XElement.Load(path);
            lock (objGemini)
            {
                _surfaceProduct = (string)root.Attribute("product") ?? _currentProduct;
                // The bank lists, color groups and UI mappings are rebuilt from scratch.
                // GeminiSurfacesPerStrip is not cleared; its name check keeps one entry per
                // surface and strip across loads.
                _lookupDictionary.Clear();
                foreach (var surface in root.Elements("surface"))
                {
                    string surfaceName = ((string)surface.Attribute("name") ?? string.Empty).ToLower();
                    foreach (var row in surface.Elements("row"))
                    {
                        string rowType = (string)row.Attribute("type") ?? _main;
                        // A row without a type is "main", and a row without a bank is bank 1. A
                        // bank that is not an integer throws.
                        int bank = (int?)row.Attribute("bank") ?? 1;
                        // "In1, ,DDR1" gives ["in1", "", "ddr1"]. Empty slots stay, so positions
                        // still match the buttons.
                        var ids = row.Value.Split(',').Select(id => id.Trim().ToLower()).ToList();
                        // A second row with the same surface, type and bank replaces the first.
                        _lookupDictionary[new SurfaceBank(_surfaceProduct, surfaceName, rowType, bank)] = ids;

                        // Surface "gemini1", bank 2 and type "strip1" give the button shortcut
                        // "gemini1_bank2_strip1_row".
                        string buttons = surfaceName + "_bank" + bank + "_" + rowType + _row;
                        m_shortcuts.AttachToShortcut(buttons, HandleShortcut);
                        m_shortcuts.AttachToShortcut(surfaceName + "_record_replay_add_select", OnRecordReplayAddSelectChanged);
                    }
                    // Only surfaces whose lowercased name starts with "gemini" get per-strip
                    // GeminiSurface entries.
                    if (surfaceName.StartsWith(_gemini))
                        foreach (var strip in _stripes_prefix)
                        {
                            List<GeminiSurface> surfaces;
                            if (!GeminiSurfacesPerStrip.TryGetValue(strip, out surfaces))
                                GeminiSurfacesPerStrip[strip] = surfaces = new List<GeminiSurface>();
                            if (!surfaces.Any(g => g.SurfaceName == surfaceName))
                                surfaces.Add(new GeminiSurface(surfaceName, strip, strip));
                        }
                }
                _colorGroupTranslations.Clear();
                foreach (var group in root.Elements("color_group"))
                    _colorGroupTranslations[((string)group.Attribute("source") ?? string.Empty).ToLower()] = (int?)group.Attribute("group") ?? 0;
                dictUI2SurfaceMappings.Clear();
                // The UI name keeps its case while the surface id is lowercased. A repeated UI
                // name keeps the last mapping.
                foreach (var mapping in root.Elements("ui_mapping"))
                    dictUI2SurfaceMappings[(string)mapping.Attribute("ui") ?? string.Empty] = ((string)mapping.Attribute("surface") ?? string.Empty).ToLower();
            }
        }

        /// <summary>Bits of the strip delegate options that are main, a mix-effect (virtual input) or preview.</summary>
        public static int GetMaMEsPrevEnums() => FlagsOf(o => o == "main" || o == "prev" || (o.StartsWith("v") && !o.StartsWith(_mix)));
        /// <summary>Bits of the mix and output options.</summary>
        public static int GetMixOutEnums() => GetMixEnums() | GetOutEnums();
        /// <summary>
        /// Options mix1 to mix4 sit at indices 10 to 13, so this is 1024+2048+4096+8192 = 15360.
        /// Main, v1 to v8 and prev give bits 0 to 9 (1023), and out1 to out4 give 245760.
        /// </summary>
        public static int GetMixEnums() => FlagsOf(o => o.StartsWith(_mix));
        public static int GetOutEnums() => FlagsOf(o => o.StartsWith("out"));

        /// <summary>
        /// Bit i is set for each option i that the test accepts; the 18 options fit in an int.
        /// </summary>
        private static int FlagsOf(Func<string, bool> which)
        {
            int flags = 0;
            for (int i = 0; i < _stripeDelegateOptions.Length; i++)
                if (which(_stripeDelegateOptions[i]))
                    flags |= 1 << i;
            return flags;
        }

        /// <summary>The mix/out delegates selected on a strip (row type "stripN"); false when there are none.</summary>
        private bool IsDelegateMixOut(string rowType, out List<string> mixOutDelegates)
        {
            var state = m_shortcuts.GetState(rowType + _delegate) as string;
            // The state "main|mix2|out1" gives [mix2, out1] and true. "main|v1", a missing state
            // or a non-string state gives an empty list and false.
            mixOutDelegates = (state ?? string.Empty).Split('|').Where(d => _stripe_mix_out_middle.Contains(d)).ToList();
            return mixOutDelegates.Count > 0;
        }

        private void OnSurfaceConnectionChanged(object sender, ShortcutEventArgs e)
        {
            string surface = (e.Value as string)?.ToLower();
            if (string.IsNullOrEmpty(surface))
                return;
            // Both shortcuts share this handler, and the shortcut name tells connect from
            // disconnect.
            bool connected = e.ShortcutName == "surface_connected";
            lock (objGemini)
            {
                // Removing then adding keeps one entry per surface, and disconnecting an unknown
                // surface changes nothing.
                _connectedSurfaces.Remove(surface);
                if (connected)
                    _connectedSurfaces.Add(surface);
                GeminiConnected = _connectedSurfaces.Any(s => s.StartsWith(_gemini));
                // The surface's GeminiSurface entries in every strip take the new connection flag.
                foreach (var geminiSurface in GeminiSurfacesPerStrip.Values.SelectMany(l => l).Where(g => g.SurfaceName == surface))
                    geminiSurface.Connected = connected;
            }
            // Runs outside the lock. After the last Gemini disconnects, GeminiConnected is false,
            // so nothing is relit.
            GeminiDisplay();
        }

        /// <summary>Relights the surfaces' rows after the delegates' selection changed.</summary>
        public void RefreshSurfaceLights()
        {
            GeminiDisplay();
        }

        /// <summary>Relights the Gemini rows and refills its LCDs and OLED bitmaps.</summary>
        private void GeminiDisplay()
        {
            if (!GeminiConnected)
                return;
            // Rows are lit before the LCDs are refilled.
            SetGeminiSwitcherSourcesLitStates();
            SendSourcesToLcds();
        }

        /// <summary>
        /// The event args are not read; any DSK row delegate change relights every row.
        /// </summary>
        private void DskRowDelegateFlags(object sender, FeedbackEventArgs e)
        {
            SetGeminiSwitcherSourcesLitStates();
        }

        private void DskSelectNamedInput(object sender, FeedbackEventArgs e)
        {
            SetGeminiSwitcherSourcesLitStates();
        }

        /// <summary>Sends a strip's bank of source names (their short names) to the Gemini LCDs.</summary>
        private void SendSourcesToLcd(string strip)
        {
            // The strip's digits give its number, so "strip3" gives 3. A strip name without digits
            // throws.
            int stripeIndex = int.Parse(new string(strip.Where(char.IsDigit).ToArray()));
            foreach (var bankPerStripe in GetGeminiLookupDictList(strip))
            {
                var names = bankPerStripe.Value.Select(src =>
                {
                    // A mapping with ui "Cam A" and surface "input1" shows "Cam A" for input1.
                    // Unmapped ids use the column's custom short name, and empty slots and unknown
                    // ids show an empty string.
                    var mapping = dictUI2SurfaceMappings.FirstOrDefault(kv => kv.Value == src);
                    if (mapping.Key != null)
                        return mapping.Key;
                    return ColumnList.GetColumnList()?.GetColumnById(src)?.CustomShortName ?? string.Empty;
                }).ToList();
                foreach (var panels in _cSLCDPanelsPerGeminiType.Select(kv => kv.Value))
                {
                    // Every LCD panel set gets the same names, filled first and then sent.
                    panels.FillByStripFromList(stripeIndex, names);
                    panels.SendLCDStateForStrip(stripeIndex);
                }
            }
        }

        /// <summary>Shows the strip's delegates on its OLED; sends the bitmap only when it changed.</summary>
        private void SetGeminiBitmapForStripe(string strip, GeminiSurface geminiSurface, string delegates)
        {
            geminiSurface.SelectedStripe = strip;
            // Sorting makes the id independent of selection order: "out1|main|mix2" and
            // "mix2|out1|main" both give "main_mix2_out1".
            string bitmap = string.Join("_", delegates.Split('|').OrderBy(d => d));
            if (geminiSurface.SetStripeBitmap(strip, bitmap))
            {
                geminiSurface.BitmapId = bitmap;
                // Sets a state such as "gemini1_strip2_oled_bitmap" only when SetStripeBitmap
                // reports a change.
                m_shortcuts.SetState(geminiSurface.SurfaceName + _underline + strip + "_oled_bitmap", bitmap);
            }
        }

        /// <summary>
        /// A TCS DSK source change lights that source on the TCS's virtual-input DSK row of the
        /// bank holding it (-1 in a bank that does not).
        /// </summary>
        private void TranslateTCSStateChange(object sender, FeedbackEventArgs args)
        {
            string source = (args.Value as string)?.ToLower();
            // With bank 1 ["in1","in2"], bank 2 ["ddr1"] and source "ddr1", bank1 is set to -1 and
            // bank2 to 0. A null source or a missing row sets -1.
            foreach (var bank in Enumerable.Range(1, 2))
            {
                List<string> names;
                int idx = -1;
                if (source != null && _lookupDictionary.TryGetValue(new SurfaceBank(_surfaceProduct, "tcs", "main_virtualinputs", bank), out names))
                    idx = names.IndexOf(source);
                m_shortcuts.SetState("tcs_main_virtualinputs_dskrow_bank" + bank, idx);
            }
        }
    }
}
