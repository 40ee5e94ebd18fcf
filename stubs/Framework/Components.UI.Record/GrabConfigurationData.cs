// Stand-in for the record library's grab configuration (outside code): the network outputs it can grab from.
using Framework.UI.Video.Network.Output;

namespace Components.UI.Record
{
    public static class GrabConfigurationData
    {
        public static Output[] OutputClones { get; private set; } = new Output[0];
        public static Output[] HardwareInputs { get; private set; } = new Output[0];

        public static void RegisterNetworkOutputs(Output[] outputClones, Output[] hardwareInputs)
        {
            OutputClones = outputClones;
            HardwareInputs = hardwareInputs;
        }
    }
}
