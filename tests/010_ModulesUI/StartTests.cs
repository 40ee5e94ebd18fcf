/*
 * Sets up a three-input product with input redundancy through a temporary settings file, registers
 * a command server that applies each input_config it receives, and waits for a message to arrive.
 * It then gives inputs 0 and 2 the same NDI source and expects input 2 to take its video from
 * input 0 while the others take none. Static column and input state is put back afterwards.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Components.UI.Ext;
using Components.UI.Services;
using Components.UI.Switcher;
using Framework.UI.Video;
using FrameWork.Communication3.CLR;
using FrameWork.Versions.CLR;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        // TCHDCommand, the window's command server, loads WPF types, which Mono lacks: this server, registered
        // under its name, applies the engine's <input_config> as TCHDCommand.ProcessXml does.
        private class CommandServer : CommunicationsServerInterface
        {
            /// <summary>
            /// Set once a message has been handled, whether or not it held any input_config.
            /// </summary>
            public readonly ManualResetEventSlim Configured = new ManualResetEventSlim();

            public override void ProcessXml(Xml p_msg)
            {
                foreach (XElement iConfig in XElement.Parse(p_msg.GetDataString()).Elements("input_config"))
                    InputConfiguration.SetupInputConfig(iConfig, null);
                Configured.Set();
            }
        }

        [Fact]
        public void TheEnginesInputsOnOneSourceBackUpTheFirst()
        {
            string settings = Path.GetTempFileName(), oldSettings = Access.SettingsFile;
            File.WriteAllText(settings, "<settings><product><num_inputs>3</num_inputs></product><features><input_redundancy>true</input_redundancy></features></settings>");
            Access.SettingsFile = settings;
            var columns = ColumnList.GetColumnList().Columns;
            // Kept so finally can drop only the columns this test added.
            int oldColumns = columns.Count;
            try
            {
                var receiver = new CommandServer();
                // The name stays registered only for this wait; Wait returns false after five
                // seconds with no message.
                using (new Server("tchdlive:command", receiver))
                    Assert.True(receiver.Configured.Wait(5000));
                var service = new IPSourceService(new RemoteSource.IdentifySources());
                var cam = new NDISourceModel("HOST (Cam 1)", "127.0.0.1:5961");
                foreach (int input in new[] { 0, 2 })
                    new ExternalInputSourceController(service, input).CurrentExternalSource = cam;

                Assert.Equal(new[] { -1, -1, 0 }, ColumnList.InputSettings.PhysicalInputs.Take(3).Select(x => x.VideoFromSource));
            }
            finally
            {
                ColumnList.InputSettings.PhysicalInputs.Clear();
                while (columns.Count > oldColumns) columns.RemoveAt(columns.Count - 1);
                Access.SettingsFile = oldSettings;
                File.Delete(settings);
            }
        }
    }
}
