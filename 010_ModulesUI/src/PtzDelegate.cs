/*
 * Turns raw joystick axis and modifier shortcuts into per-camera pan, tilt, zoom, focus and iris
 * shortcuts for each option selected on this delegate. DelegateShortcut is the single entry point:
 * it tests focus values, modifier changes, resets and auto focus or iris flag shortcuts in order,
 * and hands everything else to DelegatePanTiltZoomEvents, which scales x/y/z values and fans them
 * out to every selected option's prefix. Focus input is only stored in _focusDelta; a background
 * thread, released by a timer every MillisecondsBetweenUpdates, reads it and re-enters
 * DelegateShortcut with a scaled focus delta. Shift, Ctrl and the joystick button, together with
 * FocusMode and IrisMode taken from the joystick mode delegate's selection, decide which shortcut
 * each axis drives.
 */
namespace Modules.UI
{
    using Components.UI.Config;
    using Components.UI.Services.Interfaces.Services;
    using Components.UI.Services.Services;
    using Components.UI.Shortcuts;
    using FrameWork.Versions.Base.CLR;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;
    using Delegate = Components.UI.Shortcuts.Delegate;

    public sealed class PtzDelegate : Delegate, IDisposable
    {
        /// <summary>
        /// Passed as the second base constructor argument and the same for every instance, while
        /// the first argument combines prefix and index.
        /// </summary>
        private const string PTZsShortcutSelect = "_delegate";
        /// <summary>
        /// Kept apart from the base name because shortcut names are built from it both with and
        /// without _pTzIndex, as the ptzs flags shortcuts use the prefix alone.
        /// </summary>
        private readonly String Prefix;
        private const int MillisecondsBetweenUpdates = 150;
        /// <summary>
        /// Set only by the ProcessExit handler; the delta loop checks it before each blocking wait.
        /// </summary>
        private bool IsExiting { get; set; }
        /// <summary>
        /// Backing flags for ShiftIsDown, CtrlIsDown and JoystickButtonIsDown; writing the
        /// properties instead runs their release and state-publishing side effects.
        /// </summary>
        private bool Shift { get; set; }
        private bool Ctrl { get; set; }
        private bool Joystickbutton { get; set; }
        /// <summary>
        /// FocusMode and IrisMode follow whether the joystick mode delegate has a focus or iris
        /// option selected; they stay false when no mode delegate was given, since the handler is
        /// only subscribed then.
        /// </summary>
        private bool FocusMode { get; set; }
        private bool IrisMode { get; set; }
        private bool _Disposed = false;
        /// <summary>
        /// Latest focus stick position from (raw - 128) / 128, so -1 up to just under 1 for raw 0
        /// to 255; written on the shortcut thread and read on the delta thread, both through
        /// Interlocked so the double moves whole.
        /// </summary>
        double _focusDelta = 0.0;
        /// <summary>
        /// The timer only signals _ThrottleResetEvent, and each signal lets one UpdateDeltas pass,
        /// which caps focus updates at one per tick.
        /// </summary>
        System.Timers.Timer _ThrottleTimer;
        System.Threading.AutoResetEvent _ThrottleResetEvent;
        /// <summary>
        /// Full deflection of -1 becomes a focus value delta of -0.03 per tick.
        /// </summary>
        private const double DeltaFactor = 0.03;
        /// <summary>
        /// Null for the default instance, whose shortcut names then carry no digit; several
        /// DelegateShortcut branches act only when this is null.
        /// </summary>
        private int? _pTzIndex;
        /// <summary>
        /// Last scaled value per axis shortcut name, used to drop repeats of the same value.
        /// </summary>
        private Dictionary<string, double> _CachedPtzAxisValues;

        /// <summary>
        /// Optional; its shift release re-runs the iris blink check, and HandleSelectDelegateFlags
        /// reads its SelectInput.
        /// </summary>
        private ControlSurface _cS;

        /// <summary>
        /// Optional; its selection sets FocusMode and IrisMode, and its Options order gives the
        /// iris bit position.
        /// </summary>
        private GeminiJoystickModeDelegate _gjmd;

