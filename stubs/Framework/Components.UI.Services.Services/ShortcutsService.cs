// Stand-in for the services library's service of shortcut providers (outside code): plain state.
using System.Collections.Generic;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;

namespace Components.UI.Services.Services
{
    public class ShortcutsService : IShortcutsService
    {
        public ShortcutsService(Shortcuts.Shortcuts shortcuts)
        {
            Shortcuts = shortcuts;
        }

        public Shortcuts.Shortcuts Shortcuts { get; }
        public List<IShortcutProvider> Providers { get; } = new List<IShortcutProvider>();
        public IShortcutProvider DefaultProvider { get; private set; }

        public void RegisterProvider(IShortcutProvider provider, bool isDefault)
        {
            Providers.Add(provider);
            if (isDefault)
                DefaultProvider = provider;
        }
    }
}
