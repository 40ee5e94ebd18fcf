// Stand-in for the shortcuts library's compact surface audio delegate (outside code).
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.Shortcuts
{
    public class TcsAudioDelegate : Delegate
    {
        /// <summary>Whether the compact surface knobs drive the audio mixer.</summary>
        public static bool IsAudioDelegated { get; set; }
        public static readonly List<string> TcsOptions = new List<string> { "master", "phones", "input1", "input2", "input3", "input4" };

        public TcsAudioDelegate() : base("tcs_audio", "tcs_audio_delegate")
        {
            Init();
        }

        public object AudioMixer { get; set; }
        public VUMeterToCS VUMeterToCntrlSurf { get; set; }

        public override string[] Options => TcsOptions.ToArray();
        public override string[] ClientShortcuts => new string[0];

    }
}
