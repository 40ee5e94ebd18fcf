using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using FrameWork.Communication3.CLR;
using FrameWork.Versions.CLR;
using Xunit;

namespace Tests
{
    // The main program's start (App) and its window (TCHDLive, TCHDCommand) load WPF types, which Mono lacks:
    // this is the step of the start that runs without them (finding the product is 006's, tested there).
    public class StartTests
    {
        private class Receiver : CommunicationsServerInterface
        {
            public XElement Message;
            public readonly ManualResetEventSlim Received = new ManualResetEventSlim();

            public override void ProcessXml(Xml p_msg)
            {
                Message = XElement.Parse(p_msg.GetDataString());
                Received.Set();
            }
        }

        // TCHDCommand cannot load under Mono (its window field is a WPF type): the engine stand-in's
        // <config> is checked where it reaches a server registered under the window's command name.
        [Fact]
        public void EngineSendsTheStartupConfigOfTheProductsInputsAndOutputsWhenTheCommandServerRegisters()
        {
            string settings = Path.GetTempFileName(), name = "tchdlive:command" + Guid.NewGuid();
            string oldSettings = Access.SettingsFile;
            try
            {
                File.WriteAllText(settings, "<settings><product><num_inputs>3</num_inputs><num_media_players>1</num_media_players></product><output_hw><num_outputs>2</num_outputs></output_hw></settings>");
                Access.SettingsFile = settings;
                Engine.AnswerOnRegistration(name);
                var receiver = new Receiver();
                using (new Server(name, receiver))
                    Assert.True(receiver.Received.Wait(5000));

                Assert.Equal("config", receiver.Message.Name);
                Assert.Equal(new[] { "0", "1", "2", null }, receiver.Message.Element("input_config").Elements().Select(e => (string)e.Attribute("switcher_input")));
                Assert.Equal("MediaPlayer", (string)receiver.Message.Element("input_config").Elements().Last().Attribute("type"));
                Assert.Equal(new[] { "hardware_input", "hardware_input", "hardware_input", "output_clone", "output_clone" },
                    receiver.Message.Element("network_output_config").Elements("netout").Select(e => (string)e.Attribute("type")));
                Assert.NotNull(receiver.Message.Element("audiomixer_config"));
            }
            finally
            {
                Access.SettingsFile = oldSettings;
                File.Delete(settings);
            }
        }
    }
}
