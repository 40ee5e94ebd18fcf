using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Threading;

using Framework.UI.Commands;
using Framework.UI.Localization;
using Components.UI.OAuthBrowser;
using Components.UI.RemoteStreaming.Items;
using Components.UI.RemoteStreaming.ViewModels;

namespace Components.UI.RemoteStreaming.Plugins
{
  /// <summary>
  /// Represents a base class that provides implementations on <see cref="Plugin"/> that behave like a GUI autoconfigure browser page.
  /// </summary>
  public abstract class SDKAutoconfigurePlugin : SDKPlugin
  {
    /// <summary>
    /// Gets the info text displayed on the plug-in's configuration page.
    /// </summary>
    public override string InfoText
    {
      get { return string.Format(LocalizedString.GetStringResource("SP_Msg_Sign_Up"), Name); }
    }

    public override bool AllowMultiChannelSelections
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Gets the input field label for the Username field shown on the plug-in's configuration page.
    /// </summary>
    public override string UsernameLabel
    {
      get
      {
        return "Stream Username";
      }
    }

    /// <summary>
    /// Gets the input field label for the Password field shown on the plug-in's configuration page.
    /// </summary>
    public override string PasswordLabel
    {
      get
      {
        return "Stream Password";
      }
    }

    /// <summary>
    /// Provides the collection of <see cref="SelectableItem" /> objects associated with the plug-in.
    /// </summary>
    public override ObservableCollection<SelectableItem> SelectableItemCollection { get; protected set; }

    /// <summary>
    /// The Callback used for completing the autoconfigure process.
    /// </summary>
    public AuthenticationResultEvent AutoconfigCallback { get; set; }

    public SDKAutoconfigurePlugin()
    {
      this.SelectableItemCollection = new ObservableCollection<SelectableItem>();
    }

    /// <summary>
    /// Provides the implementation of the "Autoconfigure" command.
    /// </summary>
    /// <param name="preset">The <see cref="StreamConnectionPreset" /> instance to be configured.</param>
    public override void Autoconfigure(StreamConnectionPreset preset, AuthenticationResultEvent callback)
    {
      // The callback is stored even when no browser is launched, so a later call replaces any
      // callback stored earlier.
      AutoconfigCallback = callback;

      // The browser starts only when the calling thread's dispatcher is not shutting down and a
      // callback was given.
      if (Dispatcher.CurrentDispatcher != null && !Dispatcher.CurrentDispatcher.HasShutdownStarted
          && callback != null)
      {
        // The browser runs on its own background STA thread, so the caller does not wait for
        // sign-in, and the thread does not keep the process alive at exit.
        var authProcess = new Thread(() =>
        {
          Browser.LaunchOrShowBrowser(AutoConfigURL, false, OAuthBrowser.eBrowser.Autoconfigure);
        })
        { IsBackground = true, Name = "Autoconfig" };

        // The apartment state has to be set before Start, or setting it fails.
        authProcess.SetApartmentState(ApartmentState.STA);
        authProcess.Start();
      }
    }

    /// <summary>
    /// Provides the implementation of the Post Start API Exec. This is called in after connecting.
    /// </summary>
    /// <param name="preset">The current <see cref="StreamConnectionPreset"/>.</param>
    /// <returns>Status Result.</returns>
    public override bool PostStartAPIExec(StreamConnectionPreset preset)
    {
      // No post-connect API work is done; this always reports success.
      return true;
    }

    /// <summary>
    /// Provides the implementation of the Post Stop API Exec.
    /// </summary>
    /// <param name="preset">The current <see cref="StreamConnectionPreset"/>.</param>
    /// <returns>Status Result.</returns>
    public override bool PostStopAPIExec(StreamConnectionPreset preset, bool StopResult)
    {
      return true;
    }

    /// <summary>
    /// Provides auto configure page URL.
    /// </summary>
    public abstract string AutoConfigURL { get; }
  }
}
