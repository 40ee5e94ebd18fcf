// Stand-in for the remote-capture library's application base (outside code): what a remote-capture window reads of its program.
using System.Collections.Generic;
using System.Windows;
using Components.UI.Ext;
using Framework.UI.Video;

namespace Components.UI.RemoteCapture
{
    public abstract class RemoteCaptureApp : Application
    {
        /// <summary>The program's main remote-capture window.</summary>
        public Window Window { get; protected set; }

        public abstract SwitcherDisplaySettings SwitcherDisplaySettings { get; }
        public abstract int NumInputs { get; }
        public abstract bool SupportSecondaryMonitor { get; }
        public abstract bool SupportsFullFramePreview { get; }
        public abstract bool HasFourInputs { get; }
        /// <summary>One entry per switcher input.</summary>
        public abstract List<AlphaMatteSourceInput> AlphaMatteSourceInputList { get; }
        public abstract Framework.UI.Video.Record.Configuration RecordConfiguration { get; }
        public abstract Controllers Controllers { get; }
        public abstract List<ExternalInputSourceController> ExtInputVideoSourceControllerList { get; }
        public abstract List<ExternalInputSourceController> ExtInputAudioSourceControllerList { get; }
    }
}
