// Stand-in for the switcher library's switcher (outside code): its view models and loading flags are plain
// state of this process.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Components.UI.Switcher
{
    public static class Switcher
    {
        public static List<SwitcherViewModel> ListOfTheSwitcherViewModels { get; } = new List<SwitcherViewModel>();
        /// <summary>The previz switcher's view model; null when no previz switcher is connected.</summary>
        public static SwitcherViewModel PREVIZSwitcherVIewModel { get; set; }
        public static ColumnList TheColumnList => ColumnList.GetColumnList();

        public static bool bFinishedLoading { get; set; }
        public static bool bLoadedAllSwitcherPreset { get; set; }
        public static bool bLoadedAllSwitcherPresetSpecial { get; set; }

        public static Button BtnExpanderUndo { get; set; }
        public static Button BtnExpanderRedo { get; set; }

        public static event EventHandler SwitcherViewModelsCreated;
        public static event EventHandler SwitcherModuleReady;
        public static event EventHandler ModuleRefresh;
        public static event EventHandler NetworkRecorderInitialized;

        /// <summary>Creates the main switcher's view model and tells the listeners; the module is then ready.</summary>
        public static void Construct()
        {
            if (ListOfTheSwitcherViewModels.Count == 0)
                ListOfTheSwitcherViewModels.Add(new SwitcherViewModel("main"));
            SwitcherViewModelsCreated?.Invoke(null, EventArgs.Empty);
            SwitcherModuleReady?.Invoke(null, EventArgs.Empty);
        }

        public static void OnNetworkRecorderInitialized()
        {
            NetworkRecorderInitialized?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>Takes the program output to black (the "ftb" shortcut).</summary>
        public static void CutToBlack()
        {
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("main_ftb_take");
        }

        /// <summary>Drops the switcher's view models at exit.</summary>
        public static void SwitcherExit()
        {
            ListOfTheSwitcherViewModels.Clear();
            PREVIZSwitcherVIewModel = null;
            bFinishedLoading = false;
        }
    }
}
