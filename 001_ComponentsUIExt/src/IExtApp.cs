/*
 * Contract for an object that exposes the application's input counts and offset indexes and its
 * lists of external input and output source controllers. It also exposes configuration objects for
 * combined video, switcher input settings and priority, tee video and sound, controllers, playback
 * and network output, plus GetNumTotalIOChannels.
 */
using System.Collections.Generic;

namespace Components.UI.Ext
{
	public interface IExtApp
	{
		int NumInputs { get;}
		int NumSwitcherInputs { get;}
		int NumNetInOffsetIndex { get;}
		int NumNetInputMediaOffsetIndex { get; }
		int NumOverlayInputs { get;}

        Framework.UI.Video.CombineVideo.Configuration CombineVideoConfiguration { get; }
        List<ExternalInputSourceController> ExtInputVideoSourceControllerList { get; }
		List<ExternalInputSourceController> ExtInputAudioSourceControllerList { get; }
		List<ExternalOutputSourceController> ExtOutputAudioSourceControllerList { get; }
		Framework.UI.Video.Switcher.InputPriority.InputPriority SwitcherInputPriority { get; }
		Components.UI.VideoControls.TeeConfig TeeConfig { get; }
		Components.UI.VideoControls.TeeSoundConfig TeeSoundConfig { get; }
		Controllers Controllers { get; }
		Framework.UI.Video.Playback.Configuration PlaybackSettings { get; }
		Framework.UI.Video.Network.Output.Configuration NetworkOutputConfiguration { get; }
		Framework.UI.Video.CombInputSettings SwitcherInputSettings { get; }
		int GetNumTotalIOChannels();
	}
}
