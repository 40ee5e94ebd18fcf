using System.Collections.ObjectModel;
using System.Linq;

using Components.UI.RemoteStreaming.ViewModels;

namespace Components.UI.RemoteStreaming
{
  /// <summary>
  /// The streaming outputs, the presets the user set up and the encoder profiles, for the whole program.
  /// </summary>
  public static class StreamingConfiguration
  {
    public static ObservableCollection<StreamController> StreamControllerCollection { get; } = new ObservableCollection<StreamController>();

    public static ObservableCollection<StreamConnectionPreset> StreamConnectionPresetCollection { get; } = new ObservableCollection<StreamConnectionPreset>();

    public static ObservableCollection<StreamingProfile> StreamingProfileCollection { get; } = new ObservableCollection<StreamingProfile>();

    /// <summary>
    /// Creates one controller per encoder session.
    /// </summary>
    public static void Initialize(int numControllers)
    {
      for (int index = StreamControllerCollection.Count; index < numControllers; index++)
        StreamControllerCollection.Add(new StreamController(index));
    }

    public static StreamController GetControllerFromIndex(int index)
    {
      return StreamControllerCollection.FirstOrDefault(controller => controller.Index == index);
    }
  }
}