        /// <summary>
        /// A PTZ delegate for the shortcut prefix ("ptz" for the default one, "ptzs" for the
        /// surfaces); a Gemini joystick's delegate also has its index (1 or 2), part of every client
        /// shortcut name, the surface whose modifier keys it follows and the joystick mode delegate.
        /// Focus steps are sent by a background loop, at most once per update interval.
        /// </summary>
        public PtzDelegate(string prefix, int? ptzIndex = null, ControlSurface controlSurface = null, GeminiJoystickModeDelegate joystickModeDelegate = null)
            : base(prefix + ptzIndex, PTZsShortcutSelect)
        {
            Prefix = prefix;
            _pTzIndex = ptzIndex;
            _CachedPtzAxisValues = new Dictionary<string, double>();
            _cS = controlSurface;
            // The handler reads _cS.Shift, so the field is assigned before subscribing.
            if (_cS != null)
                _cS.ModifierKeyChanged += _cS_ModifierKeyChanged;
            _gjmd = joystickModeDelegate;
            if (_gjmd != null)
                _gjmd.SelectionChanged += gjmd_SelectionChanged;

            // The event exists before the timer starts, so the first tick always has something to
            // signal.
            _ThrottleResetEvent = new System.Threading.AutoResetEvent(false);
            _ThrottleTimer = new System.Timers.Timer(MillisecondsBetweenUpdates);
            _ThrottleTimer.Elapsed += ProcessTimer;
            _ThrottleTimer.Start();
            // On process exit IsExiting stops the delta loop.
            AppDomain.CurrentDomain.ProcessExit += OnTCHDExit;
            // A background thread does not keep the process alive while it is blocked in WaitOne;
            // the index in the name tells instances apart.
            new Thread(UpdateDeltasThreadProc) { IsBackground = true, Name = "PtzDeltas" + ptzIndex }.Start();
            Init();
        }

        /// <summary>
        /// Acts only once the surface already reports Shift as up, and passes the mode delegate as
        /// sender so the iris bit is looked up in its options; forced lets the blink state be
        /// rewritten even when it already matches.
        /// </summary>
        private void _cS_ModifierKeyChanged(object sender, ModifierKeyChangedEventArgs e)
        {
            if (e.ModifierKey.Equals("shift"))
            {
                // perform only key up
                if (this._cS.Shift)
                    return;

                ProcessIrisModeChange(_gjmd, true);
            }
        }

        private void gjmd_SelectionChanged(object sender, DelegateSelectionChangedArgs e)
        {
            // Both flags are recomputed from the sender's current selection on every change; the
            // prefix comparison ignores case, and a sender that is not a Delegate clears both.
            FocusMode = ((sender is Delegate del) && (del.SelectedOptions.Any(x => (string.Compare(x.Prefix, "focus", true)) == 0)));
            IrisMode = ((sender is Delegate del2) && (del2.SelectedOptions.Any(x => (string.Compare(x.Prefix, GeminiJoystickDelegate.IRIS_PREFIX, true)) == 0)));

            // Not forced, so the blink state only changes when it differs from what the mode
            // requires.
            ProcessIrisModeChange(sender, false);
        }


