using System.Collections.Generic;
using System.Linq;

using Components.UI.RemoteStreaming.ViewModels;

namespace Components.UI.RemoteStreaming
{
  /// <summary>
  /// One streaming output (0 main, 1 aux, 2 aux 2): its profile, the presets selected for it, and the
  /// <see cref="GPUStreamer"/> that starts and stops them.
  /// </summary>
  public class StreamController
  {
    public int Index { get; private set; }

    public GPUStreamer Streamer { get; private set; }

    public StreamingProfile SelectedProfile { get; set; }

    public StreamTimecode Timecode { get; } = new StreamTimecode();

    public bool IsAGCEnabled { get; set; }

    public bool IsStreaming { get; set; }

    public int NumStreams { get; set; }

    public string Error { get; set; }

    public StreamController(int index)
    {
      this.Index = index;
      this.Streamer = new GPUStreamer();
      this.SelectedProfile = new StreamingProfile();
    }

    public List<StreamConnectionPreset> GetSelectedItems(eItemType type)
    {
      return GetSelected(type, Index);
    }

    public List<StreamConnectionPreset> GetSelectedMainItems(eItemType type)
    {
      return GetSelected(type, 0);
    }

    public List<StreamConnectionPreset> GetSelectedAuxItems(eItemType type)
    {
      return GetSelected(type, 1);
    }

    public List<StreamConnectionPreset> GetSelectedAux2Items(eItemType type)
    {
      return GetSelected(type, 2);
    }

    private static List<StreamConnectionPreset> GetSelected(eItemType type, int index)
    {
      return StreamingConfiguration.StreamConnectionPresetCollection
        .Where(preset => preset.Plugin != null && preset.IsSelectedFor(index) && preset.Plugin.IsRecorder == (type == eItemType.RecordItems))
        .ToList();
    }

    /// <summary>
    /// The muxer's address for a stream preset: the broadcast URL, with the stream key appended for RTMP.
    /// </summary>
    public string GenerateStreamCommandLine(StreamConnectionPreset preset)
    {
      string url = preset.GenerateBroadcastUrl();
      if (string.IsNullOrEmpty(preset.StreamID) || url.ToLower().StartsWith("srt://"))
        return url;
      return url.TrimEnd('/') + "/" + preset.StreamID;
    }

    /// <summary>
    /// Every selected stream needs an rtmp(s):// or srt:// address, and a stream key unless it is SRT
    /// or a local server; a preset's own error message is kept in <see cref="Error"/>.
    /// </summary>
    public bool StreamArgumentsValid()
    {
      Error = string.Empty;
      foreach (var preset in GetSelectedItems(eItemType.StreamItems))
      {
        string url = preset.GenerateBroadcastUrl().ToLower();
        if (!string.IsNullOrEmpty(preset.ErrorMessage))
          Error = preset.ErrorMessage;
        bool isSrt = url.StartsWith("srt://");
        if (!(isSrt || url.StartsWith("rtmp://") || url.StartsWith("rtmps://"))
            || (!isSrt && !url.Contains("localhost") && string.IsNullOrEmpty(preset.StreamID)))
          return false;
      }
      return true;
    }
  }
}
