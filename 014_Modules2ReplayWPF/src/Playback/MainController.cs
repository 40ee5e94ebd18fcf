using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Shortcuts;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Framework.UI.Video;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Runs the replay program: one playback controller per output, the imports and the engine
	/// commands that are not playback.
	/// </summary>
	public class MainController
	{
		/// <summary>
		/// Separates file paths joined into one shortcut value.
		/// </summary>
		public const char PathDelimiter = '|';

		private readonly MainModel m_model;
		private readonly List<PlaybackController> m_playas;
		private readonly SwitcherConfig m_switcher_config = new SwitcherConfig();
		private readonly AudioMixer m_audio_mixer = new AudioMixer();
		private readonly Dictionary<int, PlaylistModel> m_loaded_playlists = new Dictionary<int, PlaylistModel>();

		public MainController(MainModel model)
		{
			m_model = model;
			m_playas = model.OutputModels.Select(o => new PlaybackController(o.Index)).ToList();
			Ops = new Operations(this);
			model.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(MainModel.AuxAnalogConnection)) ConfigureMatroxSDIOutputs(); };
			foreach (OutputModel output in model.OutputModels)
				output.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(OutputModel.AnalogType)) ConfigureMatroxSDIOutputs(); };

			Shortcuts.GetShortcuts().AttachToShortcut("import_file_clipslist", (s, e) => ImportFiles(e, false));
			Shortcuts.GetShortcuts().AttachToShortcut("import_file_playlist", (s, e) => ImportFiles(e, true));
		}

		public Operations Ops { get; }

		/// <summary>
		/// The production clock.
		/// </summary>
		public MasterTimecode TimecodeController => MasterTimecode.CurrentMasterTimecode;

		/// <summary>
		/// The player of output n, null past the last output.
		/// </summary>
		public PlaybackController Playa(int n)
		{
			return n >= 0 && n < m_playas.Count ? m_playas[n] : null;
		}

		public PlaybackController GetActivePlaya()
		{
			return Playa(m_model.ActiveOutput);
		}

		/// <summary>
		/// True unless a push of a render or clip to program is still on its way.
		/// </summary>
		public bool HasPushToProgramCompleted()
		{
			return !m_playas.Any(p => p.IsRenderingToFile);
		}

		public SwitcherConfig GetSwitcherConfig()
		{
			return m_switcher_config;
		}

		public AudioMixer GetAudioMixer()
		{
			return m_audio_mixer;
		}

		/// <summary>
		/// Sends each output's analog connection type to the engine.
		/// </summary>
		public void ConfigureMatroxSDIOutputs()
		{
			XElement config = new XElement("configure_outputs",
				m_model.OutputModels.Select(o => new XElement("output", new XAttribute("index", o.Index), new XAttribute("analog", o.AnalogType == OutputModel.ConnectionType.eYC ? "yc" : "component"))),
				new XElement("aux", new XAttribute("analog", m_model.AuxAnalogConnection == OutputModel.ConnectionType.eYC ? "yc" : "component")));
			using (var msg = new FrameWork.Communication3.CLR.Xml(config.ToString()))
			{
				msg.Send(PlaybackController.EngineName);
			}
		}

		/// <summary>
		/// Turns the engine's per-angle thumbnails on or off for every output and describes the
		/// projects again.
		/// </summary>
		public void EnableClipAnglePreviewRendering(bool enable)
		{
			foreach (PlaybackController playa in m_playas)
			{
				if (playa.Params.PreviewThumbnails == enable)
					continue;
				playa.Params.PreviewThumbnails = enable;
				playa.Params.OutputThumbnail = enable ? playa.Output : -1;
				playa.SendProject();
			}
		}

		/// <summary>
		/// Has output play the playlist pl; the clip or playlist it played before is let go.
		/// </summary>
		public void LoadPlaylist(int output, PlaylistModel pl)
		{
			PlaybackController playa = Playa(output);
			if (playa == null || pl == null)
				return;
			if (playa.Project is ProjectPlayerPlaylist && m_loaded_playlists.TryGetValue(output, out PlaylistModel loaded) && loaded == pl)
				return;
			m_loaded_playlists[output] = pl;
			ProjectPlayerPlaylist project = new ProjectPlayerPlaylist(pl);
			foreach (PlayListItem item in pl)
				project.Add(new PlayListItemPlayer(item));
			playa.Load(project);
		}

		/// <summary>
		/// Has output play one clip on camera angle (-1 for a file clip).
		/// </summary>
		public void LoadClip(int output, Clip clip, int angle)
		{
			PlaybackController playa = Playa(output);
			if (playa == null || clip == null)
				return;
			ProjectPlayer project = new ProjectPlayer();
			project.Add(angle >= 0 ? new ClipPlayer(clip, angle) : new ClipPlayer(clip));
			playa.Load(project);
		}

		private void ImportFiles(ShortcutEventArgs e, bool playlist)
		{
			string value = e?.Value as string;
			if (string.IsNullOrEmpty(value))
				return;
			ArrayList files = new ArrayList(value.Split(PathDelimiter));
			if (!playlist)
			{
				(m_model.CurrentClips ?? m_model.Clips.FirstOrDefault())?.import_clips(files, false);
				return;
			}
			PlaylistModel pl = m_model.CurrentPlaylist ?? m_model.Playlists.FirstOrDefault();
			if (pl == null)
				return;
			foreach (string file in files)
			{
				if (File.Exists(file))
					pl.Add(new PlayListItem((pl.Count + 1).ToString(), file, 0, double.MaxValue) { Name = Path.GetFileNameWithoutExtension(file) });
			}
		}

		/// <summary>
		/// Helpers the window calls.
		/// </summary>
		public class Operations
		{
			private readonly MainController m_owner;

			public Operations(MainController owner)
			{
				m_owner = owner;
			}

			public string JoinStringWithDelimiter(IEnumerable items)
			{
				return items == null ? "" : string.Join(PathDelimiter.ToString(), items.Cast<object>());
			}

			/// <summary>
			/// Reads tag sets from a CSV file (a line per set: its name, then its tags) or an xlsx
			/// workbook (a sheet per set, tags row by row) and replaces the sets of that name, or
			/// adds them.
			/// </summary>
			public void ReadTagsFromFile(string fileName)
			{
				if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
					return;

				List<Tags> read = new List<Tags>();
				try
				{
					if (Path.GetExtension(fileName).ToLower().Contains("xlsx"))
					{
						using (SpreadsheetDocument doc = SpreadsheetDocument.Open(fileName, false))
						{
							WorkbookPart wb = doc.WorkbookPart;
							foreach (Sheet sheet in wb.Workbook.Descendants<Sheet>())
							{
								WorksheetPart ws = (WorksheetPart)wb.GetPartById(sheet.Id);
								// A tag's place follows its cell (row by row, NO_TAGS_ROW to a row); shared
								// strings are looked up in the workbook's table.
								string[] names = new string[Tags.MaxTags];
								int next = 0;
								foreach (Cell c in ws.Worksheet.Descendants<Cell>())
								{
									int idx = c.CellReference?.Value != null ? CellIndex(c.CellReference.Value) : next;
									next = idx + 1;
									if (idx >= 0 && idx < names.Length)
										names[idx] = c.DataType?.Value == CellValues.SharedString
											? wb.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt(int.Parse(c.CellValue.Text)).InnerText
											: c.InlineString?.InnerText ?? c.CellValue?.Text ?? "";
								}
								read.Add(MakeTags(sheet.Name, names.ToList()));
							}
						}
					}
					else
					{
						foreach (string line in File.ReadAllLines(fileName, Encoding.UTF8))
						{
							List<string> fields = SplitCsvLine(line);
							if (fields.Count > 0)
								read.Add(MakeTags(fields[0], fields.Skip(1).ToList()));
						}
					}
				}
				catch (Exception)
				{
					NotificationSystem.Instance.AddMessage("Failed to import tags from " + Path.GetFileName(fileName));
					return;
				}

				var collection = m_owner.m_model.TagsCollection;
				foreach (Tags tags in read)
				{
					int idx = collection.ToList().FindIndex(t => t.Name == tags.Name);
					if (idx >= 0)
						collection[idx] = tags;
					else
						collection.Add(tags);
				}
			}

			private static Tags MakeTags(string name, List<string> names)
			{
				Tags tags = new Tags(name);
				for (int i = 0; i < names.Count && i < Tags.MaxTags; i++)
					tags[i].Name = names[i];
				return tags;
			}

			/// <summary>
			/// The tag index of a cell reference: "D2" is the fourth tag of the second row; -1 past a
			/// row's last tag column.
			/// </summary>
			private static int CellIndex(string reference)
			{
				int col = 0, i = 0;
				for (; i < reference.Length && char.IsLetter(reference[i]); i++)
					col = col * 26 + char.ToUpperInvariant(reference[i]) - 'A' + 1;
				return col > Tags.NO_TAGS_ROW ? -1 : (int.Parse(reference.Substring(i)) - 1) * Tags.NO_TAGS_ROW + col - 1;
			}

			private static List<string> SplitCsvLine(string line)
			{
				List<string> fields = new List<string>();
				StringBuilder sb = new StringBuilder();
				bool quoted = false;
				for (int i = 0; i < line.Length; i++)
				{
					char c = line[i];
					if (quoted)
					{
						if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
						else if (c == '"') quoted = false;
						else sb.Append(c);
					}
					else if (c == '"') quoted = true;
					else if (c == ',') { fields.Add(sb.ToString()); sb.Clear(); }
					else sb.Append(c);
				}
				if (line.Length > 0)
					fields.Add(sb.ToString());
				return fields;
			}
		}
	}
}
