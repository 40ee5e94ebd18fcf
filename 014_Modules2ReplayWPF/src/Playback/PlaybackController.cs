using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Plays a project (one clip angle or a playlist) on one output: describes it to the engine,
	/// sends play, stop, seek and render, and follows the engine's reports.
	/// </summary>
	public class PlaybackController : IXmlMessageReceiver
	{
		public const string EngineName = "playback:command";

		private readonly XmlCommunicationServer m_server;
		private bool m_stopped = true;

		public PlaybackController(int output)
		{
			Output = output;
			m_server = new XmlCommunicationServer(this, ResponseName(output), false);
		}

		/// <summary>
		/// The name the engine reports this output's playback to.
		/// </summary>
		public static string ResponseName(int output)
		{
			return "UI|playback:response" + output;
		}

		public int Output { get; }
		public ProjectPlayer Project { get; private set; }
		public PlayerParams Params { get; } = new PlayerParams();
		public bool IsRenderingToFile { get; private set; }

		/// <summary>
		/// Render progress from 0 to 1.
		/// </summary>
		public event Action<double> RenderProgress;

		/// <summary>
		/// The render ended with the engine's exit code (non-zero when a file was written).
		/// </summary>
		public event Action<int> RenderFinished;

		public bool IsStopped()
		{
			return m_stopped;
		}

		/// <summary>
		/// Makes project the one played here; the previous one is detached from this output.
		/// </summary>
		public void Load(ProjectPlayer project)
		{
			Project?.Detach(Output);
			Project = project;
			if (project == null)
				return;
			project.ForEach(Attach);
			project.m_items_added_cb = items => { items.ForEach(Attach); SendProject(); };
			project.m_item_removed_cb = (idx, count) => SendProject();
			project.m_item_moved_cb = (id, from, to) => SendProject();
			SendProject();
		}

		private void Attach(ItemPlayer item)
		{
			item.SeekEvent += SeekItem;
			item.CommandParamSetEvent += player => SendProject();
		}

		/// <summary>
		/// Describes the whole project to the engine again.
		/// </summary>
		public void SendProject()
		{
			if (Project == null)
				return;
			string items = string.Concat(Project.Select(p => p.ToXMLString(Params)));
			Send(string.Format(CultureInfo.InvariantCulture, "<ntk_load output_idx=\"{0}\" project_id=\"{1}\" start_item=\"{2}\" start_time=\"{3}\">{4}</ntk_load>",
				Output, Project.ID, Project.StartItemID, Project.StartItemTimecode, items));
		}

		/// <summary>
		/// restart starts again from the start item even when already playing.
		/// </summary>
		public void Play(bool restart)
		{
			if (Project == null || Project.Count == 0)
				return;
			m_stopped = false;
			SetHudState();
			Send(string.Format("<ntk_play output_idx=\"{0}\" restart=\"{1}\"/>", Output, restart ? 1 : 0));
		}

		public void Stop()
		{
			m_stopped = true;
			SetHudState();
			Send(string.Format("<ntk_stop output_idx=\"{0}\"/>", Output));
		}

		/// <summary>
		/// Cues the item at index; an index outside the project is ignored.
		/// </summary>
		public void SeekToPlaylistItem(int index)
		{
			if (Project == null || index < 0 || index >= Project.Count)
				return;
			Project.StartItemID = Project[index].ID;
			Project.StartItemTimecode = Project[index].GetInPoint();
			Send(string.Format(CultureInfo.InvariantCulture, "<ntk_seek output_idx=\"{0}\" item_id=\"{1}\" time=\"{2}\"/>", Output, Project.StartItemID, Project.StartItemTimecode));
		}

		/// <summary>
		/// Moves to time tc of item.
		/// </summary>
		public void SeekItem(ItemPlayer item, double tc)
		{
			if (item == null)
				return;
			Send(string.Format(CultureInfo.InvariantCulture, "<ntk_seek output_idx=\"{0}\" item_id=\"{1}\" time=\"{2}\"/>", Output, item.ID, tc));
		}

		public void RenderToFile(string path)
		{
			if (Project == null)
				return;
			IsRenderingToFile = true;
			Send(new XElement("ntk_render", new XAttribute("output_idx", Output), new XAttribute("path", path)).ToString());
		}

		public void CancelRender()
		{
			if (IsRenderingToFile)
				Send(string.Format("<ntk_render_cancel output_idx=\"{0}\"/>", Output));
		}

		/// <summary>
		/// Shows on the output's monitor whether it plays.
		/// </summary>
		private void SetHudState()
		{
			var preview = (System.Windows.Application.Current as App)?.Model?.Output(Output).CurrentOutput;
			if (preview != null)
				preview.Models.Hud.PlaybackState = m_stopped ? Framework.UI.Video.HeadsUpDisplayModel.PBStateEnum.eStop : Framework.UI.Video.HeadsUpDisplayModel.PBStateEnum.ePlay;
		}

		private void Send(string xml)
		{
			m_server.Send(EngineName, false, xml);
		}

		public void ReceiveXml(XElement xml)
		{
			switch (xml.Name.LocalName)
			{
				case "current_item":
					int camera = (int?)xml.Attribute("camera") ?? -1;
					// The item on air follows the camera the engine shows before it is marked on air.
					if (camera >= 0)
						Project?.Find(p => p.ID == (int)xml.Attribute("id"))?.UpdateCameraAngle(camera);
					Project?.SetCurrentItem((int)xml.Attribute("id"), camera, Output, (int?)xml.Attribute("media_missing") == 1);
					break;
				case "state":
					m_stopped = (string)xml.Attribute("value") == "stopped";
					SetHudState();
					break;
				case "position":
					PtzController.SetTC((double)xml.Attribute("time"), Output);
					PtzController.SetRTC((string)xml.Attribute("rtc") ?? "0", Output);
					break;
				case "mark_in":
					Project?.MarkIn((int)xml.Attribute("id"), (double)xml.Attribute("time"));
					break;
				case "mark_out":
					// The engine marks the out point of the item on air, such as the media's end once
					// it knows the length.
					Project?.MarkOut((int)xml.Attribute("id"), (double)xml.Attribute("time"));
					break;
				case "render_progress":
					RenderProgress?.Invoke((double)xml.Attribute("value"));
					break;
				case "render_complete":
					IsRenderingToFile = false;
					RenderFinished?.Invoke((int?)xml.Attribute("exit_code") ?? 0);
					break;
			}
		}
	}
}
