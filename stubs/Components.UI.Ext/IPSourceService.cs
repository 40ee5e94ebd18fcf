// Stand-in for the IP source service (outside work in the Components.UI.Ext assembly): it owns the switcher
// source notifier; its load is done once it is constructed.
using Components.UI.Ext;
using Framework.UI.Video;

namespace Components.UI.Services
{
    public class IPSourceService
    {
        public IPSourceService(RemoteSource.IdentifySources identifySources)
        {
            SourceNotifier = new IPSourceNotifier(this, identifySources);
            LoadCompleted = true;
        }

        public bool LoadCompleted { get; private set; }
        public IPSourceNotifier SourceNotifier { get; }
    }
}
