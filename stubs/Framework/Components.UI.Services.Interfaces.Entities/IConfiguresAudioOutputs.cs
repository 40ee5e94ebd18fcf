// Stand-in for the services library's configuration of the audio outputs (outside code).
using System;
using System.Collections.Generic;

namespace Components.UI.Services.Interfaces.Entities
{
    public interface IConfiguresAudioOutputs
    {
        /// <summary>Number of network (IP) audio inputs.</summary>
        int NumIpInputs { get; }
        /// <summary>Left and right level (dB) of each audio source, by name.</summary>
        Dictionary<string, Tuple<double, double>> VuLookup { get; }
        bool IsMixMinusEnabled(string outputName);
        void SetAudioOutputs(OutputAudioConfig2 config);
    }
}
