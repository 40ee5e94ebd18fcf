/*
 * Fans control-surface shortcuts addressed to the "tcs" prefix out to whichever module options are
 * selected, and keeps the surface's row lights, VU meters and transition-delegate flags in step
 * with those options. DelegateShortcut is the hub: most suffixed names are re-triggered once per
 * selected option with the prefix swapped, while the cs_* surface events re-derive row-light masks
 * or open and close compbins. Two state handlers turn the "|"-separated option_delegate strings
 * into a three-bit mask (background = 1, dsk1 = 2, dsk2 = 4) published as
 * tcs_transition_delegate_flags. The audio option switches the surface into VU-meter mode instead.
 * AudioMixer must be assigned before dsk-select shortcuts arrive, because that setter is what
 * creates the helper delegates.
 */
using Components.UI.AudioMixer;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Modules.UI {
    public class TcsDelegate : Components.UI.Shortcuts.Delegate {
        /// <summary>
        /// The name prefix of every shortcut this delegate receives; PerformDelegateAction swaps it
        /// for each selected option's prefix.
        /// </summary>
        private static readonly string Prefix = "tcs";
        private static readonly string delegateName = "tcs_delegate";
        /// <summary>
        /// Order matters: the bit number in tcs_delegate_flags indexes this array, and
        /// "&lt;option&gt;_delegate" state names are built from these entries.
        /// </summary>
        private static readonly string[] TcsOptions = new[] {
            "main",
            "v1",
            "v2",
            "v3",
            "v4",
            "audio"
        };
        /// <summary>
        /// Each suffix is joined to Prefix to form the shortcut names published by ClientShortcuts.
        /// </summary>
        private static readonly string[] Suffixes = {
            "_a_row_named_input",
            "_b_row_named_input",
            "_dsk1_select",
            "_dsk2_select",
            "_dsk1_select_named_input",
            "_dsk2_select_named_input",
            "_dsk_select_named_input",
            "_take",
            "_background_take",
            "_dsk1_take",
            "_dsk2_take",
            "_ftb_take",
            "_auto",
            "_background_auto",
            "_dsk1_auto",
            "_dsk2_auto",
            "_ftb_auto",
            "_reversed_auto",
            "_transition_delegate_flags",
            "_transition_delegate",
            "_audio",
            "_phones",
            "_master",
            "_toggle_master",
            "_toggle_phones",
            "_toggle_joystick",
            "_value",
            "_load_compbin",
            "_save_compbin",
            "_delete_compbin",
            "_master_mute",
            "_phones_solo"
        };

        private IAudioMixer _audioMixer;

        /// <summary>
        /// Each assignment rebuilds the VU meter bridge, an audio delegate that shares that same
        /// bridge, and a fresh DSK source delegate, discarding the previous ones.
        /// </summary>
        public IAudioMixer AudioMixer {
            get { return _audioMixer; }
            set {
                _audioMixer = value;
                VUMeterToCntrlSurf = new VUMeterToCS { AudioMixer = value };
                TCSAudioDel = new TcsAudioDelegate {
                    AudioMixer = value,
                    VUMeterToCntrlSurf = VUMeterToCntrlSurf
                };
                // TcsDskSrcDel exists only after this setter runs, so the _dsk_select_named_input
                // branch of DelegateShortcut depends on AudioMixer having been set.
                TcsDskSrcDel = new TcsDskSrcDelegate();
            }
        }
        public VUMeterToCS VUMeterToCntrlSurf { get; set; }
        public TcsAudioDelegate TCSAudioDel { get; set; }
        public TcsDskSrcDelegate TcsDskSrcDel { get; set; }

        /// <summary>
        /// Delay in milliseconds that BringBackMaMESwitBtnStates waits before reading the row
        /// states.
        /// </summary>
        private const int _TIMER = 155;

        private TransitionDelegate _TransitionDelegateOnMain = null;
        private List<TransitionDelegate> _TransitionDelegatesOnMes = new List<TransitionDelegate>();

        public TcsDelegate() :
            base(Prefix, delegateName) {
            // Subscribes to main_delegate through audio_delegate so a change to any option's
            // transition delegate string can be mirrored onto the tcs names.
            foreach (var option in TcsOptions) {
                ms_shortcuts.AttachToStateChange(option + "_delegate", OnShortcutSwitcherDelegateChanged);
            }

            ms_shortcuts.AttachToShortcut("cs_tcs_preset_changed", DelegateShortcut);
            ms_shortcuts.AttachToShortcut("cs_tcs_stripe_changed", DelegateShortcut);
            ms_shortcuts.AttachToShortcut("cs_ptz_sel_changed", DelegateShortcut);
            ms_shortcuts.AttachToShortcut("cs_alt_changed", DelegateShortcut);
            ms_shortcuts.AttachToShortcut("cs_shift_changed", DelegateShortcut);
            ms_shortcuts.AttachToShortcut("cs_tcs_joystick_btn_changed", DelegateShortcut);
            // A one-hot mask naming the option the surface is delegated to; see
            // OnStateTcsTransDelegateChanged.
            ms_shortcuts.AttachToStateChange("tcs_delegate_flags", OnStateTcsTransDelegateChanged);

            // Runs only after every subscription above is in place.
            Init();
        }

        #region Property
        public override string[] Options { get { return TcsOptions; } }

        /// <summary>
        /// Builds a new list on every read: 32 suffixed names plus the two volume knobs, 34 in all.
        /// </summary>
        public override string[] ClientShortcuts {
            get {
                var options = new List<string>();
                foreach (var suffix in Suffixes) {
                    options.Add(Prefix + suffix);
                }
                options.Add("tcs_master_volume_knob");
                options.Add("tcs_phones_volume_knob");
                return options.ToArray();
            }
        }

        public TransitionDelegate TransitionDelegateOnMain {
            get { return _TransitionDelegateOnMain; }
            set { _TransitionDelegateOnMain = value; }
        }

        public List<TransitionDelegate> TransitionDelegatesOnMes {
            get { return _TransitionDelegatesOnMes; }
            set { _TransitionDelegatesOnMes = value; }
        }
        #endregion

        /// <summary>
        /// Branches are tested in order, so a name is handled by the first suffix or exact name it
        /// matches.
        /// </summary>
        protected override void DelegateShortcut(object sender, ShortcutEventArgs e) {
            if (e.ShortcutName.EndsWith("_a_row_named_input")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_b_row_named_input")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_dsk_select_named_input")) {
                // When both DSKs report selected, dsk1 wins.
                if (TcsDskSrcDel.IsDsk1Selected || TcsDskSrcDel.IsDsk2Selected) {
                    var dskName = TcsDskSrcDel.IsDsk1Selected ? "dsk1" : "dsk2";
                    foreach (var selectedOption in SelectedOptions) {
                        // For example, with v3 selected and dsk2 active this triggers
                        // v3_dsk2_select_named_input.
                        var eventName = string.Format("{0}_{1}_select_named_input", selectedOption.Prefix, dskName);
                        var localE = e.Clone();
                        localE.ShortcutName = eventName;
                        localE.CreatedByDelegate = true;
                        ms_shortcuts.TriggerShortcut(eventName, localE, ShortcutProcessing.Async, false);
                    }
                }
            }
            else if (e.ShortcutName.EndsWith("_take")) {
                PerformDelegateAction(e, Prefix);
            } else if (e.ShortcutName.EndsWith("_background_take")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_dsk1_take")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_dsk2_take")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_ftb_take")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_auto")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_background_auto")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_dsk1_auto")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_dsk2_auto")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_ftb_auto")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_reversed_auto")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_transition_delegate_flags")) {
                // Passing "tcs_transition" swaps the whole leading part, so with v1 selected
                // tcs_transition_delegate_flags becomes v1_delegate_flags.
                PerformDelegateAction(e, Prefix + "_transition");
            }
            else if (e.ShortcutName.EndsWith("_transition_delegate"))
            {

            }
            else if (e.ShortcutName.EndsWith("_audio"))
            {

            }
            else if (e.ShortcutName.EndsWith("_phones"))
            {

            }
            else if (e.ShortcutName.EndsWith("_master"))
            {

            }
            else if (e.ShortcutName.EndsWith("_toggle_master"))
            {

            }
            else if (e.ShortcutName.EndsWith("_toggle_phones"))
            {

            }
            else if (e.ShortcutName.EndsWith("_toggle_joystick"))
            {

            }
            else if (e.ShortcutName.EndsWith("_value")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.Equals("cs_tcs_preset_changed")) {
                // Only the exact string "true" opens the compbin; any other string closes it for
                // every selected option.
                var preset = e.Value as string;
                if (preset != null) {
                    foreach (var selectedOption in SelectedOptions) {
                        var cSPrefix = selectedOption.Prefix;
                        if (preset.Equals("true")) {
                            ms_shortcuts.TriggerShortcut(cSPrefix + "_open_compbin");
                        } else {
                            ms_shortcuts.TriggerShortcut(cSPrefix + "_close_compbin");
                        }
                    }
                }
            }
            else if (e.ShortcutName.EndsWith("_load_compbin")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_save_compbin")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.EndsWith("_delete_compbin")) {
                PerformDelegateAction(e, Prefix);
            }
            else if (e.ShortcutName.Equals("cs_tcs_stripe_changed")) {
                var stripe = e.Value as string;
                if (stripe != null && stripe.Equals("false")) {
                    // only reset TCS button state when left TCS stripe if
                    // there is something other than audio selected
                    if (SelectedOptions.Any(selectedOption => selectedOption.Prefix != "audio")) {
                        // reset
                        var bank2 = 0;
                        // Bank 0 selects the normal button order when the surface leaves the TCS
                        // stripe.
                        SetTcsRowStates(bank2);
                    }
                }
            }
            else if (e.ShortcutName.Equals("cs_ptz_sel_changed")) {
                // Leaving PTZ selection restores the bank 0 row lights in the same way as leaving
                // the stripe.
                var ptz = e.Value as string;
                if (ptz != null && ptz.Equals("false")) {
                    if (SelectedOptions.Any(selectedOption => selectedOption.Prefix != "audio")) {
                        // reset
                        var bank2 = 0;
                        SetTcsRowStates(bank2);
                    }
                }
            }
            else if (e.ShortcutName.Equals("cs_alt_changed")) {
                var alt = e.Value as string;
                if (alt != null) {
                    if (alt.Equals("true")) {
                        if (SelectedOptions.Any(selectedOption => selectedOption.Prefix != "audio")) {
                            // adjust
                            var bank2 = 1;
                            // While alt is held the row lights follow the bank 1 button order;
                            // releasing it restores bank 0.
                            SetTcsRowStates(bank2);
                        }
                    }
                    else if (alt.Equals("false")) {
                        if (SelectedOptions.Any(selectedOption => selectedOption.Prefix != "audio")) {
                            // reset
                            var bank2 = 0;
                            SetTcsRowStates(bank2);
                        }
                    }
                }
            }
            else if (e.ShortcutName.Equals("cs_shift_changed")) {
                var shift = e.Value as string;
                if (shift != null) {
                    if (shift.Equals("true")) {
                    }
                    else if (shift.Equals("false")) {
                    }
                }
            }
            else if (e.ShortcutName.Equals("cs_tcs_joystick_btn_changed"))
            {
                var toggleJoystick = e.Value as string;
                if (toggleJoystick != null)
                {
                    if (toggleJoystick.Equals("true"))
                    {
                    }
                    else if (toggleJoystick.Equals("false"))
                    {
#pragma warning disable 4014
                        // Not awaited, so the handler returns at once; 55 ms after the joystick
                        // button is released the continuation sends 128 to joystick_position_z on
                        // a thread-pool thread.
                        Task.Delay(55).ContinueWith(_ => {
                            ms_shortcuts.TriggerShortcut("joystick_position_z", 128);
                        });
#pragma warning restore 4014
                    }
                }
            }
            else if (e.ShortcutName.EndsWith("_master_mute")) {
                // Every "master" in the name becomes "audio", so v1_master_mute triggers
                // v1_audio_mute.
                ms_shortcuts.TriggerShortcut(e.ShortcutName.Replace("master", "audio"));
            }
            else if (e.ShortcutName.EndsWith("_phones_solo"))
            {
                // Same rewrite for phones, so v1_phones_solo triggers v1_audio_solo.
                ms_shortcuts.TriggerShortcut(e.ShortcutName.Replace("phones", "audio"));
            }
        }

        /// <summary>
        /// For each selected non-audio option, looks up its A and B row input names in the bank's
        /// button order and lights the matching button as a one-hot mask; with several options
        /// selected, the last one processed decides the final state. An unknown bank key changes
        /// nothing.
        /// </summary>
        private void SetTcsRowStates(int bank2) {
            List<string> rowOrder;
            if (SwitcherInputs.ListOfInputSwitcherBtnOrder.TryGetValue(bank2, out rowOrder)) {
                foreach (var selectedOption in SelectedOptions) {
                    if (selectedOption.Prefix == "audio") {
                        continue;
                    }
                    var shortcutName = selectedOption.Prefix + "_a_row_named_input";
                    var a_row_named_input = ms_shortcuts.GetState(shortcutName);
                    string row_a_name = a_row_named_input as string;
                    if (row_a_name != null) {
                        // For example, a name at index 3 gives a mask of 8; a name that is not in
                        // the order gives -1, and 2^-1 = 0.5 truncates to 0, which lights nothing.
                        var msSelectedRowA = rowOrder.FindIndex(s => s.Equals(row_a_name, StringComparison.OrdinalIgnoreCase));
                        ms_shortcuts.SetState("tcs_a_vu_meter", (int)Math.Pow(2, msSelectedRowA), string.Empty, true);
                        // Mirrors the option's row name onto the tcs name so the surface shows the
                        // same input.
                        ms_shortcuts.SetState("tcs_a_row_named_input", row_a_name, string.Empty, true);
                    }
                    
                    shortcutName = selectedOption.Prefix + "_b_row_named_input";
                    var b_row_named_input = ms_shortcuts.GetState(shortcutName);
                    string row_b_name = b_row_named_input as string;
                    if (row_b_name != null) {
                        var msSelectedRowB = rowOrder.FindIndex(s => s.Equals(row_b_name, StringComparison.OrdinalIgnoreCase));
                        ms_shortcuts.SetState("tcs_b_vu_meter", (int)Math.Pow(2, msSelectedRowB), string.Empty, true);
                        ms_shortcuts.SetState("tcs_b_row_named_input", row_b_name, string.Empty, true);
                    }
                }
            }
        }

        /// <summary>
        /// After _TIMER ms, re-lights the A and B rows from the stored main virtual-input row
        /// indexes; a state that is not an int leaves that row untouched.
        /// </summary>
        private static void BringBackMaMESwitBtnStates() {
#pragma warning disable 4014
            Task.Delay(_TIMER).ContinueWith(_ => {
                object tcs_main_virtualinputs_a_row_state = ms_shortcuts.GetState("tcs_main_virtualinputs_a_row");
                if (tcs_main_virtualinputs_a_row_state is int) {
                    var tcs_main_virtualinputs_a_row = (int)tcs_main_virtualinputs_a_row_state;
                    ms_shortcuts.SetState("tcs_a_vu_meter", (int)Math.Pow(2, tcs_main_virtualinputs_a_row), string.Empty, true);
                }
                object tcs_main_virtualinputs_b_row_state = ms_shortcuts.GetState("tcs_main_virtualinputs_b_row");
                if (tcs_main_virtualinputs_b_row_state is int) {
                    var tcs_main_virtualinputs_b_row = (int)tcs_main_virtualinputs_b_row_state;
                    ms_shortcuts.SetState("tcs_b_vu_meter", (int)Math.Pow(2, tcs_main_virtualinputs_b_row), string.Empty, true);
                }
            });
#pragma warning restore 4014
        }

        /// <summary>
        /// Re-triggers the shortcut once per selected option under that option's prefix, cloning
        /// the arguments so each trigger carries its own name and the CreatedByDelegate mark; with
        /// nothing selected nothing is sent.
        /// </summary>
        private void PerformDelegateAction(ShortcutEventArgs e, string prefix) {
            foreach (var selectedOption in SelectedOptions)
            {
                var suffix = e.ShortcutName.ReplaceFirst(prefix, selectedOption.Prefix);
                var sArgs = e.Clone();
                sArgs.ShortcutName = suffix;
                // The CreatedByDelegate mark travels with each re-triggered shortcut, so receivers
                // can tell it was fanned out by this delegate.
                sArgs.CreatedByDelegate = true;
                ms_shortcuts.TriggerShortcut(suffix, sArgs, ShortcutProcessing.Async, false);
            }
        }

        /// <summary>
        /// Writes an int or long value back as state under the same shortcut name; values of any
        /// other type are ignored.
        /// </summary>
        private void OnShortcutDelegateFlagsChanged(object sender, ShortcutEventArgs e) {
            int state;
            long lState;
            if (e.Value is int)
            {
                state = (int)e.Value;
                ms_shortcuts.SetState(e.ShortcutName, state);
            }
            else if (e.Value is long)
            {
                lState = (long)e.Value;
                ms_shortcuts.SetState(e.ShortcutName, lState);
            }
        }
        
        /// <summary>
        /// Example: state "v1_background|v1_dsk2" gives key "v1" and flags 1 + 4 = 5; if v1 is
        /// selected, tcs_transition_delegate_flags becomes 5 and tcs_transition_delegate becomes
        /// "tcs_background|tcs_dsk2".
        /// </summary>
        private void OnShortcutSwitcherDelegateChanged(object sender, FeedbackEventArgs e) {
            var localChange = e.ShortcutName;
            string state;
            if (!string.IsNullOrEmpty(localChange) && (state = (e.Value as string)) != null && !string.IsNullOrEmpty(state)) {
                List<string> ListOfTransDel = new List<string> { "background", "dsk1", "dsk2" };
                var aRow = state.Split('|').ToArray();
                int aBinaryFlags = 0;
                // The option key is the text before the first "_" of the first entry.
                string transDelKey = aRow[0].Split('_')[0];
                foreach (string row in aRow) {
                    // Picks the first "_"-separated token that is background, dsk1 or dsk2;
                    // entries with no such token add no bit.
                    string findRow = row.Split('_').Where(find => ListOfTransDel.Any(p => find == p)).FirstOrDefault();
                    var index2Bit = ListOfTransDel.IndexOf(findRow);
                    if(!string.IsNullOrEmpty(findRow) && index2Bit != -1) {
                        aBinaryFlags += (int)Math.Pow(2, index2Bit);
                    }
                }

                foreach (var selectedOption in SelectedOptions) {
                    // Only a change to an option that is currently selected is mirrored onto the
                    // tcs names.
                    if (transDelKey.Equals(selectedOption.Prefix)) {
                        ms_shortcuts.SetState(Prefix + "_transition_delegate_flags", aBinaryFlags);
                        // Replace rewrites every occurrence of the option key in the string, not
                        // just the leading one.
                        ms_shortcuts.SetState(Prefix + "_transition_delegate", state.Replace(transDelKey, Prefix));
                    }
                }
            }
        }

        private void OnStateTcsTransDelegateChanged(object sender, FeedbackEventArgs e) {
            // Stays -1 when the value is neither long nor int, so the range test below drops it.
            var transIndex = -1;
            long lState;
            int iState;
            if (e.Value is long)
            {
                lState = (long)e.Value;
                transIndex = (int)Math.Log(lState, 2);
            }
            else if (e.Value is int)
            {
                iState = (int)e.Value;
                transIndex = (int)Math.Log(iState, 2);
            }
            // The state is a one-hot mask whose bit number indexes TcsOptions, so 1 selects "main",
            // 2 "v1" and 32 "audio". A log of 0 or a negative gives a value that is not in 0..5
            // once cast, so that state is ignored. A mask with several bits set uses only its
            // highest bit, for example 6 gives index 2 ("v2").
            if (transIndex != -1 && transIndex >= 0 && transIndex < TcsOptions.Count()) {
                var transOption = TcsOptions[transIndex];
                // Audio puts the surface's A and B meters into VU-meter display driven from the
                // master channel.
                if (transOption.Equals("audio")) {
                    if (VUMeterToCntrlSurf != null) VUMeterToCntrlSurf.StartVUTicking("master", "tcs_a_vu_meter", "tcs_b_vu_meter", 16, true);
                    // The source selector popup only opens once all switcher presets have been
                    // loaded.
                    if (Switcher.bLoadedAllSwitcherPreset)
                        ms_shortcuts.TriggerShortcut("tcs_audio_source_selector_popup", true);
                    // Static flag, so it is shared by every TcsAudioDelegate.
                    TcsAudioDelegate.IsAudioDelegated = true;
                } else {
                    if (!Switcher.bLoadedAllSwitcherPreset) {
                        // Only while presets are still loading does the option index get passed on
                        // as the virtual-inputs flag.
                        TcsMAMEBarViewModel.SetVirtualInputsDelFlag(transIndex);
                    }
                    int? iMasterValue = TcsAudioDelegate.TcsOptions?.IndexOf("master");
                    // Sends a one-hot mask for "master" in the audio delegate's options, or -1
                    // when that option list is null.
                    ms_shortcuts.TriggerShortcut("tcs_audio_delegate_flags", iMasterValue != null ? (int)Math.Pow(2, (int)iMasterValue) : -1);
                    
                    // Stop VU Meters for none audio module
                    if (VUMeterToCntrlSurf != null) VUMeterToCntrlSurf.StopCurrentVUTicking();
                    TcsAudioDelegate.IsAudioDelegated = false;

                    // Update transition delegate flags from state
                    var sName = transOption + "_delegate";
                    // Reads the option's own delegate string, for example v2_delegate when index 2
                    // is chosen.
                    string state = ms_shortcuts.GetState(sName) as string;

                    // Same mask building as OnShortcutSwitcherDelegateChanged, but with no check
                    // against the selected options; for example "v2_dsk1" yields flags 2 and
                    // tcs_transition_delegate "tcs_dsk1".
                    if (state != null) {
                        List<string> ListOfTransDel = new List<string> { "background", "dsk1", "dsk2" };
                        var aRow = state.Split('|').ToArray();
                        int aBinaryFlags = 0;
                        foreach (string row in aRow) {
                            string findRow = row.Split('_').Where(find => ListOfTransDel.Any(p => find == p)).FirstOrDefault();
                            var index2Bit = ListOfTransDel.IndexOf(findRow);
                            if (!string.IsNullOrEmpty(findRow) && index2Bit != -1) {
                                aBinaryFlags += (int)Math.Pow(2, index2Bit);
                            }
                        }
                        ms_shortcuts.SetState(Prefix + "_transition_delegate_flags", aBinaryFlags);
                        // Trace output of the flags just stored, tagged with the state name.
                        System.Diagnostics.Trace.WriteLine(aBinaryFlags, "RECEIVED " + Prefix + "_transition_delegate_flags");
                        ms_shortcuts.SetState(Prefix + "_transition_delegate", state.Replace(transOption, Prefix));
                    }
                }
            }
        }
    }
}
