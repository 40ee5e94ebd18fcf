/*
 * Commands an implementer carries out on playback: render a clip with an angle, seek, recue, loop,
 * play and stop.
 */
using Framework.UI.Video;
using Framework.UI.Video.Playback;

using FrameWork.Win32Utilities;

namespace Components.UI.Ext
{
	public interface IPlaybackCommands
	{
		void do_render(ClipModel clip, int angle);
		void do_seek(int index);
		void do_recue();
		void do_loop(bool b_loop);
		void do_play();
		void do_stop();
	}
}