        private void ProcessIrisModeChange(object sender, bool forced = false)
        {
            // Does nothing unless GeminiConnected is true.
            if (ProductSurfaceDelegate.GeminiConnected)
            {
                var iVx = 2;
                // The sender must be a Delegate, otherwise .Value on the null result throws. The
                // position becomes a single bit: index 3 gives iVal 8, which is compared with the
                // whole flags value, so iris counts only when it is the sole selected option.
                int irisIndex = ((sender as Delegate)?.Options.ToList().IndexOf(GeminiJoystickDelegate.IRIS_PREFIX)).Value;
                int iVal = (int)Math.Pow(iVx, irisIndex);

                // A missing iris option has index -1 (2 to the -1 truncates to 0, never -1).
                if (irisIndex != -1)
                {
                    // Milliseconds before the blink state is written; the write runs in a
                    // continuation after the delay, not on the calling thread.
                    int iWaitTime = 1555;

                    // Instance 1 drives strip1_iris_blink from geminijoystickmode1 flags and
                    // instance 2 drives strip3_iris_blink from geminijoystickmode2 flags; any
                    // other index, including null, changes nothing.
                    if (IrisMode)
                    {
                        // Blink is switched on when the flags equal only the iris bit and the
                        // blink state is unset, false, or the call is forced.
                        if ((this._pTzIndex == 1) && (Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("geminijoystickmode1_delegate_flags") is long iFlags) && (iFlags == iVal) && ((Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("strip1_iris_blink") == null || forced || ((Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("strip1_iris_blink") is bool b) && !b))))
                        { Task.Delay(iWaitTime).ContinueWith(_ => Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("strip1_iris_blink", true, forceEvent: true)); }
                        else if ((this._pTzIndex == 2) && (Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("geminijoystickmode2_delegate_flags") is long iFlags2) && (iFlags2 == iVal) && ((Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("strip3_iris_blink") == null || forced || ((Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("strip3_iris_blink") is bool b2) && !b2))))
                        { Task.Delay(iWaitTime).ContinueWith(_ => Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("strip3_iris_blink", true, forceEvent: true)); }
                }
                    else
                {
                    // With iris not selected, blink is switched off when the flags differ from the
                    // iris bit and the blink state is unset, true, or the call is forced.
                    if ((this._pTzIndex == 1) && (Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("geminijoystickmode1_delegate_flags") is long iFlags) && (iFlags != iVal) && ((Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("strip1_iris_blink") == null || forced ||
                                                                                                                         ((Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("strip1_iris_blink") is bool b) && b))))
                    { Task.Delay(iWaitTime).ContinueWith(_ => Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("strip1_iris_blink", false, forceEvent: true)); }
                    else if ((this._pTzIndex == 2) && (Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("geminijoystickmode2_delegate_flags") is long iFlags2) && (iFlags2 != iVal) && ((Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("strip3_iris_blink") == null || forced ||
                                                                                                                         ((Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("strip3_iris_blink") is bool b2) && b2))))
                    { Task.Delay(iWaitTime).ContinueWith(_ => Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("strip3_iris_blink", false, forceEvent: true)); }
                }
            }
        }

        }


        /// <summary>
        /// Setting the same value does nothing; releasing Shift also releases the joystick button,
        /// which publishes the state and re-runs ModifierKeysChanged.
        /// </summary>
        private bool ShiftIsDown
        {
            get { return this.Shift; }
            set
            {
                if(this.Shift == value)
                    return;

                this.Shift = value;

                if(value == false)
                   this.JoystickButtonIsDown = false;
            }
        }

        /// <summary>
        /// Same rule as ShiftIsDown: releasing Ctrl clears the joystick button.
        /// </summary>
        private bool CtrlIsDown
        {
            get { return this.Ctrl; }
            set 
            {
                if(this.Ctrl == value)
                    return;

                this.Ctrl = value;

                if (value == false)
                    this.JoystickButtonIsDown = false;
            }
        }

        /// <summary>
        /// Each real change is published as hlc_joystick_button_down and then ModifierKeysChanged
        /// decides whether to set auto focus or auto iris.
        /// </summary>
        private bool JoystickButtonIsDown
        {
            get { return this.Joystickbutton; }
            set {
                if (this.Joystickbutton == value) return;
                this.Joystickbutton = value;
                Shortcuts.GetShortcuts().SetState("hlc_joystick_button_down", value);
                ModifierKeysChanged();
            }
        }

