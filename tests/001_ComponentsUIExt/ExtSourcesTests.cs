/*
 * Tests how external input sources are found, listed, published and stored. An NDI source is
 * announced by writing a subkey under HKCU\SOFTWARE\NDI\URLs. A refresh of ExternalInputViewModel
 * is then expected to rebuild its source list and, on a background path, the "ndi_sources" page in
 * PageDictionary, which is why those checks poll through WaitFor. Other tests round-trip media
 * sources through the session, read a camera stored by the source manager, and check that inputs
 * sharing one source back up the lowest-indexed input. Registry keys, session attributes, the
 * settings file and the shared physical input list are process-wide, so each test restores them in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.Services;
using Components.UI.Switcher;
using Framework.UI.Video;
using Framework.UI.Video.WebServer;
using FrameWork.Versions.CLR;
using Xunit;

namespace Tests
{
    public class ExtSourcesTests
    {
        /// <summary>
        /// Minimal IExtApp: every count is zero and every collaborator null, except the network
        /// output configuration, the one member given a real object.
        /// </summary>
        class App : IExtApp
        {
            public int NumInputs => 0; public int NumSwitcherInputs => 0; public int NumNetInOffsetIndex => 0;
            public int NumNetInputMediaOffsetIndex => 0; public int NumOverlayInputs => 0;
            public Framework.UI.Video.CombineVideo.Configuration CombineVideoConfiguration => null;
            public List<ExternalInputSourceController> ExtInputVideoSourceControllerList => null;
            public List<ExternalInputSourceController> ExtInputAudioSourceControllerList => null;
            public List<ExternalOutputSourceController> ExtOutputAudioSourceControllerList => null;
            public Framework.UI.Video.Switcher.InputPriority.InputPriority SwitcherInputPriority => null;
            public Components.UI.VideoControls.TeeConfig TeeConfig => null;
            public Components.UI.VideoControls.TeeSoundConfig TeeSoundConfig => null;
            public Controllers Controllers => null;
            public Framework.UI.Video.Playback.Configuration PlaybackSettings => null;
            public Framework.UI.Video.Network.Output.Configuration NetworkOutputConfiguration { get; } = new Framework.UI.Video.Network.Output.Configuration();
            public CombInputSettings SwitcherInputSettings => null;
            public int GetNumTotalIOChannels() => 0;
        }

        /// <summary>
        /// Polls up to 100 times at 50 ms, about five seconds, then asserts once more so a
        /// condition that turns true after the last sleep still passes.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
            Assert.True(done());
        }

        // The NDI runtime offers the IP sources stored under HKCU\SOFTWARE\NDI\URLs (as the source manager 004 stores them).
        static void Announce(string name, string url)
        {
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\NDI\URLs\" + name)) { key.SetValue("Name", name); key.SetValue("URL", url); }
        }

        /// <summary>
        /// Passing false makes a missing key no error, so the finally blocks can withdraw sources a
        /// test already removed.
        /// </summary>
        static void Withdraw(string name) => Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(@"SOFTWARE\NDI\URLs\" + name, false);

        [Fact]
        public void NdiSourcesAreListedPublishedAndReportedOffline()
        {
            var vm = new ExternalInputViewModel(new App());
            int updates = 0;
            var appeared = new List<string>();
            vm.NDISourceListUpdated += (s, e) => updates++;
            vm.NDISourceAppearedEvent += (s, e) => appeared.Add(e.DeserializedSource);
            // A saved source: the test expects NDISourceAppearedEvent only for this name, not for
            // the unsaved one announced alongside it.
            vm.DeserializedNDISources = new List<string> { "HOST (Cam 1)" };
            try
            {
                vm.InitRemoteIdentifySources();
                // The page is expected to start as an empty list before anything is announced.
                WaitFor(() => PageDictionary.GetPage("ndi_sources") == "<ndi_list />");
                Announce("HOST (Cam 1)", "127.0.0.1:5961");
                Announce("HOST (REC (Clip))", "127.0.0.1:5962");
                vm.RefreshSourceList();
                // Refreshing twice with nothing changed should raise NDISourceListUpdated once, so
                // updates ends at 1.
                vm.RefreshSourceList();

                var list = vm.ExtInSourceList.Cast<NDISourceModel>().ToList();
                // Names split at the parentheses: "HOST (Cam 1)" gives category HOST, no sub
                // category and label Cam 1, while "HOST (REC (Clip))" gives HOST, REC and Clip.
                Assert.Equal(new[] { "HOST|-|Cam 1", "HOST|REC|Clip" }, list.Select(x => x.DisplayCategory + "|" + (x.SubDisplayCategory ?? "-") + "|" + x.DisplayItemLabel));
                Assert.Equal(1, updates);
                Assert.Equal(new[] { "HOST (Cam 1)" }, appeared);
                WaitFor(() => PageDictionary.GetPage("ndi_sources").Contains("HOST (REC (Clip))"));
                Assert.Contains("127.0.0.1:5961", PageDictionary.GetPage("ndi_sources"));

                Withdraw("HOST (Cam 1)");
                vm.RefreshSourceList();
                WaitFor(() => !PageDictionary.GetPage("ndi_sources").Contains("Cam 1"));
                Withdraw("HOST (REC (Clip))");
                vm.RefreshSourceList();
                // Three updates: the first refresh that found both sources and one for each
                // withdrawal.
                Assert.Equal(3, updates);
                Assert.Empty(vm.ExtInSourceList);
                WaitFor(() => PageDictionary.GetPage("ndi_sources") == "<ndi_list />");
            }
            finally
            {
                Withdraw("HOST (Cam 1)");
                Withdraw("HOST (REC (Clip))");
                vm.DeserializedNDISources = null;
                vm.Dispose();
            }
        }

        [Fact]
        public void SavedMediaSourcesAreReadBack()
        {
            // A controller for input 9 with no service, holding media files and an NDI source
            // mixed in order.
            var saved = new ExternalInputSourceController(null, 9);
            saved.ExternalSources.Add(new MediaFileModel("/media/a.mov"));
            saved.ExternalSources.Add(new NDISourceModel("HOST (Cam 1)", "127.0.0.1:5961"));
            saved.ExternalSources.Add(new MediaFileModel("/media/b.png"));
            try
            {
                saved.SerializeMediaSources();
                // Only the MediaFileModel entries are expected back, in their order, when a fresh
                // controller for the same input reads the session; the NDI source is not among
                // them, and input 8 sees none.
                Assert.Equal(new[] { "/media/a.mov", "/media/b.png" }, new ExternalInputSourceController(null, 9).ExternalSources.OfType<MediaFileModel>().Select(x => x.Path));
                Assert.Empty(new ExternalInputSourceController(null, 8).ExternalSources.OfType<MediaFileModel>());
            }
            finally
            {
                // Empties the "ExtInput_9" attribute so other tests start with no saved media.
                SessionHandler.GetSessionHandler().SetAttribute("MediaSources", "", "ExtInput_9", false);
            }
        }

        [Fact]
        public void ASourceTheSourceManagerStoresIsInAnInputsSourceList()
        {
            // The first brand's model, saved as the source manager saves it, stands for a stored
            // camera.
            var model = new PrisaDex.NdiSourceManager.NdiSourceManager().CameraBrands[0].CreateCameraModel();
            model.CameraName = "Stage cam";
            model.Ip = "127.0.0.1";
            var vm = new ExternalInputViewModel(new App());
            try
            {
                model.SaveToRegistry(Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\NDI\URLs\Camera0"));
                // An entry with no address (of a kind 004 doesn't know) can't be used: it is not offered.
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\NDI\URLs\Other0")) key.SetValue("Name", "No address");
                vm.InitRemoteIdentifySources();
                // The controller takes the view model whose sources were just initialised from the
                // registry; exactly one NDI source is expected, labelled with the camera name and
                // carrying the model's URL.
                var controller = new ExternalInputSourceController(null, 0, vm);
                Assert.Equal(new[] { "Stage cam|" + model.Url }, controller.ExternalSources.OfType<NDISourceModel>().Select(x => x.Label + "|" + x.URL));
            }
            finally
            {
                Withdraw("Camera0");
                Withdraw("Other0");
                vm.Dispose();
            }
        }

        [Fact]
        public void InputsOnOneSourceBackUpTheLowestAndRegroupOnChange()
        {
            string settings = Path.GetTempFileName(), oldSettings = Access.SettingsFile;
            // Turns on input redundancy, the feature under test, through a temporary settings file
            // that replaces Access.SettingsFile until finally.
            File.WriteAllText(settings, "<settings><features><input_redundancy>true</input_redundancy></features></settings>");
            Access.SettingsFile = settings;
            var inputs = ColumnList.InputSettings.PhysicalInputs;
            try
            {
                // Eight inputs so that indexes 2, 5 and 7 exist.
                for (int i = 0; i < 8; i++) inputs.Add(new CombInputSettings.PhysicalInput());
                var service = new IPSourceService(new RemoteSource.IdentifySources());
                var notifier = service.SourceNotifier;
                var cam = new NDISourceModel("HOST (Cam 1)", "127.0.0.1:5961");
                var c = new[] { 2, 5, 7 }.Select(i => new ExternalInputSourceController(service, i)).ToArray();
                foreach (var controller in c) controller.CurrentExternalSource = cam;

                // Inputs 5 and 7 point at input 2, the lowest index on the shared source; input 2
                // itself and the unrelated inputs hold -1.
                Assert.Equal(new[] { -1, -1, -1, -1, -1, 2, -1, 2 }, inputs.Select(x => x.VideoFromSource));
                Assert.Equal(new[] { 2, 5, 7 }, notifier.GetSwitcherIndeciesBySource(cam));
                Assert.Same(cam, notifier.GetSourceOnSwitcher(5));
                Assert.Null(notifier.GetSourceOnSwitcher(3));

                // Moving input 2 to another source regroups the rest: input 5 becomes the lowest
                // on Cam 1, so it reads -1 and input 7 points at 5, while input 2, alone on Cam 2,
                // reads -1.
                c[0].CurrentExternalSource = new NDISourceModel("HOST (Cam 2)", "127.0.0.1:5962");
                Assert.Equal(new[] { -1, 5 }, new[] { inputs[5].VideoFromSource, inputs[7].VideoFromSource });
                Assert.Equal(-1, inputs[2].VideoFromSource);
            }
            finally
            {
                // The list is shared through ColumnList, so the added inputs are removed again.
                inputs.Clear();
                Access.SettingsFile = oldSettings;
                File.Delete(settings);
            }
        }
    }
}
