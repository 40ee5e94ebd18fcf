/*
 * Routes the main_mes shortcut family to either the main panel (rotary index 0) or the virtual
 * inputs (index 1). The constructor stores itself as the static Instance and, while main is
 * selected, mirrors main_delegate_flags into main_mes_select_delegate_flags. OnSelectionChanged
 * publishes the selection and flag states and can re-trigger the virtual inputs flags.
 * DelegateShortcut renames the select-flags and copy shortcuts to their main or virtual-input
 * forms, sends T-bar values to transition delegates, and fans overlay shortcuts out to each
 * selected option. Every shortcut except the select-flags one also goes on to the base delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    public class MainTransitionDelegate : Components.UI.Shortcuts.Delegate
    {
        private TransitionDelegate _TransitionDelegateOnMain = null;

        private List<TransitionDelegate> _TransitionDelegatesOnMes = new List<TransitionDelegate>();

        public MainTransitionDelegate() : base(Prefix, ShortcutSelect, true)
        {
            // Instance is assigned on every construction, so the static property returns the most
            // recently built delegate.
            Instance = this;
            // Init
            Init();
            // Hack so main_mes_select_delegate_flags is updated everytime there is a change
            Shortcuts.GetShortcuts().AttachToStateChange("main_delegate_flags", (sender, e) =>
            {
                // The handler forwards only while main is selected. With virtual inputs selected,
                // main_mes_select_delegate_flags keeps the virtual-input flags set in
                // OnSelectionChanged.
                if (RotaryIndex != 0)
                    return;

                Shortcuts.GetShortcuts().SetState("main_mes_select_delegate_flags", e.Value);
            });
        }

        public static MainTransitionDelegate Instance { get; private set; }
        
        /// <summary>
        /// We can select the main panel, or the virtual inputs
        /// </summary>
        public override string[] Options => new[] { "main", "virtualinputs" };

        public static readonly string ShortcutSelect = "main_mes_delegate";
        public static readonly string Prefix = "main_mes";

        /// <summary>
        /// Each read of this property builds a new array.
        /// </summary>
        public override string[] ClientShortcuts => new[] {
            "main_mes_select_delegate_flags",
            "main_mes_value",
            "main_mes_take",
            "main_mes_auto",
            "main_mes_reversed_auto",
            "main_mes_dsk1_take",
            "main_mes_dsk1_auto",
            "main_mes_dsk2_take",
            "main_mes_dsk2_auto",
            "main_mes_dsk3_take",
            "main_mes_dsk3_auto",
            "main_mes_dsk4_take",
            "main_mes_dsk4_auto",
            "main_mes_ftb_auto",
            "main_mes_select_fade",
            "main_mes_select_saved_nonfade_transition",
            "main_mes_switch_transition",
            "main_mes_adjust_speed",
            "main_mes_speed_next_preset",
            "main_mes_toggle_reverse",
            "main_mes_toggle_autoreverse",
            "main_mes_a_switch_color_group",
            "main_mes_b_switch_color_group",
            "copy_main_mes_to_previz",
            "copy_previz_to_main_mes",
            "main_mes_delegate_overlays"

        };

        /// <summary>
        /// When this is null, main_mes_value skips T-bar handling and falls through to the base
        /// delegate.
        /// </summary>
        public TransitionDelegate TransitionDelegateOnMain
        {
            get { return _TransitionDelegateOnMain; }
            set { _TransitionDelegateOnMain = value; }
        }

        /// <summary>
        /// These delegates receive T-bar values only while the main option is among the selected
        /// options.
        /// </summary>
        public List<TransitionDelegate> TransitionDelegatesOnMes
        {
            get { return _TransitionDelegatesOnMes; }
            set { _TransitionDelegatesOnMes = value; }
        }

        protected override void OnSelectionChanged(IEnumerable<DelegateOption> oldSelection, IEnumerable<DelegateOption> newSelection)
        {
            Shortcuts shortcuts = Shortcuts.GetShortcuts();

            shortcuts.SetState("main_mes_delegate", RotaryIndex == 0 ? "main" : "virtualinputs");
            // The flag is a single bit, 2 to the power of RotaryIndex: index 0 gives 1 and index 1
            // gives 2.
            shortcuts.SetState("main_mes_delegate_flags", Convert.ToInt32(Math.Pow(2, RotaryIndex)));

            // The target's current select flags are copied so main_mes_select_delegate_flags
            // reflects the newly chosen side at once.
            object flags = shortcuts.GetState(RotaryIndex == 0 ? "main_delegate_flags" : "virtualinputs_select_delegate_flags");
            shortcuts.SetState("main_mes_select_delegate_flags", flags);

            string virtualInputsDelegatesMes =
                ms_shortcuts.GetState("virtualinputs_delegate") as string;
            // If virtualinputs_delegate is not a string, the virtual-input flag step below is
            // skipped entirely.
            if (virtualInputsDelegatesMes != null)
            {
                bool found = false;
                int index = -1;
                // we need to search in virtualinput_delegate_flags
                if (RotaryIndex == 1)
                {
                    // A virtual inputs delegate of "main" is treated as option "v1" when looking
                    // up its position.
                    if (virtualInputsDelegatesMes.Equals("main"))
                        index = VirtualInputsDelegate
                            .VirtualInputsOptions
                            .ToList()
                            .IndexOf("v1");
                    else
                        index = VirtualInputsDelegate
                            .VirtualInputsOptions
                            .ToList()
                            .IndexOf(virtualInputsDelegatesMes);
                }
                else if (Components.UI.Switcher.Switcher.bLoadedAllSwitcherPresetSpecial)
                {
                    // On the main side, index stays -1, so the flag update below does not run
                    // after follow_preview.
                    shortcuts.TriggerShortcut("follow_preview", true);
                }

                // The flags are re-triggered only when an option position was found and the stored
                // flag state is a boxed long.
                if ((!found) && (index != -1) && ms_shortcuts.GetState("virtualinputs_delegate_flags") is long v)
                {
                    // The new flag is the bit for that position. For example, position 2 gives 4.
                    long newValue = Convert.ToInt64(Math.Pow(2, index));
                    shortcuts.TriggerShortcut("virtualinputs_delegate_flags",
                        newValue);
                }
            }

            // The base handler runs after all the shortcut states above have been written.
            base.OnSelectionChanged(oldSelection, newSelection);
        }

        protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            // The match on the "main" prefix ignores case.
            bool bIsMainSelected = false;
            foreach (DelegateOption o in base.SelectedOptions)
            {
                if (string.Equals("main", o.Prefix, StringComparison.OrdinalIgnoreCase))
                {
                    bIsMainSelected = true;
                    break;
                }
            }

            if (string.Compare(e.ShortcutName, "main_mes_select_delegate_flags", true) == 0)
            {
                // The event is renamed to the selected side's select-flags shortcut and
                // re-triggered immediately with its own logging setting. This branch skips the
                // base delegate.
                e.ShortcutName = RotaryIndex == 0 ? "main_delegate_flags" : "virtualinputs_select_delegate_flags";
                Shortcuts.GetShortcuts().TriggerShortcut(e.ShortcutName, e, ShortcutProcessing.NonQueuable, e.IsLogged);
            }
            else
            {
                // Add copy_main_mes_to_previz
                if (e.ShortcutName.Equals("copy_main_mes_to_previz") )
                {
                    // The copy shortcut is renamed to the main or ME form and triggered with
                    // logging on. It then still reaches the base delegate under its new name.
                    e.ShortcutName = RotaryIndex == 0 ? "copy_main_to_previz" : "copy_me_to_previz";
                    Shortcuts.GetShortcuts().TriggerShortcut(e.ShortcutName, e, ShortcutProcessing.NonQueuable, true);
                }
                else if (e.ShortcutName.Equals("copy_previz_to_main_mes"))
                {
                    e.ShortcutName = RotaryIndex == 0 ? "copy_previz_to_main" : "copy_previz_to_me";
                    Shortcuts.GetShortcuts().TriggerShortcut(e.ShortcutName, e, ShortcutProcessing.NonQueuable, true);
                }
                else if (TransitionDelegateOnMain != null && string.Equals(e.ShortcutName, "main_mes_value",
                    StringComparison.OrdinalIgnoreCase))
                {
                    // The value stays at double.MinValue if it is neither a double nor a string.
                    // If string parsing fails, TryParse leaves it at 0.
                    double v = double.MinValue;

                    if(e.Value.GetType() == typeof(double))
                    {
                        v = (double)e.Value;
                    }else if(e.Value.GetType() == typeof(string))
                    {
                        Double.TryParse((string)e.Value, out v);
                    }

                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("tbar: " + v, "TBAR");

                    // With main selected, every ME transition delegate gets the value. Otherwise
                    // only the main transition delegate does.
                    if (bIsMainSelected)
                    {
                        foreach (TransitionDelegate transitionDelegate in _TransitionDelegatesOnMes)
                        {
                            transitionDelegate.ProcessTbarChangedWithoutMe(v);
                        }
                    }
                    else
                    {
                        TransitionDelegateOnMain.ProcessTbarChangedWithoutMe(v);
                    }
                    
                }
                else if (e.ShortcutName.EndsWith("_delegate_overlays"))
                {
                    foreach (DelegateOption option in base.SelectedOptions)
                    {
                        // Only the first occurrence of the delegate prefix is replaced. For
                        // example, if that prefix were main_mes and the option prefix main, the
                        // name would become main_delegate_overlays.
                        string shortcutName =
                            DelegateStringExtension.ReplaceFirst(e.ShortcutName, m_delegatePrefix, option.Prefix);

                        // Each option gets its own clone marked as created by the delegate, while
                        // the original event is flagged as delegated.
                        ShortcutEventArgs evtDelegate = e.Clone();
                        evtDelegate.ShortcutName = shortcutName;
                        evtDelegate.CreatedByDelegate = true;
                        e.Delegated = true;

                        ms_shortcuts.TriggerShortcut(shortcutName, evtDelegate, ShortcutProcessing.NonQueuable, e.IsLogged);
                    }
                }
                
                // Shortcuts that were renamed above arrive here under their new names.
                base.DelegateShortcut(sender, e);
            }
        }
    }
}