        /// <summary>
        /// A new array on every read: 66 input, 15 bfr, 4 ddr and 2 gfx options, 87 in all.
        /// </summary>
        public override string[] Options
        {
            get
            {
                return new string[] {
                    "ptz_input1",  "ptz_input2",  "ptz_input3",  "ptz_input4",  "ptz_input5",  "ptz_input6",  "ptz_input7",  "ptz_input8",
                    "ptz_input9",  "ptz_input10", "ptz_input11", "ptz_input12", "ptz_input13", "ptz_input14", "ptz_input15", "ptz_input16",
                    "ptz_input17", "ptz_input18", "ptz_input19", "ptz_input20", "ptz_input21", "ptz_input22", "ptz_input23", "ptz_input24",
                    "ptz_input25", "ptz_input26", "ptz_input27", "ptz_input28", "ptz_input29", "ptz_input30", "ptz_input31", "ptz_input32",
                    "ptz_input33", "ptz_input34", "ptz_input35", "ptz_input36", "ptz_input37", "ptz_input38", "ptz_input39", "ptz_input40",
                    "ptz_input41", "ptz_input42", "ptz_input43", "ptz_input44", "ptz_input45", "ptz_input46", "ptz_input47", "ptz_input48",
                    "ptz_input49", "ptz_input50", "ptz_input51", "ptz_input52", "ptz_input53", "ptz_input54", "ptz_input55", "ptz_input56",
                    "ptz_input57", "ptz_input58", "ptz_input59", "ptz_input60", "ptz_input61", "ptz_input62", "ptz_input63", "ptz_input64", "ptz_input65", "ptz_input66",

                    "ptz_bfr1",  "ptz_bfr2",  "ptz_bfr3",  "ptz_bfr4",  "ptz_bfr5",  "ptz_bfr6",  "ptz_bfr7",  "ptz_bfr8",
                    "ptz_bfr9",  "ptz_bfr10", "ptz_bfr11", "ptz_bfr12", "ptz_bfr13", "ptz_bfr14", "ptz_bfr15",
                    
                    "ptz_ddr1",  "ptz_ddr2",  "ptz_ddr3",  "ptz_ddr4",
                    
                    "ptz_gfx1",  "ptz_gfx2"
                };
            }
        }

        /// <summary>
        /// Most names carry prefix and index, so each instance receives only its own: prefix ptz
        /// with index 2 gives ptz2_x_value, and a null index gives ptz_x_value. The unprefixed
        /// names are shared, and for any prefix other than ptzs the two flags entries are empty
        /// strings.
        /// </summary>
        public override string[] ClientShortcuts
        {
            get
            {
                return new string[] {
                    Prefix + _pTzIndex + "_select_preset",
                    Prefix + _pTzIndex + "_set_speed_delta_value",
                    Prefix + _pTzIndex + "_save_preset",
                    "joystick_reset_vectors",
                    
                    Prefix + _pTzIndex + "_x_value",
                    Prefix + _pTzIndex + "_y_value",
                    Prefix + _pTzIndex + "_z_value",
                    Prefix + _pTzIndex + "_z_alt_value",
                    
                    Prefix + _pTzIndex + "_save_to_emem",
                    Prefix + _pTzIndex + "_load_from_emem",
                    Prefix + _pTzIndex + "_restore_default_emem",
                    Prefix + _pTzIndex + "_clear_emem",
                    Prefix + _pTzIndex + "_rename_emem",
                    Prefix + _pTzIndex + "_preset_focus_select",
                    Prefix + _pTzIndex + "_preset_select",
                    
                    "cs_shift_changed",
                    "cs_ctrl_changed",
                    Prefix + _pTzIndex + "_joystick_reset_vectors",

                    Prefix.Equals("ptzs") ? Prefix + "_flags_set_auto_focus" : string.Empty,
                    Prefix.Equals("ptzs") ? Prefix + "_flags_set_auto_iris" : string.Empty,
                    "_preset_focus_select",
                    "_preset_select",

                    Prefix + _pTzIndex + "_set_auto_focus",
                    Prefix + _pTzIndex + "_set_auto_iris",
                    
                    Prefix + _pTzIndex + "_set_focus_value_delta",
                    Prefix + _pTzIndex + "_set_iris_value_delta",
                    
                    Prefix + _pTzIndex + "_set_zoom_speed",
                    Prefix + _pTzIndex + "_set_auto_focus_empty"
                    };
            }
        }

