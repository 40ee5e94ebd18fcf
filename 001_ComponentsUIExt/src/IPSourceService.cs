/*
 * Creates the IP source notifier with this service and the identification callback, and reports
 * loading complete as soon as the constructor ends.
 */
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
