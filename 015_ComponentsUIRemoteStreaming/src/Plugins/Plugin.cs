using System;
using System.Collections.ObjectModel;

using Components.UI.OAuthBrowser;
using Components.UI.RemoteStreaming.Items;
using Components.UI.RemoteStreaming.ViewModels;

namespace Components.UI.RemoteStreaming.Plugins
{
  /// <summary>
  /// The base of a streaming service or recorder that a <see cref="StreamConnectionPreset"/> uses.
  /// </summary>
  public abstract class Plugin
  {
    public abstract string Name { get; }

    public abstract Guid Identifier { get; }

    public abstract ObservableCollection<SelectableItem> SelectableItemCollection { get; protected set; }

    public virtual bool IsTCDefault => false;

    public virtual bool IsRecorder => false;

    public virtual bool IsSDKPlugin => false;

    public virtual bool AllowMultiChannelSelections => false;

    public virtual string UsernameLabel => "Username";

    public virtual string PasswordLabel => "Password";

    public virtual string OptionName => string.Empty;

    public virtual string InfoText => string.Empty;

    public virtual string InfoText2 => string.Empty;

    /// <summary>
    /// The key-frame interval in seconds that the plug-in's streams ask for.
    /// </summary>
    public virtual int KeyframeRate { get; set; } = 2;

    public virtual void InitializeConnection(StreamConnectionPreset preset)
    {
    }

    public virtual void Autoconfigure(StreamConnectionPreset preset, AuthenticationResultEvent callback)
    {
    }

    /// <summary>
    /// The address the muxer streams to: the preset's server address as entered.
    /// </summary>
    public virtual string GenerateBroadcastUrl(StreamConnectionPreset preset)
    {
      return preset?.BroadcastUrl ?? string.Empty;
    }

    public virtual bool PostStartAPIExec(StreamConnectionPreset preset)
    {
      return true;
    }

    public virtual bool PostStopAPIExec(StreamConnectionPreset preset, bool StopResult)
    {
      return true;
    }
  }
}