        /// <summary>
        /// Only the first eight inputs are kept out of multi-select.
        /// </summary>
        public override string[] ExcludeFromMultiSelect { get { return new string[] { "ptz_input1",  "ptz_input2",  "ptz_input3",  "ptz_input4",  "ptz_input5",  "ptz_input6",  "ptz_input7",  "ptz_input8" }; } }

        /// <summary>
        /// With a selection and the FocusEDGE-independent check on ProductType.FoundationEDGE, the
        /// first selected option's speeds are reset before the base applies the new flags.
        /// </summary>
        public override void SelectDelegateFlags(long flags) 
        {
            if (this.SelectedOptions.Count() > 0)
            {
                var currentProduct = FrameWork.Versions.CLR.Access.ProductType();

                if (currentProduct == ProductType.FoundationEDGE)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut(this.SelectedOptions.First().Prefix + "_reset_speeds");
                }
            }
            base.SelectDelegateFlags(flags);
        }

        protected sealed override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            // Branch order matters: the alt Z value, or the Z value in FocusMode when
            // GeminiConnected or with the joystick button held otherwise, goes to _focusDelta, so
            // the zoom branch further down never sees it.
            if ((e.ShortcutName == Prefix + _pTzIndex + "_z_alt_value") || (((ProductSurfaceDelegate.GeminiConnected && FocusMode) || (!ProductSurfaceDelegate.GeminiConnected && JoystickButtonIsDown)) && (e.ShortcutName == Prefix + _pTzIndex + "_z_value")))
            {
                // Raw 192 stores 0.5, which UpdateDeltas sends as 0.015 per tick; raw 128 stores 0
                // and stops the updates.
                Interlocked.Exchange(ref this._focusDelta, (Convert.ToDouble(e.Value) - 128) / 128);
            }
            else if (e.ShortcutName == "cs_shift_changed" && !this._pTzIndex.HasValue) // these only effect the default PTZ thru shortcuts
            {
                // A value that cannot be converted leaves Shift as it was, yet the focus delta is
                // still cleared below.
                try
                {
                    ShiftIsDown = Convert.ToBoolean(e.Value);
                }
                catch
                {
                }

                Interlocked.Exchange(ref this._focusDelta, 0);

                // when Shift is released, reset zoom and focus speed vectors
                if (!ShiftIsDown) DelegateResetSpeeds(e);
            }
            else if (e.ShortcutName == "cs_ctrl_changed" && !this._pTzIndex.HasValue)
            {
                Interlocked.Exchange(ref this._focusDelta, 0);

                try
                {
                    CtrlIsDown = Convert.ToBoolean(e.Value);
                }
                catch
                {
                }
            }
            else if (e.ShortcutName == Prefix + _pTzIndex + "_joystick_reset_vectors") // this shortcut is unique to main PTZ instance
            {
                // Zoom speed is zeroed and focus stopped before the button state changes, so
                // releasing the stick halts motion at once.
                Shortcuts.GetShortcuts().TriggerShortcut(Prefix + _pTzIndex + "_set_zoom_speed", 0.0);
                Interlocked.Exchange(ref this._focusDelta, 0);

                try
                {
                    // Without GeminiConnected any reset releases a held button; otherwise the
                    // button takes the shortcut's value.
                    if (!ProductSurfaceDelegate.GeminiConnected && JoystickButtonIsDown)
                        JoystickButtonIsDown = false;
                    else JoystickButtonIsDown = Convert.ToBoolean(e.Value);
                }
                catch
                {
                }
            }
            else if (e.ShortcutName == "joystick_reset_vectors" && !this._pTzIndex.HasValue) // this shortcut only effects the default Pan / Tilt / Zoom shortcuts
            {
                // Same steps as the per-instance reset, for the default instance only, so the zoom
                // name is Prefix plus _set_zoom_speed.
                Shortcuts.GetShortcuts().TriggerShortcut(Prefix + _pTzIndex + "_set_zoom_speed", 0.0);
                Interlocked.Exchange(ref this._focusDelta, 0);

                try
                {
                    if (!ProductSurfaceDelegate.GeminiConnected && JoystickButtonIsDown)
                        JoystickButtonIsDown = false;
                    else JoystickButtonIsDown = Convert.ToBoolean(e.Value);
                }
                catch
                {
                }
            }
            else if (e.ShortcutName.EndsWith("_flags_set_auto_focus"))
            {
                // The flags are an int bit mask where zero-based bit n maps to ptz_input(n + 1): 5
                // sets bits 0 and 2, turning ptzs_flags_set_auto_focus into
                // ptz_input1_set_auto_focus and ptz_input3_set_auto_focus.
                int? valueFlag = (int?)e.Value;

                if (valueFlag.HasValue)
                {
                    BitArray bitArray = new BitArray(new int[] { valueFlag.Value });
                    List<int> indexes = GetListOfIndexesForBitsSetTrue(bitArray, false);
                    foreach (string psId in RepeatStringWithListOfIndexesAppended("ptz_input", indexes))
                    {
                        ShortcutEventArgs eventArgs = new ShortcutEventArgs() { ShortcutName = e.ShortcutName.Replace("ptzs_flags", psId) };

                        // Each input's auto focus is toggled from its current state; inputs with
                        // no state are skipped.
                        bool? currentState = (bool?)Shortcuts.GetShortcuts().GetState(eventArgs.ShortcutName);

                        if (currentState.HasValue)
                        {
                            eventArgs.Value = !currentState.Value;
                            Shortcuts.GetShortcuts().TriggerShortcut(eventArgs.ShortcutName, eventArgs);
                        }
                    }
                }
            }
            else if (e.ShortcutName.EndsWith("_set_auto_focus_empty"))
            {
                // Runs only when the prefix's flags state holds an int, then toggles auto focus on
                // every selected prefix; the flag value itself is not used.
                if (Shortcuts.GetShortcuts().GetState(Prefix + "_flags_set_auto_focus") is int flags)
                {
                    foreach (string opt in this.SelectedPrefixes)
                    {
                        ShortcutEventArgs eventArgs = new ShortcutEventArgs() { ShortcutName = opt + "_set_auto_focus" };

                        bool? currentState = (bool?)Shortcuts.GetShortcuts().GetState(eventArgs.ShortcutName);

                        if (currentState.HasValue)
                        {
                            eventArgs.Value = !currentState.Value;
                            Shortcuts.GetShortcuts().TriggerShortcut(eventArgs.ShortcutName, eventArgs);
                        }
                    }
                }
            }
            else if (e.ShortcutName.EndsWith("_flags_set_auto_iris"))
            {
                // Same bit-to-input mapping as auto focus, toggling each input's auto iris state.
                int? valueFlag = (int?)e.Value;

                if (valueFlag.HasValue)
                {
                    BitArray bitArray = new BitArray(new int[] { valueFlag.Value });
                    List<int> indexes = GetListOfIndexesForBitsSetTrue(bitArray, false);
                    foreach (string psId in RepeatStringWithListOfIndexesAppended("ptz_input", indexes))
                    {
                        ShortcutEventArgs eventArgs = new ShortcutEventArgs() { ShortcutName = e.ShortcutName.Replace("ptzs_flags", psId) };

                        bool? currentState = (bool?)Shortcuts.GetShortcuts().GetState(eventArgs.ShortcutName);

                        if (currentState.HasValue)
                        {
                            eventArgs.Value = !currentState.Value;
                            Shortcuts.GetShortcuts().TriggerShortcut(eventArgs.ShortcutName, eventArgs);
                        }
                    }
                }

            }
            else if (!DelegatePanTiltZoomEvents(e))
            {
                base.DelegateShortcut(sender, e);
            }
        }

        /// <summary>
        /// Scans every bit; ZeroBased false adds one to each index. A BitArray built from one int
        /// has 32 bits, so a negative value includes bit 31.
        /// </summary>
        public List<int> GetListOfIndexesForBitsSetTrue(BitArray theBitArray, bool ZeroBased=true)
        {
            List<int> indexes = new List<int>();

            for (int i = 0; i < theBitArray.Length; i++)
            {
                if (theBitArray[i])
                {
                    indexes.Add(i + (ZeroBased ? 0 : 1));
                }
            }
            return indexes;
        }

        /// <summary>
        /// ("ptz_input", [1, 3]) gives ptz_input1 and ptz_input3.
        /// </summary>
        public static List<string> RepeatStringWithListOfIndexesAppended(string RepeatedString, List<int> ListOfIndexes)
        {
            return ListOfIndexes.Select(i => RepeatedString + i).ToList();
        }

        /// <summary>
        /// Each selected option gets its own copy of the event named with its _reset_speeds
        /// shortcut, sent with override processing.
        /// </summary>
        private bool DelegateResetSpeeds(ShortcutEventArgs e)
        {
            foreach (DelegateOption opt in this.SelectedOptions)
            {
                ShortcutEventArgs eventArgs = e.Clone();
                eventArgs.ShortcutName = opt.Prefix + "_reset_speeds";
                ms_shortcuts.TriggerShortcut(eventArgs.ShortcutName, eventArgs, ShortcutProcessing.TriggerOverrideEnabledShortcut, true);
            }
            return true;
        }

        protected sealed override void HandleSelectDelegateFlags(object sender, ShortcutEventArgs e)
        {
            // Null events are ignored; holding Shift while the selection changes resets speeds
            // first.
            if (e == null || e.Value == null) return;
            if (ShiftIsDown)
                DelegateResetSpeeds(e);

            // The base selection runs only when select_input is empty or the surface's SelectInput
            // is true.
            if (string.IsNullOrEmpty((string)ms_shortcuts.GetState("select_input")) || this._cS.SelectInput == true)
                base.HandleSelectDelegateFlags(sender, e);
        }

        /// <summary>
        /// Matches e against this instance's x, y and z value names. A repeated value continues the
        /// loop, and since no other axis name can match it ends in false, so the caller passes it
        /// to the base handler; a conversion failure is swallowed the same way.
        /// </summary>
        private bool DelegatePanTiltZoomEvents(ShortcutEventArgs e)
        {
            string[] axes = new string[] { "x", "y", "z" };

            foreach (string axis in axes)
            {
                try
                {
                    String shortcut = String.Format(Prefix + _pTzIndex + "_{0}_value", axis);

                    if (e.ShortcutName == shortcut)
                    {
                        double value = 0;
                        double rawValue = Convert.ToDouble(e.Value);

                        // Raw 127 and 128 form a dead zone at 0 and raw 255 maps to exactly 1;
                        // otherwise raw 0 gives -1 and raw 64 gives -0.5.
                        if (rawValue >= 127 && rawValue <= 128)
                            value = 0;
                        else if (rawValue == 255)
                            value = 1;
                        else
                            value = (rawValue - 128) / 128;

                        if (_CachedPtzAxisValues.ContainsKey(e.ShortcutName) && value == _CachedPtzAxisValues[e.ShortcutName])
                        {
                            // no change
                            continue;
                        }

                        _CachedPtzAxisValues[e.ShortcutName] = value;

                        // The cache is updated before this loop, so returning false here in
                        // FocusMode still records the value.
                        foreach (DelegateOption opt in this.SelectedOptions)
                        {
                            ShortcutEventArgs eventArgs = e.Clone();
                            double optionValue = value;

                            switch (axis)
                            {
                                case "x":
                                    // In FocusMode x and y return false before anything is sent,
                                    // leaving them to the base handler.
                                    if (this.FocusMode)
                                        return false;
                                    eventArgs.ShortcutName = opt.Prefix + "_set_pan_speed";
                                    break;

                                case "y":
                                    if (!this.FocusMode)
                                    {
                                        // Tilt is sent inverted, so raw 64 (-0.5) becomes a tilt
                                        // speed of 0.5.
                                        optionValue = -value;
                                        eventArgs.ShortcutName = opt.Prefix + "_set_tilt_speed";
                                    }
                                    else return false;
                                    break;

                                default:
                                    // Without GeminiConnected, holding Shift suppresses zoom for
                                    // every option, since the Z value then feeds focus instead.
                                    if (!ProductSurfaceDelegate.GeminiConnected && ShiftIsDown)
                                        continue; // added for the Shift key HLC modifier
                                    // Z drives focus delta first, then iris delta, then zoom
                                    // speed.
                                    eventArgs.ShortcutName = opt.Prefix + (this.FocusMode ? "_set_focus_delta" : this.IrisMode ? "_set_iris_value_delta" : "_set_zoom_speed");
                                    break;
                            }

                            eventArgs.Value = optionValue;
                            eventArgs.CreatedByDelegate = true;
                            e.Delegated = true;
                            ms_shortcuts.TriggerShortcut(eventArgs.ShortcutName, eventArgs, ShortcutProcessing.TriggerOverrideEnabledShortcut, true);
                        }
                        // True even when nothing is selected, so the value does not reach the base
                        // handler.
                        return true;
                    }
                }
                catch
                {

                }
            }
            return false;
        }

        /// <summary>
        /// Each UpdateDeltas call blocks until the next tick; exceptions are logged and the loop
        /// keeps running.
        /// </summary>
        private void UpdateDeltasThreadProc()
        {
            while (!IsExiting)
            {
                ExceptionLogger.PerformActionAndLogExceptions(() => UpdateDeltas());
            }
        }

        private void UpdateDeltas()
        {
            _ThrottleResetEvent.WaitOne();

            // Exchanging with the current value reads the double atomically without changing it,
            // so the same stick value is resent each tick until a new value or a reset sets it to
            // 0.
            double FocusDeltaTemp = Interlocked.Exchange(ref this._focusDelta, this._focusDelta);

            if (FocusDeltaTemp != 0)
            {
                // Runs on the delta thread; no earlier branch and no axis name match this
                // shortcut, so it reaches the base handler.
                DelegateShortcut(this, new ShortcutEventArgs(Prefix + _pTzIndex + "_set_focus_value_delta", FocusDeltaTemp * PtzDelegate.DeltaFactor));
            }
        }

        private void ProcessTimer(object sender, ElapsedEventArgs e)
        {
            // An AutoResetEvent does not count signals, so several ticks while UpdateDeltas is
            // busy release only one pass.
            _ThrottleResetEvent.Set();
        }

        private void OnTCHDExit(object sender, EventArgs args)
        {
            IsExiting = true;
        }

        private void ModifierKeysChanged()
        {
            // Acts only while the button is held: Shift without GeminiConnected, or FocusMode with
            // it, sets auto focus, otherwise IrisMode sets auto iris; holding Ctrl sends false.
            if (JoystickButtonIsDown)
            {
                if ((!ProductSurfaceDelegate.GeminiConnected && ShiftIsDown) || (ProductSurfaceDelegate.GeminiConnected && this.FocusMode))
                {
                    DelegateShortcut(this, new ShortcutEventArgs(Prefix + _pTzIndex + "_set_auto_focus", !CtrlIsDown) { IsLogged=false});
                }
                else if (this.IrisMode)
                {
                    DelegateShortcut(this, new ShortcutEventArgs(Prefix + _pTzIndex + "_set_auto_iris", !CtrlIsDown) { IsLogged = false });
                }
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Guarded so the timer and event are disposed once, on both the explicit and the
            // finalizer path.
            if (!this._Disposed)
            {
                if (disposing)
                {
                }

                //=== clean up what has this object brought to existence ===

                _ThrottleTimer.Dispose();
                _ThrottleResetEvent.Dispose();
                this._Disposed = true;
            }
        }

        ~PtzDelegate()
        {
            // Finalizer path; the timer and event are still disposed.
            Dispose(false);
        }

        #endregion IDisposable
    }
}
