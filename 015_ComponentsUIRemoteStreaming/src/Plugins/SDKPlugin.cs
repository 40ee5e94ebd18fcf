/*
 * Marks derived plug-ins as SDK plug-ins by overriding IsSDKPlugin; it adds nothing else.
 */
using Components.UI.RemoteStreaming.Items;

namespace Components.UI.RemoteStreaming.Plugins
{
  public abstract class SDKPlugin : Plugin
  {
    protected SDKPlugin()
    {
    }

    public override bool IsSDKPlugin
    {
      get
      {
        return true;
      }
    }
  }
}
